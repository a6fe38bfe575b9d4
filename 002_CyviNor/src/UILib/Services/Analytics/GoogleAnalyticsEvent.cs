/*
 * Event names for analytics reporting; each value matches its constant's name.
 */
namespace UILib.Services.Analytics
{
    public static class GoogleAnalyticsEvent
    {
        public const string AccountModule_LaunchURL = "AccountModule_LaunchURL";
        public const string User_Logout = "User_Logout";
    }
}
