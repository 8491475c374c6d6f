// Stand-in for Prism 4 MEF extensions' ModuleExportAttribute and IModuleExport, written for this project;
// members as the project calls them.
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    /// <summary>
    /// Metadata view of a module export. Its member is required, so MEF leaves out IModule exports
    /// that lack this metadata (e.g. parts exported as IModule with other metadata).
    /// </summary>
    public interface IModuleExport
    {
        Type ModuleType { get; }
    }

    /// <summary>Exports a class as a module (contract IModule) with the module's metadata.</summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute, IModuleExport
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
            ModuleType = moduleType;
        }

        public Type ModuleType { get; private set; }
    }
}
