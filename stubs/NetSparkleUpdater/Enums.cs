// Stand-in for NetSparkleUpdater: the enums the app and the updater use.
namespace NetSparkleUpdater.Enums
{
    public enum UpdateStatus
    {
        UpdateAvailable,
        UpdateNotAvailable,
        UserSkipped,
        CouldNotDetermine
    }

    public enum UpdateAvailableResult
    {
        None = 0,
        InstallUpdate,
        SkipUpdate,
        RemindMeLater
    }

    /// <summary>How strictly signatures are to be checked; the stand-in checks none (see Ed25519Checker).</summary>
    public enum SecurityMode
    {
        Unsafe = 1
    }
}
