using CyviNor.Behaviors;
using CyviNor.Controls;
using CyviNor.Dtos;
using CyviNor.Modules.Locations.ViewModels;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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

        /// <summary>
        /// Pings the servers of a city when its row details open.
        /// </summary>
        private void LocationsList_RowDetailsVisibilityChanged(object sender, DataGridRowDetailsEventArgs e)
        {
            if (e.Row.DetailsVisibility == Visibility.Visible)
            {
                (DataContext as LocationsViewModel)?.ExpansionCmd.Execute(e.Row.Item as ILocationComponent);
            }
        }

        /// <summary>
        /// Re-applies the sort order saved in the settings.
        /// </summary>
        private void LocationsList_Loaded(object sender, RoutedEventArgs e)
        {
            var settings = (DataContext as LocationsViewModel)?.AppSettings;
            var column = LocationsList.Columns.FirstOrDefault(c => c.SortMemberPath == settings?.LocationsOrderBy);
            if (column != null)
            {
                ApplySort(column, settings!.LocationsOrderDirection);
            }
        }

        /// <summary>
        /// Sorts through the project's sorters instead of the grid's own, flipping the direction,
        /// and saves the choice.
        /// </summary>
        private void LocationsList_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            var direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            ApplySort(e.Column, direction);
            (DataContext as LocationsViewModel)?.SaveSortInformation(e.Column.SortMemberPath, direction);
        }

        private void ApplySort(DataGridColumn column, ListSortDirection direction)
        {
            ICustomSorter sorter = column.SortMemberPath switch { "Load" => new LoadSorter(), "Favorites" => FavoriteSorter, _ => new CountrySorter() };
            sorter.SortDirection = direction;
            foreach (var c in LocationsList.Columns)
            {
                c.SortDirection = null;
            }
            column.SortDirection = direction;
            ((ListCollectionView)CollectionViewSource.GetDefaultView(LocationsList.ItemsSource)).CustomSort = sorter;
        }
    }
}
