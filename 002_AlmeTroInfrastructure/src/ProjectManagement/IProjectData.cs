/*
 * Exposes a project's module type to any MEF importer.
 */
using System.ComponentModel.Composition;

namespace AlmeTro.Infrastructure.ProjectManagement
{
    [InheritedExport]
    public interface IProjectData
    {
        string ModuleType { get; }
    }
}
