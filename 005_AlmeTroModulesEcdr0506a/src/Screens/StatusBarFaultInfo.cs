/*
 * Holds one fault snapshot for the status bar: whether a fault is active, plus its spn and fmi
 * numbers. Only Fault raises a change notification, so spn and fmi are expected to be set when the
 * object is created, as the fault listener does.
 */
using DmcLib.Events;

namespace AlmeTro.Modules.Ecdr0506a.Screens
{
    /// <summary>
    /// Fault state shown in the status bar.
    /// </summary>
    public class StatusBarFaultInfo : NotifyPropertyChanged
    {
        bool _Fault;
        int _spn;
        int _fmi;

        public int spn
        {
            get { return _spn; }
            set { _spn = value; }
        }

        public int fmi
        {
            get { return _fmi; }
            set { _fmi = value; }
        }

        public bool Fault
        {
            get
            {
                return _Fault;
            }
            set
            {
                SetProperty(ref _Fault, value, "Fault");
            }
        }
    }
}
