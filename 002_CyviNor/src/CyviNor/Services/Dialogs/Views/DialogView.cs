using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace CyviNor.Services.Dialogs.Views;

/// <summary>
///     Defines a simple universal View for Prism dialogs
/// </summary>
public partial class DialogView : DialogControl
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public DialogView()
    {
        InitializeComponent();
    }
}
