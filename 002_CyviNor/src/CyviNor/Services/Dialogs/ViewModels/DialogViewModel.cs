/*
 * Drives a Prism dialog that is filled from IDialogParameters when it opens and reports a
 * ButtonResult when it closes. OnDialogOpened sets the title, message, type and buttons, and marks
 * the shell busy. For self-closing dialogs it also starts a one-second countdown in the message
 * and registers a cancellation token that closes the dialog. Buttons call CloseDialogCommand with
 * a string. CloseDialog turns that string into a result according to the dialog type, clears the
 * busy state and raises RequestClose. OnDialogClosed stops the timer and drops the token
 * registration.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using CyviNor.Enums;
using CyviNor.Properties;
using CyviNor.Services.Dialogs.Dtos;
using CyviNor.Utils;
using CyviNor.ViewModels;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using UILib.Utils;

namespace CyviNor.Services.Dialogs.ViewModels
{
    public class DialogViewModel : BindableBase, IDialogAware
    {
		private DialogType? _dialogType;
		private string _title;
		private string _message;
		private string _messageTemplate;
		private bool _canBeIgnored;
		private bool _isIgnored;
		private TimeSpan _closeAfterPeriod;
		private System.Windows.Threading.DispatcherTimer _backDispatcherTimer;
		private ObservableCollection<DialogAction> _actionList;
		/// <summary>
		/// Set only for self-closing dialogs in OnDialogOpened and disposed in OnDialogClosed.
		/// </summary>
		private CancellationTokenRegistration _cancellationRegistration;

		public event Action<IDialogResult> RequestClose;
		public DelegateCommand<string> CloseDialogCommand { get; private set; }

		public DialogType? DialogType
		{
			get => _dialogType;
			set => SetProperty(ref _dialogType, value);
		}

		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}

		public string Message
		{
			get => _message;
			set => SetProperty(ref _message, value);
		}

		public string MessageTemplateWithSeconds
		{
			get => _messageTemplate;
			set => SetProperty(ref _messageTemplate, value);
		}

		public bool CanBeIgnored
		{
			get => _canBeIgnored;
			set => SetProperty(ref _canBeIgnored, value);
		}

		public bool IsIgnored
		{
			get => _isIgnored;
			set => SetProperty(ref _isIgnored, value);
		}

		public TimeSpan CloseAfterPeriod
		{
			get => _closeAfterPeriod;
			set => SetProperty(ref _closeAfterPeriod, value);
		}

		public CancellationToken CancellationToken { get; set; }
		
		public ObservableCollection<DialogAction> ActionList => _actionList;
		
		public DialogViewModel() 
		{
			_actionList = new ObservableCollection<DialogAction>();
			CloseDialogCommand = new DelegateCommand<string>(CloseDialog);

			if (UIHelper.IsInDesignMode(System.Windows.Application.Current.MainWindow))
			{
				return;
			}
		}

		public virtual bool CanCloseDialog()
		{
			return true;
		}

		public virtual void OnDialogClosed()
		{
			_backDispatcherTimer?.Stop();
			// A token cancelled after the dialog has closed no longer closes it again.
			_cancellationRegistration.Dispose();
		}

		public virtual void OnDialogOpened(IDialogParameters parameters)
		{
			// Marks the shell busy for as long as the dialog is open; CloseDialog clears this
			// again.
			ShellViewModel.SetShellBusyState(true);

			Title = parameters?.GetValue<string>(nameof(Title));
			Message = parameters?.GetValue<string>(nameof(Message));
			// The type must arrive as a string naming a DialogType member; Enum.Parse throws if it
			// is null or unknown.
			DialogType = (DialogType) Enum.Parse(typeof(DialogType), parameters?.GetValue<string>(nameof(DialogType)));
			CanBeIgnored = parameters.GetValue<bool>(nameof(CanBeIgnored));

			var dialogActionList = parameters?.GetValue<System.Collections.Generic.List<DialogAction>>(nameof(ActionList));

			// Clearing first stops buttons from an earlier opening of this instance from staying
			// in the list.
			ActionList.Clear();
			if (dialogActionList != null && dialogActionList.Any())
			{
				dialogActionList.ForEach(action => ActionList.Add(action));
			}
			else
			{
				// When no actions are supplied, a single OK button is shown.
				ActionList.Add(DialogActionHelper.CreateButton(Strings.OK, ButtonResult.OK));
			}

			if (DialogType == CyviNor.Enums.DialogType.SelfClosableOrCloseOnly)
			{
				MessageTemplateWithSeconds = parameters?.GetValue<string>(nameof(MessageTemplateWithSeconds));
				CloseAfterPeriod = parameters?.GetValue<TimeSpan>(nameof(CloseAfterPeriod)) ?? default;
				CancellationToken = parameters?.GetValue<CancellationToken>(nameof(CancellationToken)) ?? default;
				// Cancelling the token closes the dialog with an empty parameter, which for this
				// type gives ButtonResult.None.
				_cancellationRegistration = CancellationToken.Register(() => CloseDialog(string.Empty));

				var backTimerSecs = CloseAfterPeriod.TotalSeconds;
				// Example: a period of 10 seconds and the template "Closing in {0} s" first show
				// "Closing in 10 s". The timer only rewrites the text; the dialog closes through
				// the token or a button.
				Message = string.Format(MessageTemplateWithSeconds, backTimerSecs);

				_backDispatcherTimer = new System.Windows.Threading.DispatcherTimer();
				_backDispatcherTimer.Interval = TimeSpan.FromSeconds(1);
				_backDispatcherTimer.Tick += (o, e) =>
				{
					// The captured seconds count is decremented before formatting, so the ticks
					// show 9, 8, and so on.
					Message = string.Format(MessageTemplateWithSeconds, --backTimerSecs);
				};
				_backDispatcherTimer.Start();
			}
		}

		protected virtual void CloseDialog(string parameter)
		{
			var result = ButtonResult.None;
			
			// For a close-only dialog the result is always OK, whatever the parameter is.
			if (DialogType == CyviNor.Enums.DialogType.CloseOnly)
			{
				result = ButtonResult.OK;
			}
			else if (DialogType == CyviNor.Enums.DialogType.SelfClosableOrCloseOnly)
			{
				// Matching ignores case. Any other value, including the empty string sent on
				// cancellation, leaves the result as None.
				switch (parameter?.ToLower(System.Globalization.CultureInfo.InvariantCulture))
				{
					case "ok":
						result = ButtonResult.OK;
						break;
					case "cancel":
						result = ButtonResult.Cancel;
						break;
				}
			}
			else if (!string.IsNullOrEmpty(parameter))
			{
				// Other dialog types expect an exact ButtonResult name, such as a DialogAction's
				// ValueCommand. An unknown name throws.
				result = (ButtonResult) Enum.Parse(typeof(ButtonResult), parameter);
			}

			var parameters = new DialogParameters();
			// The IsIgnored choice is returned only when the dialog offered it.
			if (CanBeIgnored)
			{
				parameters.Add(nameof(IsIgnored), IsIgnored);
			}

			ShellViewModel.SetShellBusyState(false);
			RaiseRequestClose(new DialogResult(result, parameters));
		}

		protected virtual void RaiseRequestClose(IDialogResult dialogResult)
		{
			RequestClose?.Invoke(dialogResult);
		}
    }
}
