/*
 * Contract for an installer mode, started by one Run call that returns an integer result.
 */
namespace Bootstrapper.Installer
{
    public interface IInstaller
    {
        int Run();
    }
}
