/*
 * Exports this class to Prism as a module through MEF, which fills the RegionManager field by
 * import; Prism calls Initialize when it loads the module.
 */
using System.ComponentModel.Composition;

using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using MefExtensions = Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace AlmeTro.Modules.MITEZA
{
    [MefExtensions.ModuleExport(typeof(MITEZAModule))]
    public class MITEZAModule :IModule
    {
        #region Fields

        [Import]
        private IRegionManager RegionManager;
        #endregion

        #region Methoden

        public void Initialize()
        {

        }

        #endregion
    }
}
