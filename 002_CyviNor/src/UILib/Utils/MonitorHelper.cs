/*
 * Lists display monitors through the Win32 EnumDisplayMonitors call, which invokes a callback once
 * per monitor. A small collector gathers each handle into the list that AllMonitors returns.
 */
using System;
using System.Collections.Generic;
using UILib.Utils.Interop;

namespace UILib.Utils;

public static class MonitorHelper
{
    public delegate bool MonitorEnumProc(IntPtr monitor, IntPtr hdc, IntPtr lprcMonitor, IntPtr lParam);

    public static IEnumerable<DisplayInfo> AllMonitors
    {
        get
        {
            var monitorEnum = new MonitorEnumCallback();

            MonitorEnumProc proc = new(monitorEnum.Callback);
            // Each read enumerates afresh, and the zero arguments ask for every monitor.
            NativeMethods.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, proc, IntPtr.Zero);

            return monitorEnum.Monitors;
        }
    }

    private class MonitorEnumCallback
    {
        public List<DisplayInfo> Monitors { get; private set; }

        public MonitorEnumCallback()
        {
            Monitors = new();
        }

        public bool Callback(IntPtr monitor, IntPtr hdc, IntPtr lprcMonitor, IntPtr lparam)
        {
            Monitors.Add(new(monitor, hdc));
            // Returning true tells the enumeration to continue to the next monitor.
            return true;
        }
    }
}
