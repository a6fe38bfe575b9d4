// Stand-in for Microsoft.AppCenter.Analytics: accepts the enabled flag and drops every event.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>Accepted: the stand-in sends nothing either way.</summary>
        public static Task SetEnabledAsync(bool enabled)
        {
            return Task.CompletedTask;
        }

        /// <summary>Accepted and dropped: the stand-in sends nothing.</summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}
