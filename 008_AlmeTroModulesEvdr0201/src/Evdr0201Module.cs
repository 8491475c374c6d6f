/*
 * Makes the module known to Prism through a MEF module export and imports the region manager; the
 * body of Initialize is empty.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

namespace AlmeTro.Modules.Evdr0201
{
    [ModuleExport(typeof(Evdr0201Module))]
    public class Evdr0201Module : IModule
    {
        [Import]
        private IRegionManager RegionManager;

        public void Initialize()
        {
        }
    }
}
