/*
 * Data row for one active fault: SPN and FMI with their description texts, plus an occurrence
 * byte. The setters raise no change notification, so values changed after binding do not reach the
 * view.
 */
using DmcLib.Events;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    public class ActiveFaultsInfo : NotifyPropertyChanged
    {
        private uint _SPN;
        private string _SpnDescription;
        private byte _FMI;
        private string _FmiDescription;
        private byte _Occ;

        public uint SPN
        {
            get { return _SPN; }
            set { _SPN = value; }
        }

        public string SpnDescription
        {
            get { return _SpnDescription; }
            set { _SpnDescription = value; }
        }

        public byte FMI
        {
            get { return _FMI; }
            set { _FMI = value; }
        }

        public string FmiDescription
        {
            get { return _FmiDescription; }
            set { _FmiDescription = value; }
        }

        public byte Occ
        {
            get { return _Occ; }
            set { _Occ = value; }
        }
    }
}
