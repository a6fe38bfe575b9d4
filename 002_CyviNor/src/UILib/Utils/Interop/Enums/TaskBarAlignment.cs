/*
 * Four taskbar positions numbered 0 to 3; Bottom is 0 and the default.
 */
namespace UILib.Utils.Interop.Enums
{
    public enum TaskBarAlignment
    {
        Bottom,
        Top,
        Left,
        Right
    }
}
