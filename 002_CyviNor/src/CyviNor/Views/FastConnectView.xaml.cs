/*
 * Shows a popup window beside the mouse cursor and hides it, driven by the shell view model's
 * IsFastConnectViewHidden property. The constructor subscribes to PropertyChanged. When the flag
 * turns false, the window is placed from the cursor and the taskbar alignment, then shown,
 * activated and focused. Losing activation hides it again, and on load the window gets the
 * tool-window extended style.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using CyviNor.ViewModels;
using UILib.Utils;
using UILib.Utils.Interop;
using UILib.Utils.Interop.Enums;
using Point=System.Windows.Point;

namespace CyviNor.Views
{
    /// <summary>
    /// Interaction logic for FastConnectView.xaml
    /// </summary>
    public partial class FastConnectView
    {
        private ShellViewModel _shellViewModel;

        public FastConnectView(ShellViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
            _shellViewModel = dataContext;
            _shellViewModel.PropertyChanged += ShellViewModel_PropertyChanged;
        }

        private void ShellViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ShellViewModel.IsFastConnectViewHidden) )
            {
                if (_shellViewModel.IsFastConnectViewHidden)
                {
                    this.Hide();
                }
                else
                {
                    var cursorPos = WindowHelper.GetCursorPosition();
                    var anchorPoint = WindowHelper.GetDeviceCoordinates((Point)cursorPos);
                    var taskBarInfo = WindowHelper.GetTaskBarInfo();
                    if (taskBarInfo.Alignment == TaskBarAlignment.Bottom ||
                        taskBarInfo.Alignment == TaskBarAlignment.Right)
                    {
                        // With the taskbar at the bottom or right, the window's bottom-right
                        // corner sits at the cursor; for example, a cursor at (1900,1060) and a
                        // 300x400 window give Left 1600 and Top 660.
                        Left = anchorPoint.X - (Width);
                        Top = anchorPoint.Y - (Height);
                    }
                    else if (taskBarInfo.Alignment == TaskBarAlignment.Top)
                    {
                        Left = anchorPoint.X - (Width);
                        // A top taskbar puts the window below the cursor, extending to the left.
                        Top = anchorPoint.Y;
                    }
                    else if (taskBarInfo.Alignment == TaskBarAlignment.Left)
                    {
                        // A left taskbar puts the window right of the cursor, extending upward.
                        Left = anchorPoint.X;
                        Top = anchorPoint.Y - (Height);
                    }
                    // With any other alignment, Left and Top keep their previous values.
                    this.Show();
                    this.Activate();
                    this.Focus();
                }
            }
        }

        /// <summary>
        /// Clicking elsewhere deactivates the window and so dismisses it, without changing
        /// IsFastConnectViewHidden.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeExWindowStyle();
        }


        private void ChangeExWindowStyle()
        {
            var interopWindow = new WindowInteropHelper(this);
            var exStyle = (int)NativeMethods.GetWindowLong(interopWindow.Handle, (int)WindowLongIndexFlags.GWL_EXSTYLE);
            exStyle |= (int)ExtendedWindowStyles.WS_EX_TOOLWINDOW;
            // Clearing the last error first lets a zero return from the setter be told apart from
            // a real failure through GetLastWin32Error.
            NativeMethods.SetLastError(0);
            int lastError;
            IntPtr previousExStyle;
            // A 32-bit process, with a pointer size of 4, uses the 32-bit SetWindowLong entry,
            // while 64-bit processes need SetWindowLongPtr.
            if (IntPtr.Size == 4)
            {
                var previousValue = NativeMethods.IntSetWindowLong(interopWindow.Handle, (int)WindowLongIndexFlags.GWL_EXSTYLE, exStyle);
                lastError = Marshal.GetLastWin32Error();
                previousExStyle = new IntPtr(previousValue);
            }
            else
            {
                previousExStyle = NativeMethods.IntSetWindowLongPtr(interopWindow.Handle, (int)WindowLongIndexFlags.GWL_EXSTYLE, new IntPtr(exStyle));
                lastError = Marshal.GetLastWin32Error();
            }
        }
    }
}
