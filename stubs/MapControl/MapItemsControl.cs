// Stand-in for XAML Map Control's MapItemsControl: an ItemsControl whose items sit on a MapPanel.
using System.Windows;
using System.Windows.Controls;

namespace MapControl
{
    /// <summary>Give each item container a MapPanel.Location (e.g. in ItemContainerStyle) to place it on the map.</summary>
    public class MapItemsControl : ItemsControl
    {
        static MapItemsControl()
        {
            var panel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(MapPanel)));
            panel.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(MapItemsControl), new FrameworkPropertyMetadata(panel));
        }
    }
}
