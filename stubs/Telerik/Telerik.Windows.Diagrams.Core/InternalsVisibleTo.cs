// Stand-in for Telerik UI for WPF: lets the diagram control and its toolbox reach the XML behind SerializationInfo.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Telerik.Windows.Controls.Diagrams")]
[assembly: InternalsVisibleTo("Telerik.Windows.Controls.Diagrams.Extensions")]
