namespace CyviNor
{
    public static class Urls
    {
        /// <summary>
        /// Program that opens a URL with the default browser, and the quote the URL is wrapped in.
        /// </summary>
        public const string UrlOpen = "explorer.exe";
        public const string UrlQuote = "\"";
    }
}
