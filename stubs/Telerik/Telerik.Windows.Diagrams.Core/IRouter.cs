// Stands in for Telerik UI for WPF's IRouter: a connection router (the stand-in draws straight links).
namespace Telerik.Windows.Diagrams.Core
{
    public interface IRouter
    {
    }
}
