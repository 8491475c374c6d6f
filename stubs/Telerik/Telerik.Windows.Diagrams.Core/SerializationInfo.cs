// Stands in for Telerik UI for WPF's SerializationInfo: the saved form of one diagram item, its values by key.
using System.Xml.Linq;

namespace Telerik.Windows.Diagrams.Core
{
    public class SerializationInfo
    {
        public SerializationInfo(string name)
            : this(new XElement(name))
        {
        }

        internal SerializationInfo(XElement element)
        {
            this.Element = element;
        }

        internal XElement Element { get; }

        public object this[string key]
        {
            get { return (string)this.Element.Attribute(key); }
            set { this.Element.SetAttributeValue(key, value == null ? null : value.ToString()); }
        }

        public override string ToString()
        {
            return this.Element.ToString();
        }
    }
}
