/*
 * Code-behind for the application settings control; the constructor only loads its XAML content
 * through InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Settings.Views
{
    public partial class ApplicationSettingsView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApplicationSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
