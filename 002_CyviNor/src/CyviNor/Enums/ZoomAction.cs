/*
 * Direction of a map zoom change, reported in MapZoomChangedEventArgs.
 */
namespace CyviNor.Enums;

public enum ZoomAction
{
    In,
    Out
}
