using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using CyviNor.ViewModels.Services;
using Prism.Ioc;
using UILib.Extensions;
using UILib.Utils;
using UILib.Utils.Interop;

namespace CyviNor.Views
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView
    {
        private double _defaultMinHeight;
        private double _defaultMinWidth;

        public ShellView()
        {
            // These defaults are restored when the window leaves the screen edges.
            this._defaultMinHeight = 600;
            this._defaultMinWidth = 800;
            InitializeComponent();
            // The status texts the shell publishes for the narrator are announced through a live region in LayoutRoot.
            (Application.Current as App)?.Container.Resolve<NarratorService>().InitNarrator(LayoutRoot);
            this.SourceInitialized += ShellView_SourceInitialized;
            WindowExtension.InitKeyboardShortcuts(this);
            // Alt+F4 runs the CloseWindowCommand rather than the default window close.
            WindowExtension.AddInputBinding(this, Key.F4, ModifierKeys.Alt, "CloseWindowCommand", null);
            this.SizeChanged += ShellView_SizeChanged;
        }

        private void ShellView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size newSize = e.NewSize;
            // Edges within 2 pixels of the working area count as touching it.
            int proximity = 2;
            // Get the current screen bounds
            var currentScreen = ScreenHelper.GetScreenFrom(this);
            double actualTop = this.Top;
            double actualLeft = this.Left;
            double actualBottom = actualTop + newSize.Height;
            double actualRight = actualLeft + newSize.Width;
            // Get window's transform matrix to adjust for scaling
            var transformMatrix = WindowHelper.GetTransform(this);
            var topLeft = transformMatrix.Transform(new Point(actualLeft, actualTop));
            // Get the bottom-right corner of the window
            var bottomRight = transformMatrix.Transform(new Point(actualRight, actualBottom));

            // Check if the window edges are within the screen bounds
            bool isTopWithinWorkingArea = topLeft.Y <= currentScreen.WorkingArea.Top + (proximity);
            bool isLeftWithinWorkingArea = topLeft.X <= currentScreen.WorkingArea.Left + (proximity);
            bool isBottomWithinWorkingArea = bottomRight.Y >= (currentScreen.WorkingArea.Bottom) - (proximity);
            bool isRightWithinWorkingArea = bottomRight.X >= (currentScreen.WorkingArea.Right) - (proximity);

            // Use conditions to decide adjustments
            if (isTopWithinWorkingArea && isBottomWithinWorkingArea && isLeftWithinWorkingArea ||
                isTopWithinWorkingArea && isBottomWithinWorkingArea && isRightWithinWorkingArea)
            {
                // When the window spans top to bottom and touches one side, as in a side snap, the
                // width minimum is dropped so the snapped width fits.
                this.MinWidth = 0;
            }
            else if (isTopWithinWorkingArea && isLeftWithinWorkingArea &&
                     isRightWithinWorkingArea)
            {
                // When the window touches the top and both sides, its height is pinned to the
                // working area height.
                this.MaxHeight = currentScreen.WorkingArea.Height;
                this.Height = this.MaxHeight;
            }
            else
            {
                // A free-floating window gets the default minimums back.
                this.MinHeight = _defaultMinHeight;
                this.MinWidth = _defaultMinWidth;
            }
        }

        /// <summary>
        /// application window message loop handler
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // This custom message brings an existing instance forward, restoring it if it is
            // hidden or minimized.
            if (msg == NativeMethods.WMSHOWME)
            {
                if (Application.Current?.MainWindow != null)
                {
                    Application.Current.MainWindow.Activate();
                    Application.Current.MainWindow.Visibility = Visibility.Visible;
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                }
            }

            // A system close (taskbar, thumbnail, Alt+Space) runs the CloseWindowCommand, as Alt+F4 does.
            if (msg == NativeMethods.WM_SYSCOMMAND && (wParam.ToInt32() & 0xFFF0) == NativeMethods.SC_CLOSE)
            {
                (DataContext as CyviNor.ViewModels.ShellViewModel)?.CloseWindowCommand.Execute();
                handled = true;
            }

            // Otherwise handled stays false, so the message also reaches the default processing.
            return IntPtr.Zero;
        }

        private void ShellView_SourceInitialized(object sender, EventArgs e)
        {
            // This needs the window handle, which first exists at SourceInitialized.
            WindowHelper.AdjustSizeOnMaximizedWindowState(Application.Current.MainWindow);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        /// <summary>
        /// Tray icon: a left click opens the fast-connect view, a right click its menu.
        /// </summary>
        private void TrayIcon_MouseLeftClick(object sender, RoutedEventArgs e)
        {
            (DataContext as CyviNor.ViewModels.ShellViewModel)?.ShowFastConnectViewCommand.Execute();
        }

        private void TrayIcon_MouseRightClick(object sender, RoutedEventArgs e)
        {
            // Opened by hand, the menu has no placement target to take the DataContext from.
            TrayIcon.ContextMenu.DataContext = DataContext;
            TrayIcon.ContextMenu.IsOpen = true;
        }
    }
}
