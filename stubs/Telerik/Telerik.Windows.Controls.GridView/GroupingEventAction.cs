// Stand-in for Telerik UI for WPF's GroupingEventAction (a control suite).
namespace Telerik.Windows.Controls
{
    public enum GroupingEventAction
    {
        Place,
        Remove
    }
}
