// Stands in for Telerik UI for WPF's IRoutingService: the routers a diagram uses.
namespace Telerik.Windows.Diagrams.Core
{
    public interface IRoutingService
    {
        IRouter Router { get; set; }

        IRouter FreeRouter { get; set; }
    }
}
