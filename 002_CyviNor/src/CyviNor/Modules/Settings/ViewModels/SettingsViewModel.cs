/*
 * View model for the settings area. It holds no state, and its constructor only returns early in
 * design mode and otherwise does nothing.
 */
using Prism.Mvvm;
using System.Windows;
using UILib.Utils;

namespace CyviNor.Modules.Settings.ViewModels
{
    public class SettingsViewModel : BindableBase
    {
        #region Constructor
        public SettingsViewModel()
        {
            if (UIHelper.IsInDesignMode(Application.Current.MainWindow))
            {
                return;
            }
        }
        #endregion
    }
}
