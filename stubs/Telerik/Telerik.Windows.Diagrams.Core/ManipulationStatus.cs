// Stands in for Telerik UI for WPF's ManipulationStatus: the stage of a connection or shape manipulation.
namespace Telerik.Windows.Diagrams.Core
{
    public enum ManipulationStatus
    {
        Attaching,
        Detaching,
        Moving,
        Moved,
    }
}
