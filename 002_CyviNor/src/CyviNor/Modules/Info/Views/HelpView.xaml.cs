/*
 * Code-behind for the help view, whose constructor only builds the controls declared in its XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Info.Views
{
    /// <summary>
    /// Interaction logic for HelpView.xaml
    /// </summary>
    public partial class HelpView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HelpView()
        {
            InitializeComponent();
        }
    }
}
