// Stand-in for the Blend interactivity library (System.Windows.Interactivity): its XML namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
