using System;
using System.Windows;
using System.Windows.Input;

namespace Bootstrapper
{
    /// <summary>
    /// The setup window, bound to its MainViewModel.
    /// </summary>
    public partial class MainView : Window
    {
        public MainView(MainViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // Engine callbacks change the view model on Burn's engine thread, where WPF does not
            // ask the commands again by itself.
            viewModel.PropertyChanged += (sender, e) => Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
        }
    }
}
