/*
 * Extends a text box with dependency properties for an active look, placeholder text, a
 * clear-button toggle and a HasText flag, which a template can bind to. HasText is not bound to
 * Text. It is recomputed after each key release and reset when the clear command runs, so a change
 * to Text that comes without a key release, such as an assignment from code, leaves it stale until
 * the next key-up. Clearing goes through one static routed command that each instance binds in its
 * constructor, so a control inside the template can raise it and only the box it routes to is
 * cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CyviNor.Controls{
	public class ClearTextBox : TextBox{
		public static readonly DependencyProperty ActiveBackgroundProperty = DependencyProperty.Register("ActiveBackground", typeof (Brush), typeof (ClearTextBox));

		public static readonly DependencyProperty ActiveBorderBrushProperty = DependencyProperty.Register("ActiveBorderBrush", typeof (Brush), typeof (ClearTextBox));

		public static readonly DependencyProperty ActiveForegroundProperty = DependencyProperty.Register("ActiveForeground", typeof (Brush), typeof (ClearTextBox));

		public static readonly DependencyProperty ClearButtonForegroundProperty = DependencyProperty.Register("ClearButtonForeground", typeof (Brush), typeof (ClearTextBox));

		/// <summary>
		/// Defaults to true, so the clear button counts as visible unless it is turned off.
		/// </summary>
		public static readonly DependencyProperty IsVisibleClearButtonProperty = DependencyProperty.Register("IsVisibleClearButton", typeof (bool), typeof (ClearTextBox), new PropertyMetadata(true));

		/// <summary>
		/// Defaults to false, which matches the empty text of a newly created box.
		/// </summary>
		public static readonly DependencyProperty HasTextProperty = DependencyProperty.Register("HasText", typeof (bool), typeof (ClearTextBox), new PropertyMetadata(false));

		public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register("PlaceholderText", typeof (string), typeof (ClearTextBox));

		/// <summary>
		/// A single command shared by every instance; routing delivers it to the box whose command
		/// binding handles it.
		/// </summary>
		private static readonly RoutedCommand clearTextBoxCommand = new RoutedCommand("ClearTextBoxCommand", typeof (ClearTextBox));

		/// <summary>
		/// Registers the handler per instance, so the shared command clears this box when it is
		/// raised from within it or targeted at it.
		/// </summary>
		public ClearTextBox(){
			CommandBindings.Add(new CommandBinding(ClearTextBoxCommand, ClearTextBoxCommand_Executed));
		}

		public Brush ActiveBackground{
			get => (Brush) GetValue(ActiveBackgroundProperty);
			set => SetValue(ActiveBackgroundProperty, value);
		}

		public Brush ActiveBorderBrush{
			get => (Brush) GetValue(ActiveBorderBrushProperty);
			set => SetValue(ActiveBorderBrushProperty, value);
		}

		public Brush ActiveForeground{
			get => (Brush) GetValue(ActiveForegroundProperty);
			set => SetValue(ActiveForegroundProperty, value);
		}

		public Brush ClearButtonForeground{
			get => (Brush) GetValue(ClearButtonForegroundProperty);
			set => SetValue(ClearButtonForegroundProperty, value);
		}

		public bool IsVisibleClearButton{
			get => (bool) GetValue(IsVisibleClearButtonProperty);
			set => SetValue(IsVisibleClearButtonProperty, value);
		}

		public bool HasText{
			get => (bool) GetValue(HasTextProperty);
			set => SetValue(HasTextProperty, value);
		}

		public string PlaceholderText{
			get => (string) GetValue(PlaceholderTextProperty);
			set => SetValue(PlaceholderTextProperty, value);
		}

		public static RoutedCommand ClearTextBoxCommand => clearTextBoxCommand;

		/// <summary>
		/// The preview key-up tunnels before the bubbling KeyUp, so HasText is already current for
		/// later handlers; e.g. deleting the last character leaves Text.Length 0 and HasText false.
		/// </summary>
		protected override void OnPreviewKeyUp(KeyEventArgs e){
			if (e == null){
				throw new ArgumentNullException(nameof(e));
			}

			HasText = Text.Length > 0;
			base.OnPreviewKeyUp(e);
		}

		/// <summary>
		/// HasText is set directly because clearing raises no key event that would refresh it.
		/// </summary>
		private void ClearTextBoxCommand_Executed(object s, ExecutedRoutedEventArgs e){
			Clear();
			HasText = false;
		}
	}
}
