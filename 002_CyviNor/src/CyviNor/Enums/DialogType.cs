/*
 * Three dialog kinds numbered 0 to 2; CloseOnly is 0 and so the default value.
 */
namespace CyviNor.Enums
{
	public enum DialogType
	{
		CloseOnly,
		Confirmation,
		SelfClosableOrCloseOnly
	}
}
