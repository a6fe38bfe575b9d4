/*
 * Windows version categories from newest to oldest, numbered 0 to 3; Windows10 is the default.
 */
namespace UILib.Utils.Interop.Enums
{
    public enum WindowsVersion
    {
        Windows10,
        Windows7Plus,
        WindowsVista,
        WindowsLegacy
    }
}
