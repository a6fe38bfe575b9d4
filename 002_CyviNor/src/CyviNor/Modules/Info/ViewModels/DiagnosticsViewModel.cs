/*
 * Collects formatted log events from the application's log stream into a rolling buffer and
 * republishes them as one text block for display. It also offers commands to copy that text, open
 * the log folder and delete diagnostic files. The constructor subscribes OnLogEvent to
 * App.LogSubject, and each event rebuilds LogText from the whole buffer. Removal goes through a
 * yes/no dialog whose callback does the deleting, publishes a NotificationEvent with the outcome
 * and re-enables the command through CanRemoveDiagnosticFiles.
 */
using CyviNor.Enums;
using CyviNor.Events;
using CyviNor.Dtos;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Serilog.Events;
using Serilog.Formatting.Display;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UILib.Utils;
using System.Diagnostics;
using System.IO;

namespace CyviNor.Modules.Info.ViewModels
{
    public class DiagnosticsViewModel : BindableBase
    {
        private readonly FixedSizeQueue<string> _logMessages;
        private MessageTemplateTextFormatter formatter;
        private StringBuilder sb;

        private string _logtext;
        private ILogger _logger;
        private IDialogService _dialogService;
        private IEventAggregator _eventAggregator;
        private bool _canCallRemoveDiagnosticFiles;

        public DiagnosticsViewModel(ILoggerProvider loggerProvider, IDialogService dialogService, IEventAggregator eventAggregator)
        {
            // Invariant culture keeps dates and numbers in the displayed and copied text the same
            // whatever the user's locale.
            formatter = new MessageTemplateTextFormatter(Resources.LogFileOutputTemplate, CultureInfo.InvariantCulture);
            // One builder is reused by every OnLogEvent call and cleared each time instead of
            // being reallocated.
            sb = new StringBuilder();
            // Starts true so the remove command is enabled before any dialog has been opened.
            _canCallRemoveDiagnosticFiles = true;

            // The buffer is created with a size of 300 messages, and LogText is always rebuilt
            // from its contents.
            _logMessages = new FixedSizeQueue<string>(300);
            _logger = loggerProvider.CreateLogger(nameof(DiagnosticsViewModel));
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;

            CopyLogsCommand = new DelegateCommand(() => CopyLogs());
            OpenDiagnosticsFolderCommand = new DelegateCommand(() => OpenDiagnosticsFolder());
            // ObservesCanExecute ties this command's enabled state to CanRemoveDiagnosticFiles, so
            // setting that property refreshes the command.
            RemoveDiagnosticsFilesCommand = new DelegateCommand(() => RemoveDiagnosticsFiles()).ObservesCanExecute(() => CanRemoveDiagnosticFiles);

            // Subscribing here means log events are captured from the moment the view model is
            // constructed.
            App.LogSubject.Subscribe(OnLogEvent);
        }

        public string LogText
        {
            get => _logtext;
            set => SetProperty(ref _logtext, value);
        }

        public FixedSizeQueue<string> LogMessages => _logMessages;

        public DelegateCommand OpenDiagnosticsFolderCommand { get; private set; }

        public bool CanRemoveDiagnosticFiles
        {
            get => _canCallRemoveDiagnosticFiles;
            set => SetProperty(ref _canCallRemoveDiagnosticFiles, value);
        }

        public DelegateCommand RemoveDiagnosticsFilesCommand { get; private set; }

        public DelegateCommand CopyLogsCommand { get; private set; }

        public void OpenDiagnosticsFolder()
        {
            // Nothing happens, not even the analytics event, when the log folder does not exist.
            if (Directory.Exists(App.LogFilesFolder))
            {
                Analytics.TrackEvent("TRACK_LOG_DIRECTORY_CLICKED");

                // A failed Explorer launch is swallowed, so the user gets no feedback.
                try
                {
                    Process.Start("explorer", App.LogFilesFolder);
                }
                catch
                {
                    // ignored
                }
            }
        }

        public void RemoveDiagnosticsFiles()
        {
            // Disabled while the dialog is open so a second click cannot stack another
            // confirmation.
            CanRemoveDiagnosticFiles = false;

            _dialogService.ShowYesNoDialog(
                Properties.Strings.ConfirmAction,
                Properties.Strings.RemoveDiagnosticsFilesDialogText,
                false,
                (r) =>
                {
                    // Any answer other than Yes, or a missing log folder, skips straight to
                    // re-enabling the command.
                    if (r.Result.Equals(ButtonResult.Yes) && Directory.Exists(App.LogFilesFolder))
                    {
                        Analytics.TrackEvent("TRACK_YES_REMOVE_DIAGNOSTICS_FILES_CLICKED");

                        var logUploadDir = Path.Combine(App.AppFilesFolder, Constants.LOG_UPLOAD_DIRECTORY_NAME);

                        // The upload directory is deleted recursively first; a failure is only
                        // logged and file removal still goes ahead.
                        if (Directory.Exists(logUploadDir))
                        {
                            try
                            {
                                Directory.Delete(logUploadDir, true);
                            }
                            catch
                            {
                                _logger.LogWarning("Error occurred while removing log upload directory");
                            }
                        }

                        NotificationMessage notification;

                        try
                        {
                            // Only top-level files matching the wildcard are removed, and each
                            // delete failure is ignored on its own, so the success notification
                            // still appears when some files remain; the error branch runs only
                            // when listing the files throws.
                            Directory.GetFiles(App.LogFilesFolder, Constants.LOG_FILE_WILDCARD, SearchOption.TopDirectoryOnly).ToList().ForEach(logFile =>
                            {
                                try
                                {
                                    File.Delete(logFile);
                                }
                                catch
                                {
                                    // ignored
                                }
                            });

                            notification = new NotificationMessage
                            {
                                IconType = NotificationIconType.Info,
                                Title = Properties.Strings.SuccessTitle,
                                Message = Properties.Strings.RemoveDiagnosticsFilesSuccessText
                            };
                        }
                        catch
                        {
                            notification = new NotificationMessage
                            {
                                IconType = NotificationIconType.Error,
                                Title = Properties.Strings.Error,
                                Message = Properties.Strings.RemoveDiagnosticsFilesErrorText
                            };
                        }

                        _eventAggregator.GetEvent<NotificationEvent>().Publish(notification);
                    }

                    // Runs for every answer, restoring the command once the dialog callback
                    // finishes.
                    CanRemoveDiagnosticFiles = true;
                });
        }

        public void CopyLogs()
        {
            // Receives any text ClipboardHelper reports through its out parameter, which picks the
            // wording of the warning.
            string message = null;

            try
            {
                ClipboardHelper.Set(LogText, out message);
            }
            catch (Exception)
            {
                // Failures are only logged, not shown to the user; the helper's message is
                // included when it set one before throwing.
                if (!string.IsNullOrEmpty(message))
                {
                    _logger.LogWarning("Clipboard error. {0}", message);
                }
                else
                {
                    _logger.LogWarning("An error occurred while settings the clipboard contents.");
                }
            }
        }

        private void OnLogEvent(LogEvent e)
        {
            using (var writer = new StringWriter())
            {
                // Renders the event with the LogFileOutputTemplate format into a string before
                // queuing it.
                formatter.Format(e, writer);
                LogMessages.Enqueue(writer.ToString());
            }

            sb.Clear();

            // The text is rebuilt from the whole buffer, in its enumeration order, on every event.
            foreach (var logMessage in LogMessages)
            {
                // The limit is checked before appending, so the result can overshoot it by one
                // message: at 149,990 characters a 50-character message is still added, giving
                // 150,040, and the next iteration stops.
                if (sb.Length >= 150000)
                {
                    break;
                }

                // Messages already ending in a newline are appended as they are so lines are not
                // doubled; the others get one added.
                if (logMessage.EndsWith(Environment.NewLine, true, CultureInfo.InvariantCulture))
                {
                    sb.Append(logMessage);
                }
                else
                {
                    sb.AppendLine(logMessage);
                }
            }

            LogText = sb.ToString();
        }
    }
}
