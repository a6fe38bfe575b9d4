// Stand-in for Microsoft.AppCenter: Start and the user id are accepted; nothing is sent anywhere.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>Accepted; no service is started and nothing is sent.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }

        /// <summary>Accepted; the id is not kept, as nothing reads it.</summary>
        public static void SetUserId(string userId)
        {
        }
    }
}
