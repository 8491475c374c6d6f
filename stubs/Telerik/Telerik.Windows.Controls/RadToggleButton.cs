// Stands in for Telerik UI for WPF's RadToggleButton: WPF's own ToggleButton.
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadToggleButton : ToggleButton
    {
    }
}
