/*
 * Holds the state of an address search. Only FoundName raises a change notification, through
 * SetProperty. The address counters and the found flag are plain fields that raise none.
 */
namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    using DmcLib.Events;

    public class CommunicationEcdrSearchProgressInfo : NotifyPropertyChanged
    {
        private string _FoundName;
        public string FoundName
        {
            get { return _FoundName; }
            set { SetProperty(ref _FoundName, value, "FoundName"); }
        }

        public byte CurrentAddress;

        public byte TotalAddresses;

        public bool FoundEcdr;

    }
}
