namespace UILib
{
    internal static class UILibResources
    {
        /// <summary>
        /// Pack URI of the theme dictionary; {0} is the ThemeColor name (Dark, Light).
        /// </summary>
        public const string StyleDictionary_Pattern = "pack://application:,,,/CyviNor;component/Resources/Themes/Theme.{0}.xaml";
    }
}
