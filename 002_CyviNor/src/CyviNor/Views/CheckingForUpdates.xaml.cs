using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using CyviNor.Common.Utils;
using CyviNor.ViewModels;
using NetSparkleUpdater.Interfaces;
using UILib.Extensions;

namespace CyviNor.Views
{
    /// <summary>
    /// Interaction logic for CheckingForUpdates.xaml
    /// </summary>
    public partial class CheckingForUpdates : ICheckingForUpdates
    {
        public event EventHandler UpdatesUIClosing;

        public CheckingForUpdates()
        {
            InitializeComponent();
            // Setting the owner here, before the window is shown, lets the update UI stay tied to
            // its owner window.
            SparkleUIFactory.SetWindowOwner(this);
        }

        /// <summary>
        /// Busy state is cleared in finally so the shell is released even if Close throws.
        /// </summary>
        void ICheckingForUpdates.Close()
        {
            try
            {
                Close();
            }
            finally
            {
                ShellViewModel.SetShellBusyState(false);
            }
        }

        void ICheckingForUpdates.Show()
        {
            this.Show();
        }

        private void CheckingForUpdatesWindow_Closing(object sender, CancelEventArgs e)
        {
            // Raised from Closing, so it fires for any close, including the cancel button, the
            // interface Close and the title-bar close, which also clears the busy state here.
            UpdatesUIClosing?.Invoke(sender, new EventArgs());
            ShellViewModel.SetShellBusyState(false);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            finally
            {
                ShellViewModel.SetShellBusyState(false);
            }
        }
    }
}
