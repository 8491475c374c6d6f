// Stands in for Telerik UI for WPF's SerializationEventArgs<T>: the item being saved and its SerializationInfo.
using System;

namespace Telerik.Windows.Diagrams.Core
{
    public class SerializationEventArgs<T> : EventArgs
    {
        public SerializationEventArgs(T entity, SerializationInfo serializationInfo)
        {
            this.Entity = entity;
            this.SerializationInfo = serializationInfo;
        }

        public T Entity { get; }

        public SerializationInfo SerializationInfo { get; }
    }
}
