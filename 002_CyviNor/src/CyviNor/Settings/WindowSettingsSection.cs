using System.Runtime.CompilerServices;
using System.Windows;

namespace CyviNor.Settings
{
    /// <summary>
    /// The main window's last bounds and state. The bounds stay empty until the window is first
    /// saved.
    /// </summary>
    public class WindowSettingsSection : JsonBase
    {
        /// <summary>
        /// Null means nothing has been saved yet. Each bound is nullable on its own, so a restore
        /// has to handle any one of them being null.
        /// </summary>
        private double? _windowTop;
        private double? _windowLeft;
        private double? _windowWidth;
        private double? _windowHeight;
        /// <summary>
        /// Defaults to Normal, the enum's zero value, when nothing has been saved yet.
        /// </summary>
        private WindowState _windowState;

        public double? WindowTop
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _windowTop;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _windowTop, value);
        }

        public double? WindowLeft
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _windowLeft;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _windowLeft, value);
        }

        public double? WindowWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _windowWidth;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _windowWidth, value);
        }

        public double? WindowHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _windowHeight;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _windowHeight, value);
        }

        public WindowState WindowState
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _windowState;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _windowState, value);
        }
    }
}
