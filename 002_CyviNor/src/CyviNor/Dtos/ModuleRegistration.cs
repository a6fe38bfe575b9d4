/*
 * Bindable description of one navigable screen: its ScreenType id, display name, view, icon style,
 * tooltip and selection flag. Id and IsSelected raise change notification.
 */
using Prism.Mvvm;
using CyviNor.Enums;
using System.Windows;
using System.Windows.Controls;

namespace CyviNor.Dtos
{
    public class ModuleRegistration : BindableBase
    {
        private bool _isSelected;
        private ScreenType _id;

        public ScreenType Id
        {
            get => _id;
            set
            {
                this.SetProperty(ref _id, value);
                // Name is rewritten from the enum member's name on every Id assignment,
                // overwriting any earlier value, but raises no notification of its own.
                Name = value.ToString();
            }
        }
        public string Name { get; set; }
        public UserControl View { get; set; }
        public Style IconStyle { get; set; }
        public string ToolTip { get; set; }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                this.SetProperty(ref _isSelected, value);
            }
        }
    }
}
