namespace CyviNor
{
    public static class AppConstants
    {
        /// <summary>
        /// Argument the logon task passes to the executable to start it hidden.
        /// </summary>
        public const string AppStartupHiddenStateParam = "--hidden";
    }
}
