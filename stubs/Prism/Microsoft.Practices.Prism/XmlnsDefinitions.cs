// Stand-in for Prism 4's XAML namespace mapping, written for this project: lets XAML write
// xmlns:prism="http://www.codeplex.com/prism" and then prism:RegionManager.RegionName="...".
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Regions")]
