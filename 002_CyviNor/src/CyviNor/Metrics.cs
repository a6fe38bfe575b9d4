namespace CyviNor
{
    public static class Metrics
    {
        /// <summary>
        /// Analytics event name prefix; the clicked URL is appended.
        /// </summary>
        public const string UrlClicked = "URL_CLICKED: ";
    }
}
