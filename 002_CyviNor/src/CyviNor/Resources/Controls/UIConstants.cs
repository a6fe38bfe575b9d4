namespace CyviNor.Resources.Controls
{
    public static class UIConstants
    {
        /// <summary>
        /// File name ending of the branding dictionary merged in App.xaml.
        /// </summary>
        public const string CURRENT_BRANDING_NAME = "Branding.xaml";
    }
}
