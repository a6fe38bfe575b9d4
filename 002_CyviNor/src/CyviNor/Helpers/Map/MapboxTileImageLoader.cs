using MapControl;
using MapControl.Caching;

namespace CyviNor.Helpers.Map
{
    /// <summary>
    /// Tile loading settings of the Mapbox layers. The cache is the map control's shared tile
    /// cache, so setting it once before the first map loads covers every tile layer.
    /// </summary>
    public static class MapboxTileImageLoader
    {
        public static ImageFileCache Cache
        {
            get => TileImageLoader.Cache;
            set => TileImageLoader.Cache = value;
        }
    }
}
