/*
 * Three tutorial slides numbered 0 to 2; Home comes first and is the default.
 */
namespace CyviNor.Enums
{
	public enum TutorialSlides
	{
		Home,
		IpAddress,
		Location
	}
}
