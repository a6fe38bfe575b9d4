/*
 * Extends a MapBase control with mouse dragging, wheel zoom, touch manipulation and programmatic
 * zoom, each of which keeps the view inside a latitude band from 85 north to 60 south. Dragging
 * goes through OnMouseMove, which clamps the pan delta at the band's edges. Wheel-up and ZoomIn
 * zoom around a point to a level snapped to MouseWheelZoomDelta. Wheel-down and ZoomOutToLimits
 * widen the visible bounding box, keep it inside the band and zoom to it, while load and each size
 * change clamp the current view to the band. The only state beyond the base map is the last drag
 * position, held while the mouse is captured.
 */
#region

using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MapControl;

#endregion

namespace CyviNor.Controls;

/// <summary>
/// Latitudes 85 and -60 are the north and south limits used by every clamping step below.
/// </summary>
public class MapEx : MapBase
{
    /// <summary>
    /// Zoom step per wheel notch, and the grid that target levels are snapped to; default 1.0.
    /// </summary>
    public static readonly DependencyProperty MouseWheelZoomDeltaProperty = DependencyProperty.Register(
        "MouseWheelZoomDelta", typeof(double), typeof(MapEx),
        new PropertyMetadata(1.0));

    /// <summary>
    /// Applied to the element when a touch manipulation starts; the default lets every kind of
    /// manipulation through.
    /// </summary>
    public static readonly DependencyProperty ManipulationModeProperty = DependencyProperty.Register(
        "ManipulationMode", typeof(ManipulationModes), typeof(MapEx),
        new PropertyMetadata(ManipulationModes.All));

    /// <summary>
    /// Last mouse position during a drag; non-null only while the mouse is captured after a left
    /// press.
    /// </summary>
    private Point? _mousePosition;

    static MapEx()
    {
        // Touch manipulation events are raised for this control by default, without setting
        // IsManipulationEnabled in XAML.
        IsManipulationEnabledProperty.OverrideMetadata(typeof(MapEx), new FrameworkPropertyMetadata(true));
    }

    public MapEx()
    {
        ManipulationStarted += OnManipulationStarted;
        ManipulationDelta += OnManipulationDelta;
        MouseLeftButtonDown += OnMouseLeftButtonDown;
        MouseLeftButtonUp += OnMouseLeftButtonUp;
        MouseMove += OnMouseMove;
        MouseWheel += OnMouseWheel;
        Loaded += MapEx_Loaded;
        SizeChanged += MapEx_SizeChanged;
    }

    public double MouseWheelZoomDelta
    {
        get => (double)GetValue(MouseWheelZoomDeltaProperty);
        set => SetValue(MouseWheelZoomDeltaProperty, value);
    }

    public ManipulationModes ManipulationMode
    {
        get => (ManipulationModes)GetValue(ManipulationModeProperty);
        set => SetValue(ManipulationModeProperty, value);
    }

    public void ZoomOutToLimits(double? zoomLevel = null)
    {
        // Defaults to one level below the target, then is rounded; a level outside MinZoomLevel to
        // MaxZoomLevel cancels the call. The level only gates the call, because the new zoom comes
        // from the enlarged box passed to ZoomToBounds.
        zoomLevel ??= TargetZoomLevel - 1;
        zoomLevel = Math.Round((double)zoomLevel);
        if (zoomLevel > MaxZoomLevel || zoomLevel < MinZoomLevel)
        {
            return;
        }

        // Pushes each vertical edge of the view's bounds outward by the box height divided by the
        // length of the projection's relative scale at that edge's latitude, so the box grows and
        // zooming to it zooms out.
        var viewBoundingBox = ViewRectToBoundingBox(new Rect(RenderSize));
        viewBoundingBox.North += viewBoundingBox.Height /
                                 MapProjection.GetRelativeScale(new Location(viewBoundingBox.North, 0)).Length;
        viewBoundingBox.South -= viewBoundingBox.Height /
                                 MapProjection.GetRelativeScale(new Location(viewBoundingBox.South, 0)).Length;

        // If the top passes 85, the box is shifted south by the overflow so the height is kept.
        // Example: North 90 and South 10 become 85 and 5.
        if (viewBoundingBox.North > 85)
        {
            var dif = 85 - viewBoundingBox.North;
            viewBoundingBox.North = 85;
            viewBoundingBox.South -= Math.Abs(dif);
        }

        // Mirror of the north case: South -70 with North 0 becomes -60 and 10, since dif is 60 -
        // 70 = -10 and its absolute value is added to North.
        if (viewBoundingBox.South < -60)
        {
            var dif = Math.Abs(-60) - Math.Abs(viewBoundingBox.South);
            viewBoundingBox.South = -60;
            viewBoundingBox.North += Math.Abs(dif);
        }

        // If the box is still taller than the 145-degree band after both shifts, it is cut to
        // exactly the band.
        if (viewBoundingBox.Height > Math.Abs(85) + Math.Abs(-60))
        {
            viewBoundingBox.North = 85;
            viewBoundingBox.South = -60;
        }

        ZoomToBounds(viewBoundingBox);
    }

    public void ZoomIn(double? zoomLevel = null)
    {
        zoomLevel ??= TargetZoomLevel + 1;
        zoomLevel = Math.Round((double)zoomLevel);
        if (zoomLevel > MaxZoomLevel || zoomLevel < MinZoomLevel)
        {
            return;
        }

        // Zooms around the view center, snapping the level to a multiple of MouseWheelZoomDelta;
        // with step 0.5, level 4 stays 0.5 × round(8) = 4.
        ZoomMap(new Point(RenderSize.Width / 2, RenderSize.Height / 2),
            MouseWheelZoomDelta * Math.Round((double)zoomLevel / MouseWheelZoomDelta));
    }

    private void MapEx_SizeChanged(
        object sender,
        SizeChangedEventArgs e)
    {
        // Clamps only the edges that leave the band, without shifting the opposite edge.
        var viewBoundingBox = ViewRectToBoundingBox(new Rect(RenderSize));
        if (viewBoundingBox.North > 85)
        {
            viewBoundingBox.North = 85;
        }

        if (viewBoundingBox.South < -60)
        {
            viewBoundingBox.South = -60;
        }

        ZoomToBounds(viewBoundingBox);
    }

    private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
    {
        // Read at the start of each gesture, so changes to ManipulationMode apply from the next
        // one.
        Manipulation.SetManipulationMode(this, ManipulationMode);
    }

    private void OnManipulationDelta(
        object sender,
        ManipulationDeltaEventArgs e)
    {
        // Scale is passed as half the squared length of the scale vector: a uniform 1.1 pinch
        // gives (1.21 + 1.21) / 2 = 1.21.
        TransformMap(e.ManipulationOrigin, e.DeltaManipulation.Translation, e.DeltaManipulation.Rotation,
            e.DeltaManipulation.Scale.LengthSquared / 2);
    }

    private void OnMouseLeftButtonDown(
        object sender,
        MouseButtonEventArgs e)
    {
        // Tracking starts only if capture succeeds, so moves outside the control still reach
        // OnMouseMove during a drag.
        if (CaptureMouse())
        {
            _mousePosition = e.GetPosition(this);
        }
    }

    private void OnMouseLeftButtonUp(
        object sender,
        MouseButtonEventArgs e)
    {
        if (_mousePosition != null)
        {
            _mousePosition = null;
            ReleaseMouseCapture();
        }
    }

    private void OnMouseMove(
        object sender,
        MouseEventArgs e)
    {
        if (_mousePosition != null)
        {
            var pos = e.GetPosition(this);
            // The stored position is the raw one, so any part of a move cut off by clamping below
            // is dropped rather than carried over.
            var delta = pos - _mousePosition.Value;
            _mousePosition = pos;
            // Translating by delta shows at a view point what is now at that point minus delta, so
            // these are the locations that would sit at the top-left and bottom-left corners after
            // the move.
            var locationOnLeft = ViewToLocation(new Point(0, 0) - delta);
            var locationOnBottomLeft = ViewToLocation(new Point(0, RenderSize.Height) - delta);

            if (locationOnLeft.Latitude > 85)
            {
                locationOnLeft.Latitude = 85;
                // Recomputes delta so the clamped latitude lands exactly on the top edge; if the
                // bottom check also fires, its delta replaces this one.
                delta = new Point(0, 0) - LocationToView(locationOnLeft);
            }

            if (locationOnBottomLeft.Latitude < -60)
            {
                locationOnBottomLeft.Latitude = -60;
                delta = new Point(0, RenderSize.Height) - LocationToView(locationOnBottomLeft);
            }

            TranslateMap(delta);
        }
    }

    private void OnMouseWheel(
        object sender,
        MouseWheelEventArgs e)
    {
        // Each notch moves the target by one step in the wheel direction; a zero delta gives Sign
        // 0 and takes the zoom-out branch with the current level.
        var targetZoomLevel = TargetZoomLevel + MouseWheelZoomDelta * Math.Sign(e.Delta);
        if (e.Delta > 0)
        {
            // Keeps the point under the cursor fixed; with step 1, level 3.4 becomes 4.4 and snaps
            // to 4.
            ZoomMap(e.GetPosition(this), MouseWheelZoomDelta * Math.Round(targetZoomLevel / MouseWheelZoomDelta));
        }
        else
        {
            ZoomOutToLimits(targetZoomLevel);
        }
    }

    private void MapEx_Loaded(object sender, RoutedEventArgs e)
    {
        // Applies the size-change clamp once at load; the handler ignores its arguments, so null
        // is passed.
        MapEx_SizeChanged(this, null);
    }
}
