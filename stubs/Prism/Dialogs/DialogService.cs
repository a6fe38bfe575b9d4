// Stand-in for Prism (Prism.Wpf): the dialog service, its default window and the dialog registrations.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// Shows a registered dialog view in the registered IDialogWindow. The view model's
    /// RequestClose closes the window (once loaded), CanCloseDialog can veto closing, and the
    /// callback gets the result after OnDialogClosed.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IContainerProvider _containerProvider;

        public DialogService(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            ShowInternal(name, parameters, callback);
        }

        private void ShowInternal(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            IDialogWindow window = _containerProvider.Resolve<IDialogWindow>();
            // A view that is not a FrameworkElement, or a view model that is not IDialogAware,
            // throws InvalidOperationException here; Prism throws NullReferenceException in both
            // cases.
            if (_containerProvider.Resolve(typeof(object), name) is not FrameworkElement view)
            {
                throw new InvalidOperationException($"The dialog '{name}' is not a FrameworkElement.");
            }
            ViewModelLocator.AutoWireIfUnset(view);
            if (view.DataContext is not IDialogAware dialogAware)
            {
                throw new InvalidOperationException($"The view model of dialog '{name}' does not implement IDialogAware.");
            }

            // Prism also sets the window's Style from the view's Dialog.WindowStyle; this stub
            // leaves Style untouched.
            window.Content = view;
            window.DataContext = dialogAware;
            window.Owner ??= Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

            Action<IDialogResult> requestClose = result =>
            {
                window.Result = result;
                window.Close();
            };
            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                window.Loaded -= loaded;
                dialogAware.RequestClose += requestClose;
            };
            CancelEventHandler closing = (s, e) => e.Cancel = !dialogAware.CanCloseDialog();
            EventHandler closed = null;
            closed = (s, e) =>
            {
                window.Closing -= closing;
                window.Closed -= closed;
                dialogAware.RequestClose -= requestClose;
                dialogAware.OnDialogClosed();
                window.Result ??= new DialogResult();
                callback?.Invoke(window.Result);
                window.DataContext = null;
                window.Content = null;
            };
            window.Loaded += loaded;
            window.Closing += closing;
            window.Closed += closed;

            dialogAware.OnDialogOpened(parameters ?? new DialogParameters());
            window.ShowDialog();
        }
    }

    /// <summary>
    /// The dialog window used until the application registers its own.
    /// </summary>
    internal class DefaultDialogWindow : Window, IDialogWindow
    {
        /// <summary>
        /// Prism's default DialogWindow binds its Title to the view model's Title; this one sets no
        /// title.
        /// </summary>
        public DefaultDialogWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public IDialogResult Result { get; set; }
    }
}

namespace Prism.Ioc
{
    public static class DialogRegistrationExtensions
    {
        /// <summary>
        /// Registers the view under the dialog name and ties it to its view model.
        /// </summary>
        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null) where TViewModel : IDialogAware
        {
            containerRegistry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
            ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
        }

        public static void RegisterDialogWindow<TWindow>(this IContainerRegistry containerRegistry) where TWindow : IDialogWindow
        {
            containerRegistry.Register(typeof(IDialogWindow), typeof(TWindow));
        }
    }
}
