/*
 * Code-behind that, on each render size change, copies the Graph element's actual height and width
 * into the DataContext when it is a ConnectionInfoViewModel.
 */
using CyviNor.Modules.Main.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace CyviNor.Modules.Main.Views
{
    public partial class ConnectionInfoView : UserControl
    {
        #region Constructors

        public ConnectionInfoView()
        {
            InitializeComponent();
        }

        #endregion

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
           
            if (DataContext is ConnectionInfoViewModel viewModel)
            {
                viewModel.GraphHeight = Graph.ActualHeight;
                viewModel.GraphWidth = Graph.ActualWidth;
            }
        }

    }
}
