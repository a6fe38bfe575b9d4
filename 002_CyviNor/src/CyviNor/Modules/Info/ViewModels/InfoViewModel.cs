/*
 * Empty view model with no state, properties or commands.
 */
using Prism.Mvvm;

namespace CyviNor.Modules.Info.ViewModels
{
    public class InfoViewModel : BindableBase
    {
        public InfoViewModel()
        {
        }
    }
}
