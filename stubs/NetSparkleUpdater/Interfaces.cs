// Stand-in for NetSparkleUpdater: the interfaces the app implements and the updater calls.
using System;
using System.Collections.Generic;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;

namespace NetSparkleUpdater.Interfaces
{
    /// <summary>The app's update UI. The updater calls these on the thread it was created on.</summary>
    public interface IUIFactory
    {
        bool HideReleaseNotes { get; }
        bool HideSkipButton { get; }
        bool HideRemindMeLaterButton { get; }

        /// <summary>Called whenever the factory is given to an updater.</summary>
        void Init(SparkleUpdater sparkle);
        ICheckingForUpdates ShowCheckingForUpdates(SparkleUpdater sparkle);
        IUpdateAvailable CreateUpdateAvailableWindow(SparkleUpdater sparkle, List<AppCastItem> updates, bool isUpdateAlreadyDownloaded = false);
        IDownloadProgress CreateProgressWindow(SparkleUpdater sparkle, AppCastItem item);
        void ShowVersionIsUpToDate(SparkleUpdater sparkle);
        void ShowVersionIsSkippedByUserRequest(SparkleUpdater sparkle);
        void ShowCannotDownloadAppcast(SparkleUpdater sparkle, string appcastUrl);
        void ShowDownloadErrorMessage(SparkleUpdater sparkle, string message, string appcastUrl);
        void ShowUnknownInstallerFormatMessage(SparkleUpdater sparkle, string downloadFileName);

        /// <summary>Called after the installer has been started.</summary>
        void Shutdown(SparkleUpdater sparkle);
    }

    public interface IUpdateAvailable
    {
        event UserRespondedToUpdate UserResponded;

        /// <summary>Shows the window; a modal implementation returns once it is closed.</summary>
        void Show(bool isOnMainThread);
        void HideReleaseNotes();
        void HideRemindMeLaterButton();
        void HideSkipButton();
        void BringToFront();
    }

    public interface ICheckingForUpdates
    {
        /// <summary>Raised when the window closes; before the check ends that means the user cancelled it.</summary>
        event EventHandler UpdatesUIClosing;
        void Show();
        void Close();
    }

    public interface IDownloadProgress
    {
        /// <summary>Raised when the user asks to install the downloaded file (true) or dismisses the download (false).</summary>
        event DownloadInstallEventHandler DownloadProcessCompleted;
        void Show(bool isOnMainThread);
        void OnDownloadProgressChanged(object sender, ItemDownloadProgressEventArgs args);

        /// <summary>The file is on disk and can be installed.</summary>
        void FinishedDownloadingFile();
        void Close();
    }

    public interface ILogger
    {
        void PrintMessage(string message, params object[] arguments);
    }

    public interface ISignatureVerifier
    {
    }
}
