// Stand-in for Telerik UI for WPF: lets the diagram control reach the XML behind SerializationInfo.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Telerik.Windows.Controls.Diagrams")]
