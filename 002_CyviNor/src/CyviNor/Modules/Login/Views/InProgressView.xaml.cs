/*
 * Code-behind that only loads the control's XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace CyviNor.Modules.Login.Views
{
    public partial class InProgressView : UserControl
    {
        public InProgressView()
        {
            InitializeComponent();
        }
    }
}
