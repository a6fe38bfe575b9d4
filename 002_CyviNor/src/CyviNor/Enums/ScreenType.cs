/*
 * Eight screen identifiers numbered 0 to 7 in declaration order; Account is 0 and the default.
 */
namespace CyviNor.Enums
{
	public enum ScreenType
	{
		Account,
		Information,
		Login,
		Main,
		Servers,
		Settings,
		Tutorial,
		Home
	}
}
