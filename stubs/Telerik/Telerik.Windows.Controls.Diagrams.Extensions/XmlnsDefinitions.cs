// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.Diagrams.Extensions), a control suite: the types the project uses, drawn by plain WPF.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Diagrams.Extensions")]
