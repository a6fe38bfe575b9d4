/*
 * Lets a PasswordBox's text be data-bound through an attached Password property, because
 * PasswordBox.Password itself cannot be bound. Setting Attach to true subscribes the box's
 * PasswordChanged event, so typing copies the text into Password and on to any binding. A value
 * that arrives from a binding goes through OnPasswordPropertyChanged and back into the box. A
 * private per-box IsUpdating flag is raised only while PasswordChanged writes Password, which
 * stops the two directions from echoing into each other.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace UILib.Utils
{
    internal static class PasswordBoxBound
    {
        /// <summary>
        /// No BindsTwoWayByDefault flag is given, so a binding must ask for TwoWay mode for typed
        /// text to reach its source. The default value is an empty string.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached(
                "Password"
                , typeof(string)
                , typeof(PasswordBoxBound)
                , new FrameworkPropertyMetadata(
                    string.Empty
                    , OnPasswordPropertyChanged));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached(
                "Attach"
                , typeof(bool)
                , typeof(PasswordBoxBound)
                , new PropertyMetadata(false, Attach));

        /// <summary>
        /// Registered without metadata, so it is false on every box until PasswordChanged raises
        /// it.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
    DependencyProperty.RegisterAttached(
        "IsUpdating"
        , typeof(bool)
        , typeof(PasswordBoxBound)
        );

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAttach(
            DependencyObject dp
            , bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetAttach(
            DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string? GetPassword(
            DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetPassword(
            DependencyObject dp
            , string? value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool GetIsUpdating(
            DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetIsUpdating(
            DependencyObject dp
            , bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnPasswordPropertyChanged(
            DependencyObject sender
            , DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // The handler is removed before the box is written, so the assignment below raises
            // PasswordChanged with no listener instead of re-entering SetPassword. Removing it and
            // then adding it back leaves at most one subscription from this callback.
            passwordBox.PasswordChanged -= PasswordChanged;

            // When the change came from the box's own PasswordChanged, the box already holds the
            // new text, so it is not written back.
            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = e.NewValue as string;
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Attach(
            DependencyObject sender
            , DependencyPropertyChangedEventArgs e)
        {
            PasswordBox? passwordBox = sender as PasswordBox;

            if (passwordBox == null)
            {
                return;
            }

            // Detaching on the old value and attaching on the new one means that switching Attach
            // off removes the subscription added when it was switched on.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PasswordChanged(
            object sender
            , RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // The flag brackets the write because OnPasswordPropertyChanged runs synchronously
            // inside SetPassword. It sees the flag raised and skips reassigning the box.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
