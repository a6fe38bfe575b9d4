/*
 * Starts external processes and returns null instead of throwing when the start fails or the url
 * is empty.
 */
using CyviNor;
using Microsoft.AppCenter.Analytics;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace UILib.Utils
{
    public static class ProcessUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Process? SafeStart(string launchPath)
        {
            try
            {
                return Process.Start(launchPath);
            }
            catch (Exception)
            {
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Process? LaunchUrl(string urlstring)
        {

            if (string.IsNullOrEmpty(urlstring))
            {
                return null;
            }

            // The event is tracked before the launch is attempted, so a failed launch is still
            // recorded. Its name is Metrics.UrlClicked followed by the url.
            Analytics.TrackEvent(Metrics.UrlClicked + urlstring);
            try
            {
                // The url is wrapped in Urls.UrlQuote on both sides and passed as the argument to
                // Urls.UrlOpen.
                return Process.Start(new ProcessStartInfo(Urls.UrlOpen,Urls.UrlQuote + urlstring + Urls.UrlQuote));
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
