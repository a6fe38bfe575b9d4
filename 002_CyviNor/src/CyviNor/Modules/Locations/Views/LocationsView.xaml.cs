using CyviNor.Controls;
using CyviNor.Dtos;
using CyviNor.Modules.Locations.ViewModels;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VpnSDK.Interfaces;
using Buttons = System.Windows.MessageBoxButton;
using Icon = System.Windows.MessageBoxImage;
using Key = System.Windows.Input.Key;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace CyviNor.Modules.Locations.Views
{
    /// <summary>
    /// Interaction logic for LocationsView.xaml
    /// </summary>
    public partial class LocationsView : UserControl
    {
        /// <summary>
        /// Passes scrolling from inner detail grids to the outer list, and connects when a detail
        /// row is double-clicked.
        /// </summary>
        public LocationsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Mouse Wheel ParentHijack Event for DataGrid 'PreviewMouseWheel_ParentHijack'. The PreviewMouseWheel event will be handeled within the data grid child control,
        /// stopping the MouseWheel event from propigating to the parent. Here we hijack the event and send it to the parent.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel_ParentHijack(object sender, MouseWheelEventArgs e)
        {
            // Are we a dataGrid?
            if (sender is DataGrid && !e.Handled)
            {
                Control? control = sender as Control;

                // we are a data grid, so get the parent element.
                if (control != null)
                {
                    UIElement? parent = VisualTreeHelper.GetParent(control) as UIElement;
                    // The original event is marked handled so the inner grid's own ScrollViewer
                    // does not consume the wheel movement.
                    e.Handled = true;

                    // generate mouse wheel event
                    MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    // A new bubbling MouseWheel event is raised because a handled event cannot be
                    // re-routed. Delta and timestamp are copied so the parent scrolls by the same
                    // amount.
                    eventArg.RoutedEvent = MouseWheelEvent;
                    // Source is set to the inner grid so parent handlers can tell where the scroll
                    // started.
                    eventArg.Source = sender;

                    // fire the MouseWheelEvent on the parent.
                    parent?.RaiseEvent(eventArg);
                }
            }
        }

        /// <summary>
        /// Connects to the location of the double clicked detail row.
        /// </summary>
        private void DetailedRowMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            // Handled is set before the checks, so the double-click stops here even when nothing
            // is connected.
            e.Handled = true;
            // Nothing connects unless a row in the outer list is selected.
            if (LocationsList.SelectedItem == null || sender == null)
            {
                return;
            }

            (DataContext as LocationsViewModel)?.ConnectionService?.ServerListConnectCommand.Execute((sender as DataGridRow)?.Item as ILocationComponent);

        }

        /// <summary>
        /// Marks the double click on the inner grid as handled.
        /// </summary>
        private void DataGridMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            // Stops the double-click on the inner grid from travelling further through the preview
            // route.
            e.Handled = true;
        }
    }
}
