/*
 * Prism module for the main area. Its constructor, its type registration hook and its
 * initialization hook are all empty, so loading it registers nothing and runs no startup work.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace CyviNor.Modules.Main
{
    public class MainModule : IModule
    {
        #region Constructor
        public MainModule()
        {

        }
        #endregion

        #region IModule methods
        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {

        }
        #endregion
    }
}
