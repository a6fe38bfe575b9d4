/*
 * Code-behind for a user control that copies the current rendered width and height of its Graph
 * element into the bound view model every time the control's render size changes.
 */
using CyviNor.Modules.Main.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace CyviNor.Modules.Main.Views
{
    public partial class ConnectionInfo : UserControl
    {
        #region Constructor
        public ConnectionInfo()
        {
            InitializeComponent();
        }
        #endregion

        #region WPF methods
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The sizes are passed on only when DataContext is a ConnectionInfoViewModel; with any
            // other data context the resize is ignored.
            if (DataContext is ConnectionInfoViewModel viewModel)
            {
                viewModel.GraphHeight = Graph.ActualHeight;
                viewModel.GraphWidth = Graph.ActualWidth;
            }
        }
        #endregion
    }
}
