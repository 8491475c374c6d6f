// Stands in for Telerik UI for WPF's SerializationService: writes diagram items to XML
// (<RadDiagram><Shapes/><Connections/></RadDiagram>, one element per item named after its type) and
// rebuilds them from it, the links joined to the rebuilt shapes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Telerik.Windows.Diagrams.Core
{
    public class SerializationService
    {
        public static SerializationService Default { get; } = new SerializationService();

        public event EventHandler<SerializationEventArgs<IDiagramItem>> ItemSerializing;

        internal SerializationInfo SerializeItems(IEnumerable<IDiagramItem> items, Action<IDiagramItem, SerializationInfo> serialized = null)
        {
            var shapes = new XElement("Shapes");
            var connections = new XElement("Connections");
            foreach (var item in items)
            {
                var info = item.Serialize();
                info["Type"] = item.GetType().FullName;
                this.ItemSerializing?.Invoke(this, new SerializationEventArgs<IDiagramItem>(item, info));
                serialized?.Invoke(item, info);
                (item is IConnection ? connections : shapes).Add(info.Element);
            }

            return new SerializationInfo(new XElement("RadDiagram", shapes, connections));
        }

        /// <summary>
        /// shouldUpdateIds is not read by this stub, whereas Telerik's service gives the
        /// deserialized items new ids when it is true.
        /// </summary>
        public IEnumerable<IDiagramItem> DeserializeItems(string serializationInfo, bool shouldUpdateIds)
        {
            return this.DeserializeItems(XElement.Parse(serializationInfo), shouldUpdateIds).Select(p => p.Key).ToList();
        }

        internal List<KeyValuePair<IDiagramItem, SerializationInfo>> DeserializeItems(XElement root, bool shouldUpdateIds)
        {
            var result = new List<KeyValuePair<IDiagramItem, SerializationInfo>>();
            var shapes = new Dictionary<string, IShape>();
            foreach (var element in root.Elements("Shapes").Elements().Concat(root.Elements("Connections").Elements()))
            {
                var info = new SerializationInfo(element);
                var typeName = (string)info["Type"];
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
                if (type == null)
                {
                    continue;
                }

                var item = (IDiagramItem)Activator.CreateInstance(type);
                item.Deserialize(info);
                var shape = item as IShape;
                if (shape != null && info["Id"] != null)
                {
                    shapes[(string)info["Id"]] = shape;
                }

                var connection = item as IConnection;
                if (connection != null)
                {
                    IShape source, target;
                    shapes.TryGetValue((string)info["Source"] ?? string.Empty, out source);
                    shapes.TryGetValue((string)info["Target"] ?? string.Empty, out target);
                    connection.Source = source;
                    connection.Target = target;
                }

                result.Add(new KeyValuePair<IDiagramItem, SerializationInfo>(item, info));
            }

            return result;
        }
    }
}
