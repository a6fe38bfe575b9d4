/*
 * Explicit values 1 and 2; default(ThemeColor) is 0, which matches neither member.
 */
namespace CyviNor.Enums
{
	public enum ThemeColor
	{
		Dark = 0x1,
		Light = 0x2,
	}
}
