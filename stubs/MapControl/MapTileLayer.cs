// Stand-in for XAML Map Control's tile layer, tile source and tile loader: they hold their settings; no tile is downloaded or drawn.
using System.Windows.Controls;
using MapControl.Caching;

namespace MapControl
{
    /// <summary>A map layer of tiles from <see cref="TileSource"/>; the stand-in shows nothing.</summary>
    public class MapTileLayer : Panel
    {
        public TileSource TileSource { get; set; }

        public string SourceName { get; set; }

        public int MaxZoomLevel { get; set; }
    }

    public class TileSource
    {
        /// <summary>Template of the tile addresses.</summary>
        public string UriFormat { get; set; }
    }

    public class TileImageLoader
    {
        /// <summary>Cache shared by every loader.</summary>
        public static ImageFileCache Cache { get; set; }
    }
}
