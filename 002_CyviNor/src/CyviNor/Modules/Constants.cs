namespace CyviNor.Modules
{
    public static class Constants
    {
        /// <summary>
        /// Mapbox raster tile templates ({z}/{x}/{y} are filled in by the tile layer). The access
        /// token is a placeholder and has to be replaced with a real token.
        /// </summary>
        public const string MAPBOX_URI_FORMAT = "https://api.mapbox.com/styles/v1/mapbox/light-v10/tiles/256/{z}/{x}/{y}?access_token=MAPBOX_ACCESS_TOKEN";
        public const string MAPBOX_URI_FORMAT_DARK = "https://api.mapbox.com/styles/v1/mapbox/dark-v10/tiles/256/{z}/{x}/{y}?access_token=MAPBOX_ACCESS_TOKEN";

        /// <summary>
        /// Tile layer source names, also the keys of their tiles in the tile cache.
        /// </summary>
        public const string LIGHT_SOURCE_NAME = "MapboxLight";
        public const string DARK_SOURCE_NAME = "MapboxDark";

        /// <summary>
        /// Folder below App.AppFilesFolder for log uploads, and the pattern of App.LogFileName
        /// with its rolled files.
        /// </summary>
        public const string LOG_UPLOAD_DIRECTORY_NAME = "LogUpload";
        public const string LOG_FILE_WILDCARD = "appLog*.txt";
    }
}
