/*
 * Carries progress of an address search: CurrentAddress, TotalAddresses and FoundEcu are plain
 * fields with no change notification, while FoundName notifies through SetProperty.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Threading;
using DmcLib.Events;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    public class CommunicationEcuSearchProgressInfo : NotifyPropertyChanged
    {
        public byte CurrentAddress;
        public byte TotalAddresses;
        public bool FoundEcu;
        
        public string FoundName
        {
            get { return _FoundName; }
            set { SetProperty(ref _FoundName, value); }
        }
        private string _FoundName;
    }
}
