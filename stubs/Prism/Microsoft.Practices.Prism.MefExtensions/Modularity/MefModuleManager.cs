// Stand-in for Prism 4 MEF extensions' module manager, written for this project; members as the project calls them.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    /// <summary>Initialises each [ModuleExport] module found in the container once.</summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefModuleManager
    {
        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<Lazy<IModule, IModuleExport>> ImportedModules { get; set; }

        public void Run()
        {
            foreach (var module in ImportedModules)
                module.Value.Initialize();
        }
    }
}
