/*
 * Exports this class to MEF as a Prism module so it can be discovered and loaded; MEF injects a
 * region manager, and Initialize does no work.
 */
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace AlmeTro.Modules.Efdr0201a
{
    [ModuleExport(typeof(Efdr0201aModule))]
    public class Efdr0201aModule : IModule
    {
        #region Import

        [Import]
        IRegionManager RegionManager;

        #endregion

        #region IModule Members

        public void Initialize()
        {
        }

        #endregion
    }
}
