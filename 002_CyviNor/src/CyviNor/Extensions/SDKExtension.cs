using VpnSDK.Enums;
using VpnSDK.Interfaces;
using UILib.Utils;

namespace CyviNor.Extensions
{
    public static class SDKExtension
    {
        /// <summary>
        /// Looks up resource "ApiError{key}", e.g. ApiErrorTimeout for a Timeout key. The sdk
        /// instance is not used.
        /// </summary>
        public static string GetLocalizedApiError(this ISDKInternal sdk, ApiErrorType key)
        {
            return ResourceHelper.GetLocalizedResource<string>($"ApiError{key}");
        }
    }
}
