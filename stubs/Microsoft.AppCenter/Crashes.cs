// Stand-in for Microsoft.AppCenter.Crashes: keeps the callbacks, accepts the enabled flag, drops every report.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Crashes
{
    public delegate bool ShouldAwaitUserConfirmationCallback();

    public delegate bool ShouldProcessErrorReportCallback(ErrorReport report);

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public enum UserConfirmation
    {
        DontSend,
        Send,
        AlwaysSend
    }

    /// <summary>A crash report handed to the callbacks; the stand-in never produces one.</summary>
    public class ErrorReport
    {
    }

    /// <summary>An attachment for a crash report; the stand-in keeps neither its text nor its file name.</summary>
    public class ErrorAttachmentLog
    {
        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog();
    }

    public static class Crashes
    {
        public static ShouldAwaitUserConfirmationCallback ShouldAwaitUserConfirmation { get; set; }

        public static ShouldProcessErrorReportCallback ShouldProcessErrorReport { get; set; }

        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        /// <summary>Accepted: the stand-in sends nothing either way.</summary>
        public static Task SetEnabledAsync(bool enabled)
        {
            return Task.CompletedTask;
        }

        /// <summary>Accepted: there is never a pending report to release or drop.</summary>
        public static void NotifyUserConfirmation(UserConfirmation userConfirmation)
        {
        }

        /// <summary>Accepted and dropped: the stand-in sends nothing.</summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
        }
    }
}
