// Stands in for Telerik UI for WPF's DiagramDropInfo: the saved items dragged from a toolbox onto a diagram.
namespace Telerik.Windows.Controls.Diagrams
{
    public class DiagramDropInfo
    {
        public DiagramDropInfo(string info)
        {
            this.Info = info;
        }

        public string Info { get; }
    }
}
