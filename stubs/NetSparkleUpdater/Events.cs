// Stand-in for NetSparkleUpdater: event arguments of the update and download windows.
using System;
using NetSparkleUpdater.Enums;

namespace NetSparkleUpdater.Events
{
    public class UpdateResponseEventArgs : EventArgs
    {
        public UpdateResponseEventArgs(UpdateAvailableResult result, AppCastItem updateItem)
        {
            Result = result;
            UpdateItem = updateItem;
        }

        public UpdateAvailableResult Result { get; }
        public AppCastItem UpdateItem { get; }
    }

    public class DownloadInstallEventArgs : EventArgs
    {
        public DownloadInstallEventArgs(bool shouldInstall)
        {
            ShouldInstall = shouldInstall;
        }

        /// <summary>True when the user asked to run the downloaded installer, false when the download was dismissed.</summary>
        public bool ShouldInstall { get; }
    }

    public class ItemDownloadProgressEventArgs : EventArgs
    {
        public ItemDownloadProgressEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; }
    }
}
