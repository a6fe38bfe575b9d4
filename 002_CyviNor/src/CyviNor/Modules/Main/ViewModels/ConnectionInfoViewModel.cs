/*
 * Draws the upload and download traffic graphs as smoothed, closed paths while the VPN is
 * connected. The SDK status event controls the subscription: Connected starts listening to the
 * location service's property changes, and Disconnected stops it. Each MaxLoadValue change
 * rebuilds both geometries. GenCurvedPathData maps the samples to points with the newest at the
 * right edge and pads both ends. MakeCurvePoints turns those points into cubic Bezier control
 * points, and MakeBezierPath wraps them in one closed PathGeometry. GraphWidth and GraphHeight
 * should be set before updates arrive, because every point is placed using them.
 */
using CyviNor.Services;
using CyviNor.ViewModels.Services;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using VpnSDK;
using VpnSDK.Enums;
using VpnSDK.Interfaces;

namespace CyviNor.Modules.Main.ViewModels
{
    public class ConnectionInfoViewModel : BindableBase
    {
        private Geometry _uploadGeometry;
        private Geometry _downloadGeometry;

        public ConnectionInfoViewModel(LocationService locations, ISDKInternal sdk, AppSettingsManager settingsManager)
        {
            SDK = sdk;
            SDK.VpnConnectionStatusChanged += SDK_VpnConnectionStatusChanged;
            LocationService = locations;
            SettingsManager = settingsManager;
        }

        public ISDKInternal SDK { get; private set; }
        public LocationService LocationService { get; private set; }

        public double GraphWidth { get; set; }
        public double GraphHeight { get; set; }

        public Geometry DownloadData
        {
            get => _downloadGeometry;
            set { SetProperty(ref _downloadGeometry, value); }
        }

        public Geometry UploadData
        {
            get => _uploadGeometry;
            set { SetProperty(ref _uploadGeometry, value); }
        }

        public AppSettingsManager SettingsManager { get; }

        /// <summary>
        /// Statuses other than Connected and Disconnected leave the subscription unchanged. Each
        /// Connected adds another handler.
        /// </summary>
        private void SDK_VpnConnectionStatusChanged(object sender, ConnectionStatus previous, ConnectionStatus current)
        {
            switch (current)
            {
                case ConnectionStatus.Connected:
                    {
                        LocationService.PropertyChanged += Locations_PropertyChanged;
                        break;
                    }
                case ConnectionStatus.Disconnected:
                    {
                        LocationService.PropertyChanged -= Locations_PropertyChanged;
                        break;
                    }
            }
        }

        private void Locations_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(LocationService.MaxLoadValue)))
            {
                if (sender is LocationService ls)
                {

                    // The horizontal step that lets MaxPoints samples span GraphWidth. For
                    // example, a width of 300 and MaxPoints of 31 give a step of 10.
                    var windowSize = GraphWidth / (ls.MaxPoints - 1.0);

                    UploadData = GenCurvedPathData(GraphWidth, GraphHeight, ls.UploadValues, windowSize);
                    DownloadData = GenCurvedPathData(GraphWidth, GraphHeight, ls.DownloadValues, windowSize);
                }
            }
        }

        private PathGeometry GenCurvedPathData(double windowX, double windowY, UILib.Utils.ConcurrentSmartCollection<long> points, double incX)
        {
            if (points is { Count: >= 2 })
            {
                // Shrinks values so that MaxLoadValue fits the graph height, but never enlarges
                // them. For example, a height of 100 and a maximum of 400 give a scale of 0.25.
                var scale = Math.Min(1, GraphHeight / LocationService.MaxLoadValue);

                // These are the scaled heights of the first and last samples, capped at windowY -
                // 4, and not a true minimum and maximum. The padding points at the two ends repeat
                // them.
                var minVal = Math.Min(windowY - 4, points.First() * scale);
                var maxVal = Math.Min(windowY - 4, points.Last() * scale);

                var count = points.Count();
                // Reversing places the last sample at windowX and each earlier one incX further
                // left, with Y capped at windowY - 10. Each end gets three extra points: two
                // repeat that end's height, and the outermost one sits at Y = -2.
                var npoints = points.Reverse<long>().Select((point, i) => new Point(windowX - incX * i, Math.Min(windowY - 10, point * scale)))
                    .Prepend(new Point(windowX + incX, maxVal)).Prepend(new Point(windowX + incX * 2, maxVal)).Prepend(new Point(windowX + incX * 3, -2))
                    .Append(new Point(windowX - incX * count, minVal)).Append(new Point(windowX - incX * (count + 1), minVal)).Append(new Point(windowX - incX * (count + 2), -2)).ToArray();

                var curvePoints = MakeCurvePoints(npoints, 0.5);

                return MakeBezierPath(curvePoints);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 1 + 3*(n-1) points: the first input point, then for each segment two control
        /// points and its end point.
        /// </summary>
        private Point[] MakeCurvePoints(Point[] points, double tension)
        {
            if (points.Length < 2)
            {
                return null;
            }

            // Tension 0.5 gives a scale of 0.15, so each control point is offset by 15% of the
            // vector between the neighbouring points.
            var scale = tension / .5f * 0.15;

            var curvePoints = new System.Collections.Generic.List<Point>();

            curvePoints.Add(points[0]);

            for (int i = 0; i < (points.Length - 1); i++)
            {
                // At the ends the indices are clamped, so the missing neighbour is replaced by the
                // end point itself.
                var pa = points[Math.Max(i - 1, 0)];
                var pb = points[i];
                var pc = points[i + 1];
                var pd = points[Math.Min(i + 2, points.Length - 1)];

                var p1 = pc;

                var dx = pc.X - pa.X;
                var dy = pc.Y - pa.Y;

                var p2 = new Point(pb.X + scale * dx, pb.Y + scale * dy);

                dx = pd.X - pb.X;
                dy = pd.Y - pb.Y;

                var p3 = new Point(pc.X - scale * dx, pc.Y - scale * dy);

                curvePoints.Add(p2);
                curvePoints.Add(p3);
                curvePoints.Add(p1);
            }

            return curvePoints.ToArray();
        }

        /// <summary>
        /// Expects 3k+1 points: a start point followed by triples for the PolyBezierSegment.
        /// IsClosed then joins the last point back to the start.
        /// </summary>
        private PathGeometry MakeBezierPath(Point[] points)
        {
            var geo = new PathGeometry();

            var fig = new PathFigure();
            geo.Figures.Add(fig);

            fig.StartPoint = points[0];
            fig.IsClosed = true;

            var segments = new PathSegmentCollection();
            fig.Segments = segments;

            var segPointCol = new PointCollection(points.Length - 1);

            for (int i = 1; i < points.Length; i++)
            {
                segPointCol.Add(points[i]);
            }
            var segment = new PolyBezierSegment();
            segment.Points = segPointCol;
            segment.IsSmoothJoin = true;

            segments.Add(segment);

            return geo;
        }
    }
}
