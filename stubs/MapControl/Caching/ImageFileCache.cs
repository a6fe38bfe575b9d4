// Stand-in for XAML Map Control's ImageFileCache: a tile image cache kept in a folder.
namespace MapControl.Caching
{
    public class ImageFileCache
    {
        /// <summary>Accepted; the stand-in downloads no tiles, so nothing is read from or written to <paramref name="directory"/>.</summary>
        public ImageFileCache(string directory)
        {
        }
    }
}
