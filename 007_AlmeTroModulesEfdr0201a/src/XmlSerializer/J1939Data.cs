/*
 * Wraps a single J1939Info, serialized as a nested element, and notifies through SetProperty when
 * it is replaced.
 */
using System;
using DmcLib.Events;

namespace AlmeTro.Modules.Efdr0201a.XmlSerializer
{
    [Serializable]
    public class J1939Data : NotifyPropertyChanged
    {
        private J1939Info _J1939Info;

        public J1939Info J1939Info
        {
            get { return _J1939Info; }
            set
            {
                SetProperty(ref _J1939Info, value);
            }
        }
    }
}
