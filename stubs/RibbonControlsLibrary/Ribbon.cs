// Stand-in for the old WPF Ribbon library (RibbonControlsLibrary, namespace Microsoft.Windows.Controls.Ribbon):
// the types the project uses, handing on to .NET 4.8's own System.Windows.Controls.Ribbon.
namespace Microsoft.Windows.Controls.Ribbon
{
    public class RibbonWindow : System.Windows.Controls.Ribbon.RibbonWindow
    {
    }

    public class Ribbon : System.Windows.Controls.Ribbon.Ribbon
    {
    }

    public class RibbonTab : System.Windows.Controls.Ribbon.RibbonTab
    {
    }

    public class RibbonGroup : System.Windows.Controls.Ribbon.RibbonGroup
    {
    }
}
