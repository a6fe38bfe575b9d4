/*
 * Code-behind for the network security control; the constructor only loads its XAML-defined
 * content through InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Settings.Views
{
    public partial class NetworkSecurityView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NetworkSecurityView()
        {
            this.InitializeComponent();
        }
    }
}
