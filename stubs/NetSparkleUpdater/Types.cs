// Stand-in for NetSparkleUpdater: the appcast item, the check result and the delegates of the root namespace.
using System;
using System.Collections.Generic;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;

namespace NetSparkleUpdater
{
    /// <summary>Raised when a check made through CheckForUpdates* begins.</summary>
    public delegate void UpdateCheckStarted(object sender);

    /// <summary>Raised when a check made through CheckForUpdates* has its result.</summary>
    public delegate void UpdateCheckFinished(object sender, UpdateStatus status);

    /// <summary>Raised by the update-available window when the user picks install, skip or remind later.</summary>
    public delegate void UserRespondedToUpdate(object sender, UpdateResponseEventArgs e);

    /// <summary>Raised by the download window when the user is done with it (install or not).</summary>
    public delegate void DownloadInstallEventHandler(object sender, DownloadInstallEventArgs args);

    /// <summary>One release read from the appcast.</summary>
    public class AppCastItem
    {
        public string Version { get; set; }
        public string AppVersionInstalled { get; set; }
        public string Description { get; set; }
        public string ReleaseNotesLink { get; set; }
        public string DownloadLink { get; set; }
        public bool IsCriticalUpdate { get; set; }
        public DateTime PublicationDate { get; set; }
    }

    /// <summary>The outcome of a check and the releases newer than the running version.</summary>
    public class UpdateInfo
    {
        public UpdateInfo(UpdateStatus status, List<AppCastItem> updates)
        {
            Status = status;
            Updates = updates;
        }

        public UpdateStatus Status { get; }
        public List<AppCastItem> Updates { get; }
    }
}
