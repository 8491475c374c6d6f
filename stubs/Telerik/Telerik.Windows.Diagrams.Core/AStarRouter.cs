// Stands in for Telerik UI for WPF's AStarRouter: routes links around shapes (the stand-in draws straight links).
namespace Telerik.Windows.Diagrams.Core
{
    public class AStarRouter : IRouter
    {
        public AStarRouter(IGraph graph)
        {
        }

        public bool WallOptimization { get; set; }

        public bool AvoidShapes { get; set; }
    }
}
