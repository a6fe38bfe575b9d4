/*
 * Declares the Win32 entry points, window message numbers and structures that WindowHelper and the
 * monitor helpers call through P/Invoke. The structures copy the native field order, so a pointer
 * from Windows can be read into them and written back. Callers must set cbSize to the marshalled
 * size before GetMonitorInfo or SHAppBarMessage, as WindowHelper does.
 */
using System;
using System.Runtime.InteropServices;
using UILib.Utils.Interop.Enums;

namespace UILib.Utils.Interop
{
    /// <summary>
    /// Win32 calls and structures used by the window, monitor and clipboard helpers.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// WindowHelper's maximize hook reacts to this message and edits the MINMAXINFO its lParam
        /// points to.
        /// </summary>
        public const int WM_GETMINMAXINFO = 0x0024;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_CLOSE = 0xF060;
        /// <summary>
        /// Makes MonitorFromWindow return the nearest monitor, not a null handle, when the window
        /// lies off every screen.
        /// </summary>
        public const int MONITOR_DEFAULTTONEAREST = 2;

        /// <summary>
        /// Message a second instance broadcasts to bring the running one to the front. The name
        /// is registered once per session, so every instance gets the same number.
        /// </summary>
        public static readonly int WMSHOWME = RegisterWindowMessage("CyviNor_WM_SHOWME");

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string message);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Returns a 32-bit value; index takes a WindowLongIndexFlags value such as GWL_EXSTYLE
        /// (-20) cast to int.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowLong(IntPtr hWnd, int index);

        /// <summary>
        /// A zero return from SetWindowLong can mean either failure or a previous value of zero, so
        /// the error code is cleared first and read afterwards to tell the two apart.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern void SetLastError(int errorCode);

        /// <summary>
        /// Only this export exists in 32-bit user32, while SetWindowLongPtr exists only in 64-bit
        /// user32, so callers choose by IntPtr.Size. SetLastError lets Marshal.GetLastWin32Error
        /// read the failure code.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int IntSetWindowLong(IntPtr hWnd, int index, int newLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr IntSetWindowLongPtr(IntPtr hWnd, int index, IntPtr newLong);

        /// <summary>
        /// The callback runs once for each monitor during the call, so the delegate only has to
        /// stay alive until EnumDisplayMonitors returns.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr clip, MonitorHelper.MonitorEnumProc callback, IntPtr data);

        [DllImport("user32.dll")]
        public static extern IntPtr GetOpenClipboardWindow();

        /// <summary>
        /// The return value is the thread id and the owning process id comes back through
        /// processId, so the window from GetOpenClipboardWindow can be traced to its process.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetCursorPos(out POINT point);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hWnd, int flags);

        /// <summary>
        /// Fails unless cbSize holds the size of MONITORINFO. rcWork is the monitor area without
        /// the taskbar.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetMonitorInfo(IntPtr monitor, ref MONITORINFO info);

        /// <summary>
        /// With ABMGETTASKBARPOS it fills uEdge and rc of the taskbar; cbSize must be set first.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern UIntPtr SHAppBarMessage(ABMsg message, ref APPBARDATA data);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// Read from lParam with PtrToStructure, changed, then written back with StructureToPtr, so
        /// the field order must stay as Windows lays it out.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public ABEdge uEdge;
            public RECT rc;
            public IntPtr lParam;
        }
    }
}
