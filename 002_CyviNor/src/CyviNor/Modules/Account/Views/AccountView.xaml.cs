/*
 * Code-behind for the account screen's XAML view; its constructor only loads the markup through
 * InitializeComponent.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Modules.Account.Views
{
    public partial class AccountView : UserControl
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AccountView()
        {
            InitializeComponent();
        }
    }
}
