/*
 * Holds the settings for one dialog button: its caption, the ButtonResult it stands for, and its
 * style, visibility, alignment, default and cancel flags. Each setter goes through SetProperty, so
 * a bound view updates when a value changes. ValueCommand gives the result's enum name, for
 * example "OK" for ButtonResult.OK, which DialogViewModel.CloseDialog can parse back with
 * Enum.Parse.
 */
using System.Windows;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace CyviNor.Services.Dialogs.Dtos
{
    public class DialogAction : BindableBase
    {
		private string _buttonText;
		private ButtonResult _value;
		private Style _style;

		private Visibility _visibility;
		private HorizontalAlignment _horizontalAlignment;
		private bool _isDefault;
		private bool _isCancel;

		public string ButtonText
		{
			get => _buttonText;
			set => SetProperty(ref _buttonText, value);
		}

		public ButtonResult Value
		{
			get => _value;
			set => SetProperty(ref _value, value);

		}

		public string ValueCommand => Value.ToString();

		public Style Style
		{
			get => _style;
			set => SetProperty(ref _style, value);
		}

		public Visibility Visibility
		{
			get => _visibility;
			set => SetProperty(ref _visibility, value);
		}

		public HorizontalAlignment HorizontalAlignment
		{
			get => _horizontalAlignment;
			set => SetProperty(ref _horizontalAlignment, value);
		}

		public bool IsDefault
		{
			get => _isDefault;
			set => SetProperty(ref _isDefault, value);
		}

		public bool IsCancel
		{
			get => _isCancel;
			set => SetProperty(ref _isCancel, value);
		}
    }
}
