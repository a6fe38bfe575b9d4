using MapControl;

namespace CyviNor.Controls
{
    /// <summary>
    /// Tile layer for the light and dark Mapbox styles. Its tiles go through the cache set on
    /// <see cref="Helpers.Map.MapboxTileImageLoader"/>.
    /// </summary>
    public class MapboxMapTileLayer : MapTileLayer
    {
    }
}
