/*
 * Code-behind for the tutorial view that only loads its XAML content.
 */
using System.Windows.Controls;

namespace CyviNor.Modules.Main.Views
{
    public partial class TutorialView : UserControl
    {
        public TutorialView()
        {
            InitializeComponent();
        }
    }
}
