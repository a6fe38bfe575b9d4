using System;

namespace UILib.Utils
{
    /// <summary>
    /// One monitor as found by <see cref="MonitorHelper.AllMonitors"/>.
    /// </summary>
    public class DisplayInfo
    {
        public DisplayInfo(IntPtr monitor, IntPtr hdc)
        {
        }
    }
}
