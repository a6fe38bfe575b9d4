using NetSparkleUpdater;
using Prism.Mvvm;

namespace CyviNor.Views
{
    /// <summary>
    /// State of one update download, shown by <see cref="DownloadProgressWindow"/>.
    /// </summary>
    public class DownloadProgressWindowViewModel : BindableBase
    {
        private AppCastItem _itemToDownload;
        private int _progress;
        private bool _isDownloaded;

        public AppCastItem ItemToDownload
        {
            get => _itemToDownload;
            set => SetProperty(ref _itemToDownload, value);
        }

        /// <summary>
        /// Percent downloaded, 0 to 100.
        /// </summary>
        public int Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        /// <summary>
        /// True once the installer is on disk; enables the install button.
        /// </summary>
        public bool IsDownloaded
        {
            get => _isDownloaded;
            set => SetProperty(ref _isDownloaded, value);
        }
    }
}
