/*
 * Single translation context, Description, with value 0, so it is also the default.
 */
namespace CyviNor.Enums
{
	public enum TranslationContext
	{
		Description
	}
}
