using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using UILib.Utils.Interop;
using UILib.Utils.Interop.Enums;

namespace UILib.Utils
{
    /// <summary>
    /// Window placement helpers: screen checks, centring, DPI transforms and the taskbar position.
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// True when the rectangle overlaps the working area of any connected screen, so a window
        /// restored there can still be reached.
        /// </summary>
        public static bool IsRectangleOnScreen(System.Drawing.Rectangle rectangle)
        {
            return ScreenHelper.AllScreens().Any(screen => screen.PhysicalMonitor.WorkingArea.IntersectsWith(rectangle));
        }

        /// <summary>
        /// Centres the window in the working area of the screen it is on (the nearest screen
        /// before it has a handle).
        /// </summary>
        public static void CenterWindowOnCurrentScreen(Window window)
        {
            var fromDevice = GetTransform(window);
            fromDevice.Invert();
            var workingArea = ScreenHelper.GetScreenFrom(window).WorkingArea;
            var topLeft = fromDevice.Transform(workingArea.TopLeft);
            var bottomRight = fromDevice.Transform(workingArea.BottomRight);
            double width = double.IsNaN(window.Width) ? window.ActualWidth : window.Width;
            double height = double.IsNaN(window.Height) ? window.ActualHeight : window.Height;
            window.Left = topLeft.X + (bottomRight.X - topLeft.X - width) / 2;
            window.Top = topLeft.Y + (bottomRight.Y - topLeft.Y - height) / 2;
        }

        /// <summary>
        /// Matrix from WPF units to device pixels for the window. Before the window is shown it
        /// falls back to the DPI the window was created with.
        /// </summary>
        public static Matrix GetTransform(Window window)
        {
            var compositionTarget = PresentationSource.FromVisual(window)?.CompositionTarget;
            if (compositionTarget != null)
            {
                return compositionTarget.TransformToDevice;
            }

            var dpi = VisualTreeHelper.GetDpi(window);
            return new Matrix(dpi.DpiScaleX, 0, 0, dpi.DpiScaleY, 0, 0);
        }

        /// <summary>
        /// Hooks WM_GETMINMAXINFO so a maximized borderless window fills the working area of its
        /// monitor instead of covering the taskbar. Needs the window handle (SourceInitialized).
        /// </summary>
        public static void AdjustSizeOnMaximizedWindowState(Window window)
        {
            HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook(MaximizedSizeHook);
        }

        /// <summary>
        /// Cursor position in screen pixels.
        /// </summary>
        public static POINT GetCursorPosition()
        {
            NativeMethods.GetCursorPos(out POINT point);
            return point;
        }

        /// <summary>
        /// Converts a point in screen pixels to WPF units, using the main window's DPI.
        /// </summary>
        public static Point GetDeviceCoordinates(Point point)
        {
            var window = Application.Current?.MainWindow;
            if (window == null)
            {
                return point;
            }

            var fromDevice = GetTransform(window);
            fromDevice.Invert();
            return fromDevice.Transform(point);
        }

        /// <summary>
        /// Reads the taskbar edge from the shell; Bottom when the shell cannot tell.
        /// </summary>
        public static TaskBarInfo GetTaskBarInfo()
        {
            var data = new NativeMethods.APPBARDATA { cbSize = Marshal.SizeOf<NativeMethods.APPBARDATA>(), uEdge = ABEdge.NONE };
            NativeMethods.SHAppBarMessage(ABMsg.ABMGETTASKBARPOS, ref data);
            return new TaskBarInfo
            {
                Alignment = data.uEdge switch
                {
                    ABEdge.ABELEFT => TaskBarAlignment.Left,
                    ABEdge.ABETOP => TaskBarAlignment.Top,
                    ABEdge.ABERIGHT => TaskBarAlignment.Right,
                    _ => TaskBarAlignment.Bottom
                }
            };
        }

        private static IntPtr MaximizedSizeHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == NativeMethods.WM_GETMINMAXINFO)
            {
                var monitor = NativeMethods.MonitorFromWindow(hwnd, NativeMethods.MONITOR_DEFAULTTONEAREST);
                var info = new NativeMethods.MONITORINFO { cbSize = Marshal.SizeOf<NativeMethods.MONITORINFO>() };
                if (monitor != IntPtr.Zero && NativeMethods.GetMonitorInfo(monitor, ref info))
                {
                    // The maximized position is relative to the monitor, the size is the working area.
                    var minMaxInfo = Marshal.PtrToStructure<NativeMethods.MINMAXINFO>(lParam);
                    minMaxInfo.ptMaxPosition.X = info.rcWork.Left - info.rcMonitor.Left;
                    minMaxInfo.ptMaxPosition.Y = info.rcWork.Top - info.rcMonitor.Top;
                    minMaxInfo.ptMaxSize.X = info.rcWork.Right - info.rcWork.Left;
                    minMaxInfo.ptMaxSize.Y = info.rcWork.Bottom - info.rcWork.Top;
                    Marshal.StructureToPtr(minMaxInfo, lParam, false);
                }
            }

            // Not handled, so WPF still applies the window's own size limits.
            return IntPtr.Zero;
        }
    }
}
