/*
 * Code-behind for a user control that only loads its content from XAML and adds no behavior of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyviNor.Views
{
    /// <summary>
    /// Interaction logic for ConnectedStatusLedIndicator.xaml
    /// </summary>
    public partial class ConnectedStatusLedIndicator : UserControl
    {
        public ConnectedStatusLedIndicator()
        {
            InitializeComponent();
        }
    }
}
