/*
 * Code-behind for the top-level settings view, which SettingsModule resolves and publishes as the
 * Settings screen.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Settings.Views
{
    public partial class SettingsView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SettingsView()
        {
            this.InitializeComponent();
        }
    }
}
