// Stand-in for Prism 4 MEF extensions' module manager, written for this project; members as the project calls them.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    /// <summary>
    /// Initialises the [ModuleExport] modules found in the container: each WhenAvailable module once,
    /// after the modules it depends on (DependsOnModuleNames).
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefModuleManager
    {
        private readonly HashSet<string> initialized = new HashSet<string>();

        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<Lazy<IModule, IModuleExport>> ImportedModules { get; set; }

        public void Run()
        {
            List<Lazy<IModule, IModuleExport>> modules = ImportedModules.ToList();
            foreach (var module in modules.Where(m => m.Metadata.InitializationMode == InitializationMode.WhenAvailable))
                Initialize(module, modules, new HashSet<string>());
        }

        private void Initialize(Lazy<IModule, IModuleExport> module, List<Lazy<IModule, IModuleExport>> modules, HashSet<string> path)
        {
            string name = module.Metadata.ModuleName;
            if (initialized.Contains(name))
                return;
            if (!path.Add(name))
                throw new InvalidOperationException($"Module '{name}' depends on itself through DependsOnModuleNames.");

            foreach (string dependency in module.Metadata.DependsOnModuleNames ?? new string[0])
            {
                var required = modules.FirstOrDefault(m => m.Metadata.ModuleName == dependency)
                    ?? throw new InvalidOperationException($"Module '{name}' depends on module '{dependency}', which was not found.");
                Initialize(required, modules, path);
            }

            module.Value.Initialize();
            initialized.Add(name);
        }
    }
}
