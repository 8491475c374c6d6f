// Stand-in for Prism 4's IModule, written for this project; members as the project calls them.
namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>A module: Initialize is called once, when the module manager loads it.</summary>
    public interface IModule
    {
        void Initialize();
    }
}
