/*
 * Implements NetSparkleUpdater's UI factory with the app's own windows, dialogs and notifications.
 * Each update stage switches the shell's busy state through ShellViewModel.SetShellBusyState.
 * Checking for updates and creating the update or progress windows set it to busy. Up-to-date,
 * skipped-version and error outcomes clear it. Init must run before any outcome that shows a
 * message box or notification, because those use the static dialog service and event aggregator it
 * resolves. Outcomes are shown as a notification event when no app window is active, plus a
 * message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using DryIoc;
using CyviNor.Dtos;
using CyviNor.Enums;
using CyviNor.Events;
using CyviNor.Properties;
using CyviNor.ViewModels;
using CyviNor.Views;
using NetSparkleUpdater;
using NetSparkleUpdater.Interfaces;
using Prism.DryIoc;
using Prism.Events;
using Prism.Services.Dialogs;

namespace CyviNor.Common.Utils
{
	public class SparkleUIFactory : IUIFactory
	{
		/// <summary>
		/// These values are stored for the updater's settings but are not read anywhere in this
		/// class.
		/// </summary>
		private bool _hideReleaseNotes;
		private bool _hideSkipButton;
		private bool _hideRemindMeLaterButton;
		private string _releaseNotesHtmlTemplate;
		private string _additionalReleaseNotesHeaderHtml;
		/// <summary>
		/// Static, so the services are shared by every instance once any instance's Init has
		/// resolved them.
		/// </summary>
		private static IDialogService _dialogService;
		private static IEventAggregator _eventAggregator;

		public bool HideReleaseNotes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _hideReleaseNotes;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => _hideReleaseNotes = value;
		}

		public bool HideSkipButton
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _hideSkipButton;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => _hideSkipButton = value;
		}

		public bool HideRemindMeLaterButton
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _hideRemindMeLaterButton;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => _hideRemindMeLaterButton = value;
		}

		public string ReleaseNotesHTMLTemplate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _releaseNotesHtmlTemplate;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => _releaseNotesHtmlTemplate = value;
		}

		public string AdditionalReleaseNotesHeaderHTML
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _additionalReleaseNotesHeaderHtml;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => _additionalReleaseNotesHeaderHtml = value;
		}

		/// <summary>
		/// Parents a window to the main window so it centres over it and takes its icon. A
		/// minimised owner is restored so the new window is visible. Without a main window it
		/// centres on screen.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetWindowOwner(Window window)
		{
			window.Owner = Application.Current?.MainWindow;
			if (window.Owner == null)
			{
				window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
			else
			{
				window.Icon = window.Owner.Icon;
				window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				if (window.Owner.WindowState == WindowState.Minimized)
				{
					window.Owner.WindowState = WindowState.Normal;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanShowToastMessages(SparkleUpdater sparkle)
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDownloadProgress CreateProgressWindow(SparkleUpdater sparkle, AppCastItem item)
		{
			// Busy is set before the progress window opens. The item is handed to the view model,
			// which drives the download display.
			ShellViewModel.SetShellBusyState(true);
			DownloadProgressWindowViewModel vm = new DownloadProgressWindowViewModel()
			{
				ItemToDownload = item
			};
			return new DownloadProgressWindow(vm);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IUpdateAvailable CreateUpdateAvailableWindow(SparkleUpdater sparkle, List<AppCastItem> updates, bool isUpdateAlreadyDownloaded = false)
		{
			ShellViewModel.SetShellBusyState(true);
			// Every offered update is passed to the dialog. The already-downloaded flag is not
			// forwarded.
			return new UpdateDialog(updates);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Init(SparkleUpdater sparkle)
		{
			// If the application is not an App or has no container, the services are left unset.
			// Later message boxes and notifications then have nothing to call.
			App app = Application.Current as App;
			if (app != null)
			{
				DryIoc.IContainer container = app.Container.GetContainer();
				if (container != null)
				{
					_dialogService = container.Resolve<IDialogService>();
					_eventAggregator = container.Resolve<IEventAggregator>();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowCannotDownloadAppcast(SparkleUpdater sparkle, string appcastUrl)
		{
			// Appcast and download failures share one error path. The URL and message from the
			// updater are not shown to the user.
			ShowAppCastError();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICheckingForUpdates ShowCheckingForUpdates(SparkleUpdater sparkle)
		{
			ShellViewModel.SetShellBusyState(true);
			// This notification appears only while no app window is active; the window returned
			// tracks the check.
			ShowNotification(Strings.UpdaterWindowTitle, Strings.CheckingForUpdates, NotificationIconType.NoIcon);
			return new CheckingForUpdates();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowDownloadErrorMessage(SparkleUpdater sparkle, string message, string appcastUrl)
		{
			ShowAppCastError();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowToast(SparkleUpdater sparkle, List<AppCastItem> updates, Action<List<AppCastItem>> clickHandler)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowUnknownInstallerFormatMessage(SparkleUpdater sparkle, string downloadFileName)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowVersionIsSkippedByUserRequest(SparkleUpdater sparkle)
		{
			ShellViewModel.SetShellBusyState(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowVersionIsUpToDate(SparkleUpdater sparkle)
		{
			ShellViewModel.SetShellBusyState(false);
			ShowNotification(Strings.UpdaterWindowTitle, Strings.ShowVersionIsUpToDateText, NotificationIconType.Info);
			// The message box is shown even when a notification was already published, so a
			// background user sees both.
			_dialogService.ShowMessageBox(Strings.UpdaterWindowTitle, Strings.ShowVersionIsUpToDateText);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Shutdown(SparkleUpdater sparkle)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowAppCastError()
		{
			ShellViewModel.SetShellBusyState(false);
			ShowNotification(Strings.UpdaterWindowTitle, Strings.ShowCannotDownloadAppcastText, NotificationIconType.Error);
			_dialogService.ShowMessageBox(Strings.UpdaterWindowTitle, Strings.ShowCannotDownloadAppcastText);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowNotification(string title, string message, NotificationIconType icon)
		{
			// Publishes only when no window of the application is active, for example while it is
			// minimised or another app has focus. Otherwise the caller's message box alone informs
			// the user.
			if (Application.Current?.Windows?.OfType<Window>().FirstOrDefault(x => x.IsActive) == null)
			{
				_eventAggregator.GetEvent<NotificationEvent>().Publish(new NotificationMessage
				{
					Title = title,
					Message = message,
					IconType = icon
				});
			}
		}
	}
}
