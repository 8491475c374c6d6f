/*
 * Declares a Prism module, exported through MEF, whose initialization is empty, so loading it adds
 * nothing to the application.
 */
using System.ComponentModel.Composition;
using System.Resources;
using System.Windows;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using AlmeTro.Infrastructure;

namespace AlmeTro.Modules.Ecdr0506a
{
    /// <summary>
    /// This export lets Prism's MEF-based module catalog find and load the module.
    /// </summary>
    [ModuleExport(typeof(Ecdr0506aModule))]
    public class Ecdr0506aModule : IModule
    {
        /// <summary>
        /// Prism's module manager calls this after loading the module; nothing happens here.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
