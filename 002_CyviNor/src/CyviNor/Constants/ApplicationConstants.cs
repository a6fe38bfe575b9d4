namespace CyviNor.Constants
{
    public static class ApplicationConstants
    {
        public static class Directories
        {
            /// <summary>
            /// Folder below LocalAppData/{AssemblyName} that holds the settings files.
            /// </summary>
            public const string SettingsDirectoryName = "Settings";
        }
    }
}
