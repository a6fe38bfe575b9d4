/*
 * Keeps a WPF settings screen in sync with the persisted application settings. The constructor
 * copies values from `AppSettingsManager.Settings` into backing fields, and most setters write a
 * changed value back to that object and call `Save`. Startup-task changes run on pool threads,
 * queued one after another through `_startupTaskChange`, and only an elevated SDK loads the
 * startup flags and checks the scheduled task against them. The language list comes from the
 * localization engine's loaded cultures and is rebuilt whenever that set changes.
 */
using CyviNor.Common.Extensions;
using CyviNor.Enums;
using CyviNor.Properties;
using CyviNor.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.TaskScheduler;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using UILib.Utils;
using UILib.Utils.Guard;
using VpnSDK.Interfaces;
using WPFLocalizeExtension.Engine;

namespace CyviNor.Modules.Settings.ViewModels
{
	public class ApplicationSettingsViewModel : BindableBase
	{
		private string                                _selectedCulture;
		private bool                                  _startAppOnWindowsStartup;
		private bool                                  _startAppHiddenOnWindowsStartup;
		private bool                                  _onConnectedNotification;
		private bool                                  _onTerminatedNotification;
		private bool                                  _onUnexpectedDisconnectionNotification;
		private bool                                  _telemetryAcceptance;
		private bool                                  _onCrashTelemetryAcceptance;
		private string                                _exePath;
		private ApplicationCloseType                  _closeStyle;
		private ThemeColor                            _systemTheme;
		private ILogger                               _logger;
		private ThemeColor                            _selectedTheme;
		/// <summary>
		/// Keyed by two-letter ISO language code, with the native language name as the value. A
		/// `SortedList` keeps the keys in order for display.
		/// </summary>
		private SortedList<string, string?>?          _languages;
		private readonly AppSettingsManager           settingsManager;
		private readonly List<ThemeColor>             themeColors;
		private          ISDKInternal                 _sdk;
		/// <summary>
		/// Tail of the queue of startup-task changes. It starts completed, so the first queued
		/// change runs at once.
		/// </summary>
		private          System.Threading.Tasks.Task  _startupTaskChange = System.Threading.Tasks.Task.CompletedTask;

		public AppSettingsManager SettingsManager => settingsManager;

		public SortedList<string, string?>? Languages => _languages;

		public string? SelectedCulture
		{
			get => _selectedCulture;
			set
			{
				// Returning early on an unchanged value avoids reapplying the cultures and logging
				// a duplicate `LanguageChanged` event.
				if (_selectedCulture == value)
				{
					return;
				}

				// A value is accepted only if it matches the two-letter name of a loaded culture,
				// ignoring case (for example "DE" matches "de"). Any other value leaves the field
				// unchanged and raises no notification.
				var culture = LocalizeDictionary.Instance.MergedAvailableCultures.FirstOrDefault(c => c.TwoLetterISOLanguageName.Equals(value, StringComparison.OrdinalIgnoreCase));

				if (culture != null)
				{
					var ld  = LocalizeDictionary.Instance;
					// The culture is built from the raw value, not from the matched culture, and
					// the same string is stored in the settings below.
					var newCulture = new CultureInfo(value);
					Strings.Culture              = newCulture;
					CultureInfo.CurrentUICulture = newCulture;
					CultureInfo.CurrentCulture   = newCulture;
					ld.Culture                   = newCulture;

					// This setter updates the in-memory settings but makes no `Save` call itself.
					SettingsManager.Settings.Culture = value;
					SetProperty(ref _selectedCulture, value);

					Analytics.TrackEvent("LanguageChanged", new Dictionary<string, string?>
					{
					{"Language", value}
					});
				}
			}
		}

		public ThemeColor SystemTheme
		{
			get => _systemTheme;
			set => SetProperty(ref _systemTheme, value);
		}

		public ThemeColor SelectedTheme
		{
			get => _selectedTheme;
			set
			{
				if (_selectedTheme != value)
				{
					try
					{
						// The color is applied first. If that throws, the settings update, the
						// field change and the save are all skipped, and the property keeps its
						// previous theme.
						ResourceHelper.ChangeColor(value);
						SettingsManager.Settings.Theme = value;
						SetProperty(ref _selectedTheme, value);
						SettingsManager.Save(false);
					}
					catch (Exception)
					{
						;
					}
				}
			}
		}

		public List<ThemeColor> ThemeColors => themeColors;

		public bool StartAppOnWindowsStartup
		{
			get => _startAppOnWindowsStartup;
			set
			{
				if (_startAppOnWindowsStartup != value)
				{
					// The order is: update the field, update the settings, queue the task change.
					// Switching startup off also clears hidden start through its own property,
					// which saves and logs its own event before this save runs.
					SetProperty(ref _startAppOnWindowsStartup, value);
					SettingsManager.Settings.StartAppOnWindowsStartup = value;
					AddStartupTask(_startAppOnWindowsStartup);

					if (!_startAppOnWindowsStartup)
					{
						StartAppHiddenOnWindowsStartup = false;
					}

					SettingsManager.Save(false);

					Analytics.TrackEvent("ApplicationSettingsChanged", new Dictionary<string, string?>
					{
						{"StartAppOnWindowsStartup", value ? "true" : "false"}
					});
				}
			}
		}

		public bool StartAppHiddenOnWindowsStartup
		{
			get => _startAppHiddenOnWindowsStartup;
			set
			{
				if (_startAppHiddenOnWindowsStartup != value)
				{
					SetProperty(ref _startAppHiddenOnWindowsStartup, value);
					SettingsManager.Settings.StartAppHiddenOnWindowsStartup = value;
					SettingsManager.Save(false);

					Analytics.TrackEvent("ApplicationSettingsChanged", new Dictionary<string, string?>
					{
						{"StartAppHiddenOnWindowsStartup", value ? "true" : "false"}
					});
				}
			}
		}

		public bool OnConnectedNotification
		{
			get => _onConnectedNotification;
			set
			{
				if (_onConnectedNotification != value)
				{
					SetProperty(ref _onConnectedNotification, value);
					SettingsManager.Settings.OnConnectedNotification = value;
					SettingsManager.Save(false);
				}
			}
		}

		public bool OnTerminatedNotification
		{
			get => _onTerminatedNotification;
			set
			{
				if (_onTerminatedNotification != value)
				{
					SetProperty(ref _onTerminatedNotification, value);
					SettingsManager.Settings.OnTerminatedNotification = value;
					SettingsManager.Save(false);
				}
			}
		}

		public bool OnUnexpectedDisconnectionNotification
		{
			get => _onUnexpectedDisconnectionNotification;
			set
			{
				if (_onUnexpectedDisconnectionNotification != value)
				{
					SetProperty(ref _onUnexpectedDisconnectionNotification, value);
					SettingsManager.Settings.OnUnexpectedDisconnectionNotification = value;
					SettingsManager.Save(false);
				}
			}
		}

		public ApplicationCloseType CloseStyle
		{
			get => _closeStyle;
			set
			{
				if (_closeStyle != value)
				{
					SetProperty(ref _closeStyle, value);
					SettingsManager.Settings.CloseStyle = value;
					SettingsManager.Save(false);
				}
			}
		}

		public bool TelemetryAcceptance
		{
			get => _telemetryAcceptance;
			set
			{
				if (_telemetryAcceptance != value)
				{
					SetProperty(ref _telemetryAcceptance, value);
					// Accepting telemetry maps to the settings flag `IsAnalyticsEnabled`.
					SettingsManager.Settings.IsAnalyticsEnabled = value;
					SettingsManager.Save(false);
				}
			}
		}

		public bool OnCrashTelemetryAcceptance
		{
			get => _onCrashTelemetryAcceptance;
			set
			{
				if (_onCrashTelemetryAcceptance != value)
				{
					SetProperty(ref _onCrashTelemetryAcceptance, value);
					// Crash-report acceptance is stored as `IsCrashReportEnabled`.
					SettingsManager.Settings.IsCrashReportEnabled = value;
					SettingsManager.Save(false);
				}
			}
		}

		public ISDKInternal SDK
		{
			get => _sdk;
			set => _sdk = value;
		}

		/// <summary>
		/// Defaults are English, the dark theme and the running executable's path. In design mode
		/// the constructor returns before the logger and settings manager are assigned, so both
		/// stay null.
		/// </summary>
		public ApplicationSettingsViewModel(ISDKInternal sdk, AppSettingsManager settingsManager, ILoggerProvider loggerProvider)
		{
			_selectedCulture = "en";
			_exePath         = Environment.ProcessPath;
			_selectedTheme   = ThemeColor.Dark;

			themeColors = new List<ThemeColor>
			{
				ThemeColor.Dark,
				ThemeColor.Light
			};

			if (UIHelper.IsInDesignMode(Application.Current.MainWindow))
			{
				return;
			}

			Requires.NotNull(settingsManager, nameof(settingsManager));
			Requires.NotNull(loggerProvider,  nameof(loggerProvider));

			_logger = loggerProvider.CreateLogger("ApplicationSettings");

			this.settingsManager = settingsManager;

			if (!string.IsNullOrEmpty(SettingsManager.Settings.Culture))
			{
				_selectedCulture = SettingsManager.Settings.Culture;
			}

			SDK = sdk;

			// Without elevation both startup flags stay false and the scheduled task is never
			// checked.
			if (sdk.IsElevated)
			{
				_startAppHiddenOnWindowsStartup = SettingsManager.Settings.StartAppHiddenOnWindowsStartup;
				_startAppOnWindowsStartup       = SettingsManager.Settings.StartAppOnWindowsStartup;
				VerifyIfStartupTaskIsSet();
			}

			_selectedTheme                         = SettingsManager.Settings.Theme;
			_onConnectedNotification               = SettingsManager.Settings.OnConnectedNotification;
			_onTerminatedNotification              = SettingsManager.Settings.OnTerminatedNotification;
			_onUnexpectedDisconnectionNotification = SettingsManager.Settings.OnUnexpectedDisconnectionNotification;
			_onCrashTelemetryAcceptance            = SettingsManager.Settings.IsCrashReportEnabled;
			_telemetryAcceptance                   = SettingsManager.Settings.IsAnalyticsEnabled;
			_closeStyle                            = SettingsManager.Settings.CloseStyle;
			// Edits made to the settings object elsewhere reach this view model through this
			// handler.
			SettingsManager.Settings.PropertyChanged += Settings_PropertyChanged;
			// The language list is built from the cultures already loaded and rebuilt, as a new list
			// the view sees as changed, whenever the localization engine's culture set changes.
			RepopulateLanguages();
			LocalizeDictionary.Instance.MergedAvailableCultures.CollectionChanged += (s, e) =>
			{
				// Nulling the list before the rebuild makes `RepopulateLanguages` create a new
				// instance, so bindings see a different object.
				_languages = null;
				RepopulateLanguages();
				RaisePropertyChanged(nameof(Languages));
			};
		}

		private void AddStartupTask(bool startOnStartup)
		{
			// The task is built and registered on a pool thread so the Task Scheduler COM calls
			// never block the UI, after the change asked for before it, so a quick off and on end
			// in that order; failures are only logged, so the checkbox can show true while no
			// task exists.
			_startupTaskChange = _startupTaskChange.ContinueWith(_ =>
			{
				try
				{
					using var ts = new TaskService();

					if (!startOnStartup)
					{
						// Passing `false` means a missing task does not throw, so turning startup
						// off twice is harmless.
						ts.RootFolder.DeleteTask("CyviNor.Startup", false);

						return;
					}

					var td = ts.NewTask();
					// The task fires 10 seconds after logon and runs with highest privileges, so
					// the app starts elevated.
					var lt = new LogonTrigger
					{
						Delay = TimeSpan.FromSeconds(10)
					};

					td.Triggers.Add(lt);
					td.Principal.RunLevel = TaskRunLevel.Highest;

					// Modifying the task settings
					td.Settings.DisallowStartIfOnBatteries = false;
					td.Settings.StopIfGoingOnBatteries     = false;
					td.Settings.RunOnlyIfNetworkAvailable  = false;
					td.Settings.RunOnlyIfIdle              = false;

					// Add Execution time limit.
					td.Settings.ExecutionTimeLimit = TimeSpan.Zero;

					// The current executable starts with the hidden-state argument, using its own
					// folder as the working directory.
					td.Actions.Add(new ExecAction(_exePath, AppConstants.AppStartupHiddenStateParam, Path.GetDirectoryName(_exePath)));
					td.RegistrationInfo.Description = Strings.AppStartupTask_Description;

					// The task is registered under the same fixed name that the delete and the
					// check look up.
					ts.RootFolder.RegisterTaskDefinition("CyviNor.Startup", td);
				}
				catch (Exception e)
				{
					_logger.LogError(e, "Failed to create autostart task.");
				}
			}, System.Threading.Tasks.TaskScheduler.Default);
		}

		/// <summary>
		/// Only `CloseStyle` is mirrored. The field is set directly rather than through the setter,
		/// which would write back and save again.
		/// </summary>
		private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(SettingsManager.Settings.CloseStyle):
					_closeStyle = SettingsManager.Settings.CloseStyle;
					RaisePropertyChanged(nameof(CloseStyle));

					break;
			}
		}

		/// <summary>
		/// Reconciles the scheduled task with the settings on a pool thread. If a task exists but
		/// the flag is off, the task wins: the flag and the settings become true, and the view is
		/// notified on the UI thread. If the flag is on but no task exists, a new task is queued.
		/// </summary>
		private void VerifyIfStartupTaskIsSet()
		{
			System.Threading.Tasks.Task.Run(() =>
			{
				using var ts = new TaskService();

				try
				{
					using var st = ts.RootFolder.Tasks.FirstOrDefault(x => x.Name == "CyviNor.Startup");

					// Worked case: the flag is false and a task is found, so the flag becomes
					// true. The third block below then also runs for the same task.
					if ((st != null) && !_startAppOnWindowsStartup)
					{
						_startAppOnWindowsStartup = true;
						UIHelper.RunOnDisplayThread(() => RaisePropertyChanged(nameof(StartAppOnWindowsStartup)));
						SettingsManager.Settings.StartAppOnWindowsStartup = true;
						SettingsManager.Save(false);
						_logger.LogWarning("Startup task has been modified by an external source. The app will attempt to update it to match app settings.");
					}

					if ((st == null) && _startAppOnWindowsStartup)
					{
						AddStartupTask(true);
						_logger.LogWarning("Startup task has been removed by an external source. The app will attempt to re-add it to match app settings.");
					}

					// With both the flag and the task present, the task is re-enabled if it was
					// disabled. Its action is then compared with the current install.
					if (_startAppOnWindowsStartup && (st != null))
					{
						if (!st.Enabled)
						{
							st.Enabled = true;
							_logger.LogWarning("Startup task has been disabled by an external source. The app will attempt to re-enabled it to match app settings.");
						}

						if (st.Definition.Actions.Count > 0)
						{
							// Only the first action is checked, and only if it is an `ExecAction`.
							// Any other action type is left as it is.
							var a = st.Definition.Actions[0] as ExecAction;

							// The path comparison ignores case. A task pointing at another
							// executable path is deleted and queued for re-creation with the
							// current path.
							if ((a != null) && !string.Equals(a.Path, _exePath, StringComparison.OrdinalIgnoreCase))
							{
								ts.RootFolder.DeleteTask("CyviNor.Startup", false);
								AddStartupTask(true);
								_logger.LogWarning(
									"Startup task has been changed by an external source. The app will attempt to repair it to match current app installation path.");
							}
						}
					}
				}
				catch (Exception e)
				{
					_logger.LogError(e, "Failed to validate startup task.");
				}
			});
		}


		/// <summary>
		/// Reuses the list when one exists, or creates it after `Languages` was nulled. Cultures
		/// sharing a two-letter code collapse to the first one in engine order; for example, if
		/// "en-US" comes before "en-GB", only the "en-US" native name is kept under "en".
		/// </summary>
		private void RepopulateLanguages()
		{
			if (_languages == null)
			{
				_languages = new SortedList<string, string?>();
			}
			else
			{
				_languages.Clear();
			}

			foreach (var ci in LocalizeDictionary.Instance.MergedAvailableCultures)
			{
				if (!_languages.ContainsKey(ci.TwoLetterISOLanguageName))
				{
					// The native name gets its first letter capitalized for display.
					_languages.Add(ci.TwoLetterISOLanguageName, ci.NativeName.CapitalizeFirstLetter());
				}
			}
		}
	}
}
