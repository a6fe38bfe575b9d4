using System.Windows;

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
        }
    }
}
