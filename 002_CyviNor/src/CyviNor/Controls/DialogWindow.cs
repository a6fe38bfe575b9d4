/*
 * Hosts Prism dialogs in a borderless, transparent WPF window that sizes to its content and
 * centres on an owner. The explicit IDialogWindow members pass each call, property and event
 * straight to the matching Window member, so Prism's dialog service can drive it.
 */
using Prism.Services.Dialogs;
using System;
using System.Windows;
using System.Windows.Media;
using CyviNor.Services;

namespace CyviNor.Controls
{
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.
    public class DialogWindow : Window, IDialogWindow
    {
        public DialogWindow(AppSettingsManager appSettingsManager)
        {
            // WPF throws if AllowsTransparency is set to true while WindowStyle is anything other
            // than None, so this assignment must stay ahead of it.
            WindowStyle = WindowStyle.None;

            // A new window has no owner yet, so this falls back to the main window, or stays null
            // when there is no application or main window.
            Owner ??= Application.Current?.MainWindow;

            if (Owner != null)
            {
                // Shows the owner, restores it from minimized and focuses it, so the dialog
                // centred on it opens over a visible window.
                Owner.Show();
                if (Owner.WindowState == WindowState.Minimized) Owner.WindowState = WindowState.Normal;
                Owner.Activate();
            }

            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Top = 0;
            Left = 0;
        }

        public IDialogResult Result { get; set; }

        void IDialogWindow.Close()
        {
            Close();
        }

        Window IDialogWindow.Owner { get => Owner; set => Owner = value; }

        void IDialogWindow.Show()
        {
            Show();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return ShowDialog();
        }

        object IDialogWindow.DataContext { get => DataContext; set => DataContext = value; }

        event RoutedEventHandler IDialogWindow.Loaded { add => Loaded += value; remove => Loaded -= value; }
        event EventHandler IDialogWindow.Closed { add => Closed += value; remove => Closed -= value; }
        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing { add => Closing += value; remove => Closing -= value; }

        Style IDialogWindow.Style { get => Style; set => Style = value; }
    }
#pragma warning restore CS8618
}
