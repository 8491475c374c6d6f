/*
 * Holds two plain integer codes, spn and fmi, and a Fault flag; only Fault raises change
 * notification, through SetProperty, so bindings refresh when it changes.
 */
using DmcLib.Events;

namespace AlmeTro.Modules.Efdr0201a.Screens
{
    public class StatusBarFaultInfo : NotifyPropertyChanged
    {
        public int spn { get; set; }
        public int fmi { get; set; }

        private bool _Fault = false;
        public bool Fault
        {
            get
            {
                return _Fault;
            }
            set
            {
                SetProperty<bool>(ref _Fault, value);
            }
        }
    }
}
