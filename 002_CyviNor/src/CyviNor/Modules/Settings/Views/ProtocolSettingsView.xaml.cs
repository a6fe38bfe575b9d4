/*
 * Code-behind for the protocol settings control; the constructor only loads its XAML-defined
 * content through InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Settings.Views
{
    public partial class ProtocolSettingsView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProtocolSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
