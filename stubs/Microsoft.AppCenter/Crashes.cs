// Stand-in for Microsoft.AppCenter.Crashes: keeps the enabled flag and the callbacks, drops every report.
using System;
using System.Collections.Generic;
using System.Text;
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

    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }

        public byte[] Data { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog { FileName = fileName, Data = Encoding.UTF8.GetBytes(text ?? string.Empty) };
    }

    public static class Crashes
    {
        private static volatile bool _enabled = true;

        public static ShouldAwaitUserConfirmationCallback ShouldAwaitUserConfirmation { get; set; }

        public static ShouldProcessErrorReportCallback ShouldProcessErrorReport { get; set; }

        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        public static Task SetEnabledAsync(bool enabled)
        {
            _enabled = enabled;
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
