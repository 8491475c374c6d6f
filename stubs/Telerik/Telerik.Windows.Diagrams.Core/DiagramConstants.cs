// Stands in for Telerik UI for WPF's DiagramConstants: settings shared by every diagram.
namespace Telerik.Windows.Diagrams.Core
{
    public static class DiagramConstants
    {
        public static double RoutingGridSize { get; set; } = 40;

        public static double ContainerMargin { get; set; }
    }
}
