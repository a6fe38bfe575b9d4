using System;
using System.ComponentModel;
using System.Windows;

namespace UILib.Utils
{
    /// <summary>
    /// Designer and display-thread helpers shared by the views and view models.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// True only when the element is hosted by a designer; a null element (no main window yet)
        /// counts as run time.
        /// </summary>
        public static bool IsInDesignMode(DependencyObject element)
        {
            return element != null && DesignerProperties.GetIsInDesignMode(element);
        }

        /// <summary>
        /// Runs the action on the application's dispatcher and waits for it. On the display thread
        /// itself, or when there is no application, it runs at once on the calling thread.
        /// </summary>
        public static void RunOnDisplayThread(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
