// Stands in for Telerik UI for WPF's RadDiagramShape: a diagram shape showing its Content.
namespace Telerik.Windows.Controls
{
    public class RadDiagramShape : RadDiagramShapeBase
    {
    }
}
