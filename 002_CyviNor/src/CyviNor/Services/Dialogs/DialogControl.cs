using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyviNor.Services.Dialogs;

/// <summary>
/// Base for dialog views that sets the hosting window's layout when it renders.
/// </summary>
public class DialogControl : UserControl
{
    /// <summary>
    ///     We need to adjust the parent window properties as we can't bind them from the inner view
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);
        try
        {
            // Only applies when hosted directly as a Window's content; any other parent is left
            // unchanged.
            if (Parent is Window parentWindow)
            {
                parentWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                parentWindow.SizeToContent = SizeToContent.Height;
            }
        }
        catch
        {
            // ignored
        }
    }
}
