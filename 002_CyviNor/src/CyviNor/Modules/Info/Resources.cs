namespace CyviNor.Modules.Info
{
    internal static class Resources
    {
        /// <summary>
        /// The same output template App uses for the log file.
        /// </summary>
        public const string LogFileOutputTemplate = "[{Timestamp:HH:mm:ss}-{ThreadID}] {Level:u3} {Message:lj} <s:{SourceContext}>{NewLine}{Exception}";

        public const string APPCAST_URL = App.SparkleStableFeedURL;
        public const string APPCAST_URL_TEST = App.SparkleBetaFeedURL;
    }
}
