// Stand-in for Microsoft.AppCenter: Start is accepted, the user id is kept; nothing is sent anywhere.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string UserId { get; private set; }

        /// <summary>Accepted; no service is started and nothing is sent.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }
    }
}
