/*
 * Carries the new zoom percentage, and whether zooming went in or out, with a routed map zoom
 * event.
 */
using System.Windows;
using CyviNor.Enums;

namespace CyviNor.Common.Utils.EventArgs;

public class MapZoomChangedEventArgs : RoutedEventArgs
{
    public MapZoomChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
    {
    }

    public int ZoomPercentage { get; set; }
    public ZoomAction Action { get; set; }
}
