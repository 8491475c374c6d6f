// Stands in for Telerik UI for WPF's RoutingService: holds a diagram's routers.
namespace Telerik.Windows.Diagrams.Core
{
    public class RoutingService : IRoutingService
    {
        public IRouter Router { get; set; }

        public IRouter FreeRouter { get; set; }
    }
}
