/*
 * Wraps one WinForms NotifyIcon, kept in a static field and shared by all instances, as a WPF
 * element so its tooltip, icon and clicks can be used from XAML. The first constructor run outside
 * design mode creates the tray icon; each such constructor then shows it, subscribes to its
 * clicks, gives it the executing assembly's icon and arranges for it to be disposed on application
 * exit. Clicks become the direct routed events MouseLeftClick and MouseRightClick, and setting
 * IconSource converts the image and passes it to the Icon property. The static balloon methods,
 * SetIcon, Show and Hide act on the shared icon and need an instance to have been constructed and
 * not disposed.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Forms = System.Windows.Forms;

#endregion

namespace CyviNor.Controls
{
    /// <summary>
    /// Disposing any one instance releases the shared tray icon for all of them.
    /// </summary>
    public class NotificationIcon : FrameworkElement, IDisposable
    {
        /// <summary>
        /// Identifies the ToolTipText property.
        /// </summary>
        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(
            nameof(ToolTipText),
            typeof(string),
            typeof(NotificationIcon),
            new PropertyMetadata(string.Empty, (obj, args) => ((NotificationIcon)obj).ToolTipText = (string)args.NewValue));

        /// <summary>
        /// Identifies the IconSource property.
        /// </summary>
        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register(
            nameof(IconSource),
            typeof(ImageSource),
            typeof(NotificationIcon),
            new FrameworkPropertyMetadata(
                null,
                new PropertyChangedCallback(IconSourcePropertyChanged)));

        /// <summary>
        /// Identifies the MouseRightClick event.
        /// </summary>
        private static readonly RoutedEvent MouseRightClickEvent = EventManager.RegisterRoutedEvent(
            "MouseRightClick",
            RoutingStrategy.Direct,
            typeof(RoutedEventHandler),
            typeof(NotificationIcon));

        /// <summary>
        /// Identifies the MouseLeftClick event.
        /// </summary>
        private static readonly RoutedEvent MouseLeftClickEvent = EventManager.RegisterRoutedEvent(
            "MouseLeftClick",
            RoutingStrategy.Direct,
            typeof(RoutedEventHandler),
            typeof(NotificationIcon));

        /// <summary>
        /// Shared by every instance; created by the first constructor outside design mode and set
        /// back to null by Dispose.
        /// </summary>
        private static Forms.NotifyIcon _winFormsNotifyIcon;

        /// <summary>
        /// Per-instance guard, so a second Dispose on the same instance does nothing.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Backing field for ToolTipText, set by the CLR setter and, through the dependency
        /// property's change callback, by bindings and XAML.
        /// </summary>
        private string _tooltipText;

        /// <summary>
        /// Last value assigned through Icon; SetIcon or another instance can change the shared icon
        /// without updating it.
        /// </summary>
        private Icon _icon;

        /// <summary>
        /// Creates a NotificationIcon instance.
        /// </summary>
        public NotificationIcon()
        {
            // In design mode no tray icon is created and the static field is left as it was.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
               return;
            }

            // Only the first constructor creates the tray icon; later instances reuse it.
            if (_winFormsNotifyIcon == null)
            {
                _winFormsNotifyIcon = new Forms.NotifyIcon();
            }
            _winFormsNotifyIcon.Visible = true;
            // Each instance adds its own handler, so with several instances one click raises the
            // routed events on each of them.
            _winFormsNotifyIcon.MouseClick += OnMouseClick;

            // Starts with the icon associated with the executing assembly's file until Icon or
            // IconSource replaces it. The icon shown before, made for the tray alone, is released.
            _winFormsNotifyIcon.Icon?.Dispose();
            _winFormsNotifyIcon.Icon =
                Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);
            Application.Current.Exit += (obj, args) =>
            {
                // Dispose may already have released and cleared the shared icon.
                _winFormsNotifyIcon?.Dispose();
            };
        }
        /// <summary>
        /// Occurs when the user right-clicks the notification icon.
        /// </summary>
        public event RoutedEventHandler MouseRightClick
        {
            // Handlers are stored on this element, and only OnMouseClick raises the direct event.
            add => AddHandler(MouseRightClickEvent, value);
            remove => RemoveHandler(MouseRightClickEvent, value);
        }

        /// <summary>
        /// Occurs when the user left-clicks the notification icon.
        /// </summary>
        public event RoutedEventHandler MouseLeftClick
        {
            add => AddHandler(MouseLeftClickEvent, value);
            remove => RemoveHandler(MouseLeftClickEvent, value);
        }

        /// <summary>
        /// Tooltip Text.
        /// </summary>
        public string ToolTipText
        {
            get => _tooltipText;
            set
            {
                // The ToolTipText dependency property is not updated here; only the backing field
                // and the tray text change.
                _tooltipText = value;
                SetNotifyIconText(value);
            }
        }

        /// <summary>
        /// Icon Source.
        /// </summary>
        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        public Icon Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                // Assigning before any constructor has run throws, because the static icon is
                // still null. The icon it replaces, made for the tray alone, is released.
                var previous = _winFormsNotifyIcon.Icon;
                _winFormsNotifyIcon.Icon = value;
                // Skips disposal when the same icon is assigned again, which would otherwise
                // release the icon now shown.
                if (previous != value)
                {
                    previous?.Dispose();
                }
            }
        }

        public static void ShowWarning(
            string title,
            string message)
        {
            // Every balloon helper passes a 1000 ms timeout and differs only in the icon kind;
            // each throws if the shared icon is null.
            _winFormsNotifyIcon.ShowBalloonTip(
                1000,
                title,
                message,
                Forms.ToolTipIcon.Warning);
        }

        public static void ShowInfo(
            string title,
            string message)
        {
            _winFormsNotifyIcon.ShowBalloonTip(
                1000,
                title,
                message,
                Forms.ToolTipIcon.Info);
        }

        public static void ShowError(
            string title,
            string message)
        {
            _winFormsNotifyIcon.ShowBalloonTip(
                1000,
                title,
                message,
                Forms.ToolTipIcon.Error);
        }

        public static void ShowMessageNoIcon(
            string title,
            string message)
        {
            _winFormsNotifyIcon.ShowBalloonTip(
                1000,
                title,
                message,
                Forms.ToolTipIcon.None);
        }

        public static void SetIcon(Icon icon)
        {
            // Replaces the shared icon without releasing the old one and without changing any
            // instance's Icon value.
            _winFormsNotifyIcon.Icon = icon;
        }

        public static void Show()
        {
            // Show and Hide only toggle visibility; the constructor already makes the icon
            // visible.
            _winFormsNotifyIcon.Visible = true;
        }

        public static void Hide()
        {
            _winFormsNotifyIcon.Visible = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(
            bool disposing)
        {
            if (_isDisposed)
            {
               return;
            }

            // Only the managed path releases anything; with disposing false, only the flag is set.
            if (disposing)
            {
                try
                {
                    _winFormsNotifyIcon.Visible = false;
                    // Releases the shared icon and tray icon, then clears the field. Any
                    // exception, such as one from a second instance finding the field already
                    // null, is swallowed.
                    _winFormsNotifyIcon.Icon.Dispose();
                    _winFormsNotifyIcon.Dispose();
                    _winFormsNotifyIcon = null;
                }
                catch
                {
                }
            }
            // Set even when cleanup threw, so disposal is not retried for this instance.
            _isDisposed = true;
        }

        private static void IconSourcePropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Static callback required by the property metadata; it forwards to the instance whose
            // value changed.
            var notificationIcon = (NotificationIcon)d;
            notificationIcon.OnIconSourcePropertyChanged(e);
        }

        private void OnMouseClick(object sender, Forms.MouseEventArgs e)
        {
            // Middle and extra buttons raise nothing.
            if (e.Button == Forms.MouseButtons.Right)
            {
                RaiseEvent(new RoutedEventArgs(MouseRightClickEvent));
            }
            else if (e.Button == Forms.MouseButtons.Left)
            {
                RaiseEvent(new RoutedEventArgs(MouseLeftClickEvent));
            }
        }

        /// <summary>
        /// Called when IconSource changed.
        /// </summary>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnIconSourcePropertyChanged(
            DependencyPropertyChangedEventArgs e)
        {
            var newSource = (ImageSource)e.NewValue;

            if (UILib.Utils.UIHelper.IsInDesignMode(this))
            {
                return;
            }

            // Goes through the Icon setter, which stores the converted icon and releases the
            // previously shown one if it differs.
            Icon = Extensions.IconExtension.ToIcon(newSource);
        }

        private void SetNotifyIconText(
            string text)
        {
            // Keeps the tray text within 63 characters: a 70-character text becomes its first 62
            // characters plus an ellipsis, 63 in total. The text must not be null.
            _winFormsNotifyIcon.Text = text.Length > 63
                ? text.Substring(0, 62) + "…"
                : text;
        }
    }
}
