using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Bootstrapper.Installer;
using Bootstrapper.Properties;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Bootstrapper
{
    /// <summary>
    /// State and commands of the setup window. Engine callbacks arrive on Burn's engine thread;
    /// the window's bindings take the scalar property changes from there.
    /// </summary>
    public class MainViewModel : InstallerBase, INotifyPropertyChanged
    {
        private string _currentActionName;
        private string _installationStatus;
        private bool _logFileCreated;
        private bool _removeAllAppSettings;
        private bool _isInstalled;

        public MainViewModel(BootstrapperApplication bootstrapper) : base(bootstrapper)
        {
            // Install is enabled only while the main package is not detected, and Uninstall only
            // while it is. Setting IsInstalled raises PropertyChanged only, so the buttons update
            // when WPF's CommandManager next requeries.
            InstallCommand = new RelayCommand(_ => InstallExecute(), _ => !IsInstalled);
            UninstallCommand = new RelayCommand(_ => Uninstall(), _ => IsInstalled);
            // Opens the path held in the engine variable WixBundleLog with its associated program,
            // and is enabled only once LogFileCreated is true.
            ShowLogCommand = new RelayCommand(_ => Process.Start(GetString("WixBundleLog")), _ => LogFileCreated);
            // The parameter must be a Window: any other object throws InvalidCastException and
            // null throws NullReferenceException.
            CloseCommand = new RelayCommand(window => ((Window)window).Close(), _ => true);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand InstallCommand { get; }

        public ICommand UninstallCommand { get; }

        public ICommand ShowLogCommand { get; }

        /// <summary>
        /// Takes the window to close as its parameter.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Whether the main package was detected as present.
        /// </summary>
        public bool IsInstalled
        {
            get { return _isInstalled; }
            private set { _isInstalled = value; OnPropertyChanged(); }
        }

        public override string InstallDir
        {
            get { return base.InstallDir; }
            // The value is stored through the base before the change is raised, so bindings read
            // the new value.
            set { base.InstallDir = value; OnPropertyChanged(); }
        }

        public override string CurrentActionName
        {
            get { return _currentActionName; }
            set { _currentActionName = value; OnPropertyChanged(); }
        }

        public override string InstallationStatus
        {
            get { return _installationStatus; }
            set { _installationStatus = value; OnPropertyChanged(); }
        }

        public override bool LogFileCreated
        {
            get { return _logFileCreated; }
            set { _logFileCreated = value; OnPropertyChanged(); }
        }

        public override bool RemoveAllAppSettings
        {
            get { return _removeAllAppSettings; }
            set { _removeAllAppSettings = value; OnPropertyChanged(); }
        }

        protected override void OnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            // The base handler runs first, so its handling of the package is done before
            // IsInstalled changes.
            base.OnDetectPackageComplete(sender, e);

            // This is a substring match, so every package id containing "MainPackage" sets
            // IsInstalled, and the last one detected wins.
            if (e.PackageId.Contains("MainPackage"))
            {
                // Every state other than Present counts as not installed.
                IsInstalled = e.State == PackageState.Present;
            }
        }

        private void Uninstall()
        {
            // The format's {0} takes the APP_NAME engine variable.
            var question = string.Format(Strings.UninstallConfirmation, GetString("APP_NAME"));
            if (MessageBox.Show(question, Strings.Uninstall, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Only a Yes answer starts the uninstall; No leaves everything as it is.
                UninstallExecute();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A command with no state of its own. CanExecuteChanged only forwards subscriptions to
        /// CommandManager.RequerySuggested, so CanExecute is re-evaluated whenever WPF requeries.
        /// </summary>
        private class RelayCommand : ICommand
        {
            private readonly Action<object> _execute;
            private readonly Predicate<object> _canExecute;

            public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            {
                _execute = execute;
                _canExecute = canExecute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter) => _canExecute(parameter);

            public void Execute(object parameter) => _execute(parameter);
        }
    }
}
