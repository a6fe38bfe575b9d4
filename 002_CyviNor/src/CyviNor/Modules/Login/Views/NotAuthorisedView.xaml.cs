/*
 * Moves keyboard focus to the username box when the control loads, and ShowPassword_GotFocus
 * passes focus on to the clear-text or masked password box, chosen by the LoginViewModel bound as
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyviNor.Modules.Login.ViewModels;

namespace CyviNor.Modules.Login.Views
{
    public partial class NotAuthorisedView : UserControl
    {
        public NotAuthorisedView()
        {
            Loaded += NotAuthorisedView_Loaded;

            InitializeComponent();
        }

        void NotAuthorisedView_Loaded(object sender, RoutedEventArgs e)
        {
            // First time through, focus to the username.
            SetFocusProperly();
        }

        private void SetFocusProperly()
        {
            // Focus() does nothing on a non-focusable element, so focusability is enabled first.
            UserName.Focusable = true;
            UserName.Focus();
            Keyboard.Focus(UserName);
        }

        private void ShowPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            // Any other or missing DataContext gives null, so focus stays where it is.
            LoginViewModel viewModel = this.DataContext as LoginViewModel;

            if (viewModel != null)
            {
                if (viewModel.IsShowPassword)
                {
                    PasswordClear.Focus();
                }
                else
                {
                    Password.Focus();
                }
            }
        }
    }
}
