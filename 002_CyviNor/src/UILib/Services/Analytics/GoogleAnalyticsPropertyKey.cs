/*
 * Property key names sent with analytics events, each matching its constant.
 */
namespace UILib.Services.Analytics
{
    public static class GoogleAnalyticsPropertyKey
    {
        public const string LogOut_Action = "LogOut_Action";
    }
}
