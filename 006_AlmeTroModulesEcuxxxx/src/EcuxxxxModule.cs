/*
 * Exports the module class to Prism's MEF module catalog; its Initialize body is empty, so loading
 * the module registers no views or services.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.MefExtensions.Modularity;

using AlmeTro.Infrastructure;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Modules.Ecuxxxx
{
    [ModuleExport(typeof(EcuxxxxModule))]
    public class EcuxxxxModule : IModule
    {
        public void Initialize()
        {        
            
        }
    }
}
