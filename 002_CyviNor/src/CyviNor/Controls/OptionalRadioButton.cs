#region

using System.Windows;
using System.Windows.Controls;

#endregion


    namespace CyviNor.Controls;

    /// <summary>
    /// A radio button that can be reset to optional
    /// </summary>
    public class OptionalRadioButton : RadioButton
    {
        /// <summary>
        /// primary dependency property
        /// </summary>
        public static readonly DependencyProperty IsOptionalProperty =
            DependencyProperty.Register(
            nameof(IsOptional),
            typeof(bool),
            typeof(OptionalRadioButton),
            new PropertyMetadata(true, (obj, args) => ((OptionalRadioButton)obj).OnIsOptionalChanged(args)));

        /// <summary>
        /// Indicates the current state of the button.. when true, clicking a checked button unchecks it.
        /// </summary>
        public bool IsOptional
        {
            get => (bool)GetValue(IsOptionalProperty);
            set => SetValue(IsOptionalProperty, value);
        }

        /// <summary>
        /// Force unselect on click
        /// </summary>
        protected override void OnClick()
        {
            // The state is read before base.OnClick, because the base class always checks the
            // button. Reading it afterwards could not tell a second click apart.
            var wasChecked = IsChecked;
            base.OnClick();
            if (IsOptional && wasChecked == true)
            {
                // Clicking a button that was already checked clears it, so no option in the group
                // is selected.
                IsChecked = false;
            }
        }

        private void OnIsOptionalChanged(DependencyPropertyChangedEventArgs args)
        {
        }
    }
