// Stand-in for Telerik UI for WPF's IGroup (a control suite): a group of grid rows and its key.
namespace Telerik.Windows.Data
{
    public interface IGroup
    {
        object Key { get; }
    }
}
