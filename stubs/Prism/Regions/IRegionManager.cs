// Stand-in for Prism (Prism.Wpf): the Prism.Regions namespace, imported by ShellViewModel; no regions are used.
namespace Prism.Regions
{
    /// <summary>
    /// Placeholder so the namespace exists.
    /// </summary>
    public interface IRegionManager
    {
    }
}
