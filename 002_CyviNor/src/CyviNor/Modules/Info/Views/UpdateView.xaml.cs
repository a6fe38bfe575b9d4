/*
 * Code-behind for the update view; construction only loads the controls declared in the paired
 * XAML file.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Info.Views
{
    /// <summary>
    /// Interaction logic for UpdateView.xaml
    /// </summary>
    public partial class UpdateView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UpdateView()
        {
            InitializeComponent();
        }
    }
}
