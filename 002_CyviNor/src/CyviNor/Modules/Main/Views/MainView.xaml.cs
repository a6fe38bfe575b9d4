/*
 * Code-behind for the main view, which handles the menu drawer and the navigation bar. The
 * constructor hooks a window-wide mouse handler that closes the drawer on clicks outside it,
 * captures the MainViewModel, and builds a storyboard that paints a pressed item's background. A
 * left press on a navigation item starts that storyboard and records the item. A release on the
 * same item selects it, and the resulting selection change sets the view model's selected module.
 * Leaving the bar cancels the press. When the theme setting changes, the pressed brush is looked
 * up again so the effect follows the new theme.
 */
using CyviNor.Dtos;
using CyviNor.Enums;
using CyviNor.Modules.Main.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CyviNor.Modules.Main.Views
{
    public partial class MainView : UserControl
    {
        #region Constructor
        public MainView()
        {
            InitializeComponent();
            /* Close the menu drawer when the user clicks outside of it */
            Application.Current?.MainWindow?.AddHandler(MouseDownEvent, new MouseButtonEventHandler(Main_PreviewMouseDownOutsideCapturedElement), true);

            // The view model is read only once, here. If DataContext is not a MainViewModel at
            // this point, every handler below that checks _mainViewModel does nothing, and no
            // theme subscription is made.
            _mainViewModel = DataContext as MainViewModel;

            if (_mainViewModel != null)
            {
                _mainViewModel.SettingsManager.Settings.PropertyChanged += Settings_PropertyChanged;
            }

            /* Define Storyboard for pressed item effect in code since style setters cannot be animated */
            _keyFrame = new DiscreteObjectKeyFrame
            {
                KeyTime = TimeSpan.FromSeconds(0),
                Value = FindResource("RosyBrownColor") as Brush
            };

            // The animation has zero duration and a single key frame at time zero, so the
            // background switches to the pressed brush at once and holds until the storyboard is
            // stopped.
            _pressedStoryboard = new Storyboard();
            var animation = new ObjectAnimationUsingKeyFrames
            {
                Duration = new Duration(TimeSpan.FromSeconds(0))
            };
            animation.KeyFrames.Add(_keyFrame);
            // The target object is not set here; it comes from the ListBoxItem the storyboard is
            // begun on.
            Storyboard.SetTargetProperty(animation, new PropertyPath(Control.BackgroundProperty));
            _pressedStoryboard.Children.Add(animation);
        }
        #endregion

        #region Private methods
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CyviNor.Settings.AppSettings.Theme))
            {
                // The brush is resolved again because the resource behind this key can differ
                // under the new theme.
                _keyFrame.Value = FindResource("RosyBrownColor") as Brush;
                if (_pressedStoryboard.Children[0] is ObjectAnimationUsingKeyFrames animation)
                {
                    // The refreshed frame is written back into the first slot of the existing
                    // animation, so the next press uses the new brush without rebuilding the
                    // storyboard.
                    animation.KeyFrames[0] = _keyFrame;
                }
            }
        }

        private void Main_PreviewMouseDownOutsideCapturedElement(object sender, MouseButtonEventArgs e)
        {
            /* get the mouse position relative to the drawer */
            var menuPosition = e.MouseDevice.GetPosition(MenuDrawer);
            // The position is relative to the drawer's top-left corner. A click counts as inside
            // when X is below the drawer's width and Y is below its height, or when either
            // coordinate is negative. For example, with a 200 by 600 drawer, a click at (250, 100)
            // is outside and closes the menu, while a click at (-30, 100) is treated as inside.
            var inside = (MenuDrawer.ActualWidth > menuPosition.X && MenuDrawer.ActualHeight > menuPosition.Y) || menuPosition.X < 0 || menuPosition.Y < 0; //take mouse negative position into account on multiple displays
                                                                                                                                                               // if user clicked outside of the drawer -- close the drawer
            if (!inside && _mainViewModel != null)
            {
                _mainViewModel.IsMenuExpanded = false;
            }
        }

        private void NavigationBar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_mainViewModel != null)
            {
                // The first added item becomes the selected module. An item that is not a
                // ModuleRegistration sets it to null.
                _mainViewModel.SelectedModule = e.AddedItems[0] as ModuleRegistration;
            }
        }

        private void NavigationBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // ContainerFromElement maps the clicked visual, such as a text block inside the
                // template, to the ListBoxItem that contains it.
                if (((ListBox)sender).ContainerFromElement((Visual)e.OriginalSource) is ListBoxItem item)
                {
                    _pressedItem = item;
                    // SnapshotAndReplace replaces any pressed animation still running on the item.
                    // Passing true makes the storyboard controllable, which the Stop calls in the
                    // mouse-up and mouse-leave handlers need.
                    item.BeginStoryboard(_pressedStoryboard, HandoffBehavior.SnapshotAndReplace, true);
                }
            }
            // Every press on the bar, with any button, is marked handled, so the ListBox never
            // selects on mouse down. Selection happens only through the mouse-up handler.
            e.Handled = true;
        }

        private void NavigationBar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The item is selected only when the release lands on the same item that was
                // pressed, so dragging off an item before releasing cancels the click.
                if (((ListBox)sender).ContainerFromElement((Visual)e.OriginalSource) is ListBoxItem item &&
                    item == _pressedItem)
                {
                    _pressedItem.IsSelected = true;
                }
                if (_pressedItem != null)
                {
                    _pressedStoryboard.Stop(_pressedItem);
                }
            }
        }

        /// <summary>
        /// Leaving the bar stops the pressed effect and forgets the item, so a later release cannot
        /// select it.
        /// </summary>
        private void NavigationBar_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_pressedItem != null)
            {
                _pressedStoryboard.Stop(_pressedItem);
                _pressedItem = null;
            }
        }

        private void MenuDrawer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The Left and Right arrow keys are swallowed while focus is inside the drawer, so no
            // element within it reacts to them.
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Variables
        private MainViewModel _mainViewModel;
        /// <summary>
        /// Holds the item under the last left press, for comparison on release.
        /// </summary>
        private ListBoxItem _pressedItem;
        private Storyboard _pressedStoryboard;
        private DiscreteObjectKeyFrame _keyFrame;
        #endregion
    }
}
