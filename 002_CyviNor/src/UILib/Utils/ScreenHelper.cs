using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;
using Point = System.Drawing.Point;

namespace UILib.Utils
{
    /// <summary>
    /// Monitor information helper
    /// </summary>
    public class ScreenHelper
    {
        private readonly System.Windows.Forms.Screen screen;

        // Value to convert system's device pixels to device independent units
        private double deviceScale;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ScreenHelper(System.Windows.Forms.Screen screen)
        {
            this.screen = screen;
        }

        /// <summary>
        /// Primary Monitor Screen Helper
        /// </summary>
        public static ScreenHelper Primary
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => new ScreenHelper(System.Windows.Forms.Screen.PrimaryScreen);
        }

        /// <summary>
        /// Monitor's true device bounds - Monitor's resolution regardless of DPI.
        /// </summary>
        public Rect DeviceBounds
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetRect(screen.Bounds);
        }

        /// <summary>
        /// Monitor's true work area - UnUsed part of the monitor except taskbar.
        /// </summary>
        public Rect WorkingArea
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => GetRect(screen.WorkingArea);
        }

        /// <summary>
        /// Is this the primary monitor.
        /// </summary>
        public bool IsPrimary
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => screen.Primary;
        }

        /// <summary>
        /// Underlying Windows Forms screen of the monitor.
        /// </summary>
        public System.Windows.Forms.Screen PhysicalMonitor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => screen;
        }

        /// <summary>
        /// Stays 0 until a caller sets it; nothing in this class calculates it.
        /// </summary>
        public double Scale
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => this.deviceScale;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => this.deviceScale = value;
        }

        public string DeviceName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Keeps only the text after the last backslash, so a device name such as
                // \\.\DISPLAY1 becomes DISPLAY1. A name with no backslash is returned whole.
                int lastIndex = screen.DeviceName.LastIndexOf("\\", System.StringComparison.InvariantCulture);
                lastIndex = lastIndex == -1 ? 0 : lastIndex + 1;
                return screen.DeviceName.Substring(lastIndex);
            }
        }

        /// <summary>
        /// Returns All monitors
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<ScreenHelper> AllScreens()
        {
            // Wraps each screen in a new helper when it is enumerated, so walking the sequence
            // again reads the screen list afresh.
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                yield return new ScreenHelper(screen);
            }
        }

        /// <summary>
        /// Returns Specific screen from a Window
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ScreenHelper GetScreenFrom(Window window)
        {
            // The handle is zero until the window has been shown; FromHandle then falls back to
            // the nearest screen, which is usually the primary one.
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(window);
            System.Windows.Forms.Screen? screen = System.Windows.Forms.Screen.FromHandle(windowInteropHelper.Handle);
            return new ScreenHelper(screen);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ScreenHelper GetScreenFrom(System.Drawing.Point point)
        {
            // A point that lies outside every monitor resolves to the nearest screen.
            var screen = System.Windows.Forms.Screen.FromPoint(point);
            return new ScreenHelper(screen);
        }

        /// <summary>
        /// Copies raw device pixels without scaling by DPI, so the values are not in WPF units.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Rect GetRect(Rectangle value)
        {
            return new Rect
            {
                X = value.X,
                Y = value.Y,
                Width = value.Width,
                Height = value.Height
            };
        }
    }
}
