/*
 * Code-behind for the legal view, whose only work is building the controls its XAML markup
 * declares.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Info.Views
{
    /// <summary>
    /// Interaction logic for LegalView.xaml
    /// </summary>
    public partial class LegalView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LegalView()
        {
            InitializeComponent();
        }
    }
}
