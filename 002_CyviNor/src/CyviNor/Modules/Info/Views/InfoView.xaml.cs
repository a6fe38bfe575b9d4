/*
 * Code-behind for the info view; the constructor just loads the control tree from the matching
 * XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Info.Views
{
    /// <summary>
    /// Interaction logic for InfoView.xaml
    /// </summary>
    public partial class InfoView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public InfoView()
        {
            InitializeComponent();
        }
    }
}
