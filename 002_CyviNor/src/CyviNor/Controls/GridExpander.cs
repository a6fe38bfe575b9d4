/*
 * A GridSplitter that does not resize by dragging and instead collapses or restores the outer
 * columns of its parent Grid through two template buttons. A button click moves CurrentDirection
 * through a small state machine. The property-changed callback then updates which buttons are
 * enabled and rewrites the widths of columns 0 and 2, either at once as star sizes or through a
 * storyboard on a private double property. Window resizes re-apply star widths for the current
 * direction. Each pass ends by updating the left and right view visibility flags, which raise
 * bubbling routed events when they change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CyviNor.Enums;

namespace CyviNor.Controls
{
    [TemplatePart(Name = "ExpanderHandleRight", Type = typeof(GridExpanderButton))]
    [TemplatePart(Name = "ExpanderHandleLeft", Type = typeof(GridExpanderButton))]
    public class GridExpander : GridSplitter
    {
        /// <summary>
        /// Length of every collapse or expand storyboard; the constructor fixes it at 200.
        /// </summary>
        private readonly double _animationTimeMillis;
        /// <summary>
        /// Column that each ColWidthAnimation change is written to; AnimateColumn assigns it before
        /// starting a storyboard, and ColWidthAnimationChanged reads it.
        /// </summary>
        private ColumnDefinition _animatingColumn;
        /// <summary>
        /// Pixel width an expanding animation ends at; RecalculatePosition writes it before
        /// AnimateColumn reads it.
        /// </summary>
        private double _savedActualValue;
        /// <summary>
        /// Stays null unless the control's direct Parent is a Grid, in which case
        /// RecalculatePosition leaves all columns alone.
        /// </summary>
        private Grid _parentGrid;
        private GridExpanderButton _leftButton;
        private GridExpanderButton _rightButton;
        /// <summary>
        /// We want to keep track of the direction the user last clicked the buttons
        /// so we can hide and show the content in the populated columns
        /// </summary>
        private GridExpanderDirection _previousDirection;
        /// <summary>
        /// Determines if the left hand viewing area is visible
        /// </summary>
        private bool _isLhsViewVisible;

        /// <summary>
        /// When true, collapsing and restoring run AnimateColumn; when false, star widths are
        /// written at once.
        /// </summary>
        public static readonly DependencyProperty IsAnimatedProperty =
           DependencyProperty.Register(nameof(IsAnimated), typeof(bool), typeof(GridExpander));
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register(nameof(Direction), typeof(GridExpanderDirection), typeof(GridExpander),
                new PropertyMetadata(GridExpanderDirection.None));
        /// <summary>
        /// A dependency property, so unlike IsLhsViewVisible it can be bound or styled; it defaults
        /// to false until the first RecalculatePosition sets it.
        /// </summary>
        public static readonly DependencyProperty IsRhsViewVisibleProperty = DependencyProperty.Register(
            nameof(IsRhsViewVisible), typeof(bool), typeof(GridExpander));
        /// <summary>
        /// The callback runs on every change, including values set from markup or bindings that
        /// skip the CLR setter, so column layout always follows the stored value.
        /// </summary>
        public static readonly DependencyProperty CurrentDirectionProperty =
            DependencyProperty.Register(nameof(CurrentDirection), typeof(GridExpanderDirection), typeof(GridExpander),
                new PropertyMetadata(GridExpanderDirection.None, OnCurrentDirectionPropertyChanged));
        public static readonly DependencyProperty HandleStyleProperty = DependencyProperty.Register(
            nameof(HandleStyle), typeof(Style), typeof(GridExpander), null);
        /// <summary>
        /// Bubbling events raised from the visibility setters, and only when a value actually
        /// changes.
        /// </summary>
        public static readonly RoutedEvent OnRhsViewVisibilityChanged = EventManager.RegisterRoutedEvent(
            "OnRhsViewVisibilityChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(GridExpander));
        public static readonly RoutedEvent OnLhsViewVisibilityChanged = EventManager.RegisterRoutedEvent(
            "OnLhsViewVisibilityChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(GridExpander));
        public static readonly RoutedEvent OnDirectionChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(DirectionChanged), RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(GridExpander));
        public event RoutedEventHandler DirectionChanged
        {
            add { AddHandler(OnDirectionChangedEvent, value); }
            remove { RemoveHandler(OnDirectionChangedEvent, value); }
        }
        public event RoutedEventHandler RhsViewVisibilityChanged
        {
            add { AddHandler(OnRhsViewVisibilityChanged, value); }
            remove { RemoveHandler(OnRhsViewVisibilityChanged, value); }
        }
        public event RoutedEventHandler LhsViewVisibilityChanged
        {
            add { AddHandler(OnLhsViewVisibilityChanged, value); }
            remove { RemoveHandler(OnLhsViewVisibilityChanged, value); }
        }
        /// <summary>
        /// DoubleAnimation can only drive a double property, so column width is animated through
        /// this private proxy, whose callback copies each value into _animatingColumn.
        /// </summary>
        private static readonly DependencyProperty ColWidthAnimationProperty =
            DependencyProperty.Register(nameof(ColWidthAnimation), typeof(double), typeof(GridExpander), new PropertyMetadata(ColWidthAnimationChanged));
        static GridExpander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridExpander),
                new FrameworkPropertyMetadata(typeof(GridExpander)));
            // set up an event handler when the user tries to drag the splitter; a class handler
            // is registered once for the type, not once per instance
            EventManager.RegisterClassHandler(typeof(GridExpander), DragDeltaEvent, new DragDeltaEventHandler(OnDragDelta));
        }

        public GridExpander()
        {
            // Assigned as a local value, so it outranks style setters but is replaced by a value
            // set in markup.
            _animationTimeMillis = 200;
            IsAnimated = false;
        }
        public GridExpanderDirection Direction
        {
            get => (GridExpanderDirection)GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }
        /// <summary>
        /// The direction the splitter is taking
        /// </summary>
        public GridExpanderDirection CurrentDirection
        {
            get => (GridExpanderDirection)GetValue(CurrentDirectionProperty);
            set
            {
                // Without this check, assigning the same direction would still raise
                // DirectionChanged; the dependency property system would not fire the change
                // callback anyway.
                if (CurrentDirection == value)
                {
                    return;
                }
                SetValue(CurrentDirectionProperty, value);
                RaiseDirectionChangedEvent();
            }
        }
        /// <summary>
        /// Tells us to show or hide the right hand side element
        /// </summary>
        public bool IsRhsViewVisible
        {
            get => (bool)GetValue(IsRhsViewVisibleProperty);
            set
            {
                if (IsRhsViewVisible == value)
                {
                    return;
                }
                SetValue(IsRhsViewVisibleProperty, value);
                RaiseRhsViewVisibilityChanged();
            }
        }
        /// <summary>
        /// Backed by a plain field rather than a dependency property, so it cannot be a binding
        /// target; the setter raises LhsViewVisibilityChanged only on a real change.
        /// </summary>
        public bool IsLhsViewVisible
        {
            get => _isLhsViewVisible;
            set
            {
                if (_isLhsViewVisible == value)
                {
                    return;
                }
                _isLhsViewVisible = value;
                RaiseLhsViewVisibilityChanged();
            }
        }
        /// <summary>
        /// Sets the style of the handle that the user interacts with
        /// </summary>
        public Style HandleStyle
        {
            get => (Style)GetValue(HandleStyleProperty);
            set => SetValue(HandleStyleProperty, value);
        }
        /// <summary>
        /// Determines if the expansion of columns is animated 
        /// </summary>
        public bool IsAnimated
        {
            get => (bool)GetValue(IsAnimatedProperty);
            set => SetValue(IsAnimatedProperty, value);
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Either part may be missing from the template, giving null; SubscribeToEvents and
            // SetButtonStates both skip nulls.
            _leftButton = GetTemplateChild("ExpanderHandleLeft") as GridExpanderButton;
            _rightButton = GetTemplateChild("ExpanderHandleRight") as GridExpanderButton;
            SubscribeToEvents(_leftButton);
            SubscribeToEvents(_rightButton);
            // Hooked on the splitter as well as on the buttons, so pressing anywhere on the
            // control forces an arrow cursor instead of the splitter's resize cursor.
            PreviewMouseDown += Button_PreviewMouseDown;
            PreviewMouseUp += Button_PreviewMouseUp;
            // Applies the current direction once the buttons exist, so a CurrentDirection set
            // before the template loaded still disables the right button.
            SetSliderPosition();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The window may not be reachable yet at initialization; in that case no resize
            // handler is attached and window resizes never reflow the columns.
            var w = Window.GetWindow(this);
            if (w != null)
            {
                w.SizeChanged += (s, args) => { RecalculatePosition(true); };
            }
            var parentGrid = Parent as Grid;
            if (parentGrid != null)
            {
                _parentGrid = parentGrid;
            }
        }
        /// <summary>
        /// Sets a double value that controls the animation of the grid column
        /// </summary>
        private double ColWidthAnimation
        {
            get => (double) GetValue(ColWidthAnimationProperty);
            set => SetValue(ColWidthAnimationProperty, value);
        }
        private static void OnCurrentDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GridExpander expander)
            {
                var direction = (GridExpanderDirection) e.NewValue;
                expander.OnCurrentDirectionChanged(direction);
            }
        }
        private static void ColWidthAnimationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is GridExpander expander)
            {
                // The value becomes a pixel GridLength, so during and after an animation the
                // column has a fixed pixel width until star widths are written again.
                expander._animatingColumn.Width = new GridLength((double) e.NewValue);
            }
        }
        private void OnCurrentDirectionChanged(GridExpanderDirection direction)
        {
            SetSliderPosition();
        }

        private void SetSliderPosition()
        {
            SetButtonStates();
            RecalculatePosition();
        }
        /// <summary>
        /// Left disables only the left button and Right only the right one. Clicks can reach the
        /// opposite side only by passing through None, which re-enables both.
        /// </summary>
        private void SetButtonStates()
        {
            if (_leftButton == null || _rightButton == null)
            {
                return;
            }
            if (CurrentDirection == GridExpanderDirection.Left)
            {
                _leftButton.IsEnabled = false;
            }
            else if (CurrentDirection == GridExpanderDirection.Right)
            {
                _rightButton.IsEnabled = false;
            }
            else
            {
                _leftButton.IsEnabled = true;
                _rightButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Marking every drag step handled means handlers registered without handledEventsToo skip
        /// it, so dragging the splitter does not move it.
        /// </summary>
        private static void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            e.Handled = true;
        }

        private void SubscribeToEvents(GridExpanderButton button)
        {
            if (button == null)
            {
                return;
            }
            button.Click += GridExpanderButton_Clicked;
            button.PreviewMouseDown += Button_PreviewMouseDown;
            button.PreviewMouseUp += Button_PreviewMouseUp;
        }

        private void Button_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // OverrideCursor is application-wide, so it is cleared on release to hand cursor
            // choice back to the elements under the mouse.
            Mouse.OverrideCursor = null;
        }

        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Left button: None becomes Left and Right becomes None. Right button: None becomes Right
        /// and Left becomes None. A click toward a side that is already collapsed changes nothing,
        /// and neither does a sender of another type.
        /// </summary>
        private void GridExpanderButton_Clicked(object sender, RoutedEventArgs e)
        {
            if (!(sender is GridExpanderButton button))
            {
                return;
            }
            // Saved before CurrentDirection changes, because its change callback runs
            // RecalculatePosition synchronously, and that method uses this value to choose which
            // column to re-expand and which visibility case applies. Only this handler updates it.
            _previousDirection = CurrentDirection;
            if (button.Direction == GridExpanderDirection.Left)
            {
                switch (CurrentDirection)
                {
                    case GridExpanderDirection.None:
                        CurrentDirection = GridExpanderDirection.Left;
                        break;
                    case GridExpanderDirection.Right:
                        CurrentDirection = GridExpanderDirection.None;
                        break;
                }
            }
            else
            {
                switch (CurrentDirection)
                {
                    case GridExpanderDirection.None:
                        CurrentDirection = GridExpanderDirection.Right;
                        break;
                    case GridExpanderDirection.Left:
                        CurrentDirection = GridExpanderDirection.None;
                        break;
                }
            }
        }
        /// <summary>
        /// Sets the view visibilities 
        /// </summary>
        private void SetRhsAndLhsViewVisibility()
        {
            // The side named by CurrentDirection is the one reported hidden: None to Right hides
            // the right view, None to Left hides the left view, and any return to None shows both.
            // Pairs not listed, such as Left to Left, leave both flags as they were.
            if (_previousDirection == GridExpanderDirection.Left &&
                CurrentDirection == GridExpanderDirection.None)
            {
                IsRhsViewVisible = true;
                IsLhsViewVisible = true;
            }
            else if (_previousDirection == GridExpanderDirection.None &&
                     CurrentDirection == GridExpanderDirection.Right)
            {
                IsRhsViewVisible = false;
                IsLhsViewVisible = true;
            }
            else if (_previousDirection == GridExpanderDirection.Right &&
                     CurrentDirection == GridExpanderDirection.None)
            {
                IsRhsViewVisible = true;
                IsLhsViewVisible = true;
            }
            else if (_previousDirection == GridExpanderDirection.None &&
                     CurrentDirection == GridExpanderDirection.Left)
            {
                IsLhsViewVisible = false;
                IsRhsViewVisible = true;
            }
            else if (_previousDirection == GridExpanderDirection.None &&
                     CurrentDirection == GridExpanderDirection.None)
            {
                IsRhsViewVisible = true;
                IsLhsViewVisible = true;
            }
        }
        /// <summary>
        /// Sets the columns appropriately if they have been collapsed or expanded
        /// </summary>
        private void RecalculatePosition(bool isResizing = false)
        {
            // Columns 0 and 2 are the outer columns; the parent grid needs at least three columns
            // for these index reads.
            if (_parentGrid == null)
            {
                return;
            }
            var left = _parentGrid.ColumnDefinitions[0];
            var right = _parentGrid.ColumnDefinitions[2];
            if (left == null || right == null)
            {
                return;
            }
            // On a window resize nothing animates and star widths are rewritten for the current
            // direction. This also replaces any pixel width left on a column by an earlier
            // animation.
            if (isResizing)
            {
                if (CurrentDirection == GridExpanderDirection.Left)
                {
                    ResizeColumns(right, left, 100, 0);
                }
                else if (CurrentDirection == GridExpanderDirection.Right)
                {
                    ResizeColumns(left, right, 100, 0);
                }
                else
                {
                    ResizeColumns(left, right, 50, 50);
                }
            }
            else if (CurrentDirection == GridExpanderDirection.Left)
            {
                // Left means the left column collapses. With a 300 px left and a 500 px right
                // column, left becomes 0* and right 100*. ActualWidth is not refreshed until the
                // next layout pass, so _savedActualValue gets 500 and an animation can still start
                // from the left column's old 300 px.
                ResizeColumns(left, right, 0.0, 100.0);
                _savedActualValue = right.ActualWidth;
                ExpandCollapseColumns(right, left);
            }
            else if (CurrentDirection == GridExpanderDirection.Right)
            {
                ResizeColumns(right, left, 0.0, 100.0);
                _savedActualValue = left.ActualWidth;
                ExpandCollapseColumns(left, right);
            }
            else if (IsAnimated)
            {
                // Restoring animates the collapsed column from its current width up to half the
                // grid width. For an 800 px grid the target is 400 px; when the animation
                // completes, both columns are reset to 50*.
                _savedActualValue = _parentGrid.ActualWidth / 2;
                if (_previousDirection == GridExpanderDirection.Left)
                {
                    // Only a previous Left collapse animates the left column; any other previous
                    // direction, including None, animates the right one.
                    AnimateColumn(left, false);
                }
                else
                {
                    AnimateColumn(right, false);
                }
            }
            else
            {
                // Without animation, restoring is a direct reset of both outer columns to equal
                // star shares.
                ResizeColumns(left, right, 50.0, 50.0);
            }
            // Runs after every path above, including resizes, so the visibility flags always
            // reflect _previousDirection and CurrentDirection as they are at this point.
            SetRhsAndLhsViewVisibility();
        }
        /// <summary>
        /// Applys the expanded width value and the collapsed width value to the columns
        /// </summary>
        private void ResizeColumns(ColumnDefinition columnToExpand, ColumnDefinition columnToCollapse, double expandedWidth, double collapsedWidth)
        {
            // Both widths are star weights, so only their ratio matters; 100 and 0 gives the whole
            // remaining width to the first column.
            columnToExpand.Width = new GridLength(expandedWidth, GridUnitType.Star);
            columnToCollapse.Width = new GridLength(collapsedWidth, GridUnitType.Star);
        }
        /// <summary>
        /// We expand the column we want to show and animate the shrinking of the column we want to hide!
        /// </summary>
        private void ExpandCollapseColumns(ColumnDefinition columnToExpand, ColumnDefinition columnToCollapse)
        {
            // In the animated case only the collapsing column is driven to 0 px, because the
            // caller has already set the other column to 100*, letting it fill the space as it
            // frees up.
            if (IsAnimated)
            {
                AnimateColumn(columnToCollapse, true);
            }
            else
            {
                ResizeColumns(columnToExpand, columnToCollapse, 100.0, 0.0);
            }
        }
        /// <summary>
        /// Applies animation to a grid column
        /// </summary>
        private void AnimateColumn(ColumnDefinition definition, bool isCollapsed)
        {
            if (definition == null)
            {
                return;
            }
            // A new storyboard is built on each call, with the control itself as target and
            // ColWidthAnimation as the animated property.
            var animation = new DoubleAnimation { Duration = new Duration(TimeSpan.FromMilliseconds(_animationTimeMillis)) };
            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            // Assigned before Begin so the first ColWidthAnimation change already writes to the
            // right column.
            _animatingColumn = definition;
            Storyboard.SetTarget(animation, this);
            Storyboard.SetTargetProperty(animation,
                new PropertyPath(ColWidthAnimationProperty));
            animation.From = _animatingColumn.ActualWidth;
            // A collapse ends at 0 px; an expand ends at the _savedActualValue written by
            // RecalculatePosition just before this call.
            animation.To = isCollapsed ? 0 : _savedActualValue;
            animation.Completed += (s, e) =>
            {
                // A collapse keeps its final 0 px width. Only an expand converts the pixel widths
                // back to equal star shares, so both columns track later grid size changes.
                if (isCollapsed)
                {
                    return;
                }
                var left = _parentGrid.ColumnDefinitions[0];
                var right = _parentGrid.ColumnDefinitions[2];
                if (left == null || right == null)
                {
                    return;
                }
                ResizeColumns(left, right, 50.0, 50.0);
            };
            storyboard.Begin();
        }
        private void RaiseDirectionChangedEvent()
        {
            // Every raise helper builds fresh RoutedEventArgs carrying its event; all three events
            // bubble from this control.
            var args = new RoutedEventArgs(OnDirectionChangedEvent);
            RaiseEvent(args);
        }
        private void RaiseRhsViewVisibilityChanged()
        {
            var args = new RoutedEventArgs(OnRhsViewVisibilityChanged);
            RaiseEvent(args);
        }
        private void RaiseLhsViewVisibilityChanged()
        {
            var args = new RoutedEventArgs(OnLhsViewVisibilityChanged);
            RaiseEvent(args);
        }
    }
}
