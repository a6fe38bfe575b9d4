// Stand-in for Prism (Prism.Wpf): the dialog service's interfaces, parameters and results.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace Prism.Services.Dialogs
{
    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public interface IDialogParameters
    {
        void Add(string key, object value);

        T GetValue<T>(string key);
    }

    /// <summary>
    /// Keys and values in the order added. GetValue returns the first value under the key,
    /// converted to T (through IConvertible); a missing key or a null value gives default(T).
    /// </summary>
    public class DialogParameters : IDialogParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public T GetValue<T>(string key)
        {
            foreach (KeyValuePair<string, object> entry in _entries)
            {
                if (entry.Key == key)
                {
                    return ConvertValue<T>(entry.Value);
                }
            }
            return default;
        }

        private static T ConvertValue<T>(object value)
        {
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (value == null)
            {
                return default;
            }
            if (value is T typed)
            {
                return typed;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return (T)Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
            }
            return (T)value;
        }
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult() : this(ButtonResult.None)
        {
        }

        public DialogResult(ButtonResult result)
        {
            Result = result;
        }

        /// <summary>
        /// The parameters are not kept: nothing reads them back from a result.
        /// </summary>
        public DialogResult(ButtonResult result, IDialogParameters parameters) : this(result)
        {
        }

        public ButtonResult Result { get; }
    }

    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    /// <summary>
    /// The window a dialog's content is shown in; the members are those of a WPF Window.
    /// </summary>
    public interface IDialogWindow
    {
        object Content { get; set; }

        object DataContext { get; set; }

        Window Owner { get; set; }

        IDialogResult Result { get; set; }

        Style Style { get; set; }

        event RoutedEventHandler Loaded;

        event EventHandler Closed;

        event CancelEventHandler Closing;

        void Close();

        void Show();

        bool? ShowDialog();
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }
}
