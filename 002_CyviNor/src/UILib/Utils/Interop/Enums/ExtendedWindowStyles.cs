using System;

namespace UILib.Utils.Interop.Enums
{
    /// <summary>
    /// Windows WS_EX_ extended window style bits, sent as-is to SetWindowLong.
    /// </summary>
    [Flags]
    public enum ExtendedWindowStyles
    {
        WS_EX_TOOLWINDOW = 0x80
    }
}
