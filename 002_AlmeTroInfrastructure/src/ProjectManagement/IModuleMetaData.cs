namespace AlmeTro.Infrastructure.ProjectManagement
{
    // Interface for the metadata for getting imports in AlmeTroShell
    // These properties are just a bridge between the ViewModel and the Laucher
    // They should only be added here on demand!
    public interface IModuleMetaData
    {
        string HfModuleName { get; }
        string HfHardwareType { get; }
    }
}
