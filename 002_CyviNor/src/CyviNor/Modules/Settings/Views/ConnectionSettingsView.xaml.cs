/*
 * Code-behind for the connection settings control; the constructor only loads its XAML-defined
 * content through InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Settings.Views
{
    public partial class ConnectionSettingsView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConnectionSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
