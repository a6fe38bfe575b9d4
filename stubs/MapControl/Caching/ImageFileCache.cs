// Stand-in for XAML Map Control's ImageFileCache: a tile image cache kept in a folder.
using System;
using System.IO;

namespace MapControl.Caching
{
    public class ImageFileCache
    {
        public ImageFileCache(string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                throw new ArgumentException("The cache directory must be given.", nameof(directory));
            }
            RootDirectory = Path.GetFullPath(directory);
        }

        public string RootDirectory { get; }
    }
}
