using System;
using System.Runtime.InteropServices;
using System.Windows;
using UILib.Utils.Interop;

namespace UILib.Utils
{
    /// <summary>
    /// One monitor as found by <see cref="MonitorHelper.AllMonitors"/>. Areas are in device
    /// pixels, like <see cref="ScreenHelper"/>.
    /// </summary>
    public class DisplayInfo
    {
        public DisplayInfo(IntPtr monitor, IntPtr hdc)
        {
            var info = new NativeMethods.MONITORINFO { cbSize = Marshal.SizeOf<NativeMethods.MONITORINFO>() };
            // A failed call leaves both areas empty.
            NativeMethods.GetMonitorInfo(monitor, ref info);
            MonitorArea = new Rect(info.rcMonitor.Left, info.rcMonitor.Top, info.rcMonitor.Right - info.rcMonitor.Left, info.rcMonitor.Bottom - info.rcMonitor.Top);
            WorkArea = new Rect(info.rcWork.Left, info.rcWork.Top, info.rcWork.Right - info.rcWork.Left, info.rcWork.Bottom - info.rcWork.Top);
            IsPrimary = (info.dwFlags & NativeMethods.MONITORINFOF_PRIMARY) != 0;
        }

        public Rect MonitorArea { get; }

        /// <summary>
        /// The monitor without the taskbar and docked app bars.
        /// </summary>
        public Rect WorkArea { get; }

        public bool IsPrimary { get; }
    }
}
