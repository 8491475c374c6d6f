/*
 * Keeps the unit's list of previously active faults. ReadFaultHistory sends a J1939 request for
 * PGN 65227, polls for the answer for up to one second, and has the imported ActiveFaultsViewModel
 * decode the bytes. Log-on starts a read on a worker thread and log-off empties the list. Clear
 * sends a request for PGN 65228 and empties the list locally. Both commands are enabled only while
 * DeviceInfo reports the unit online.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using AlmeTro.Infrastructure;
using DmcLib.Wpf.Commands;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// The previously active faults of the unit (DM2), read at log-on and on refresh; clear sends DM3.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class FaultHistoryViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        private ObservableCollection<ActiveFaultsInfo> _FaultHistory = new ObservableCollection<ActiveFaultsInfo>();

        [Import]
        public IModuleCommunicationInfo ModuleCommunication { get; set; }

        [Import]
        public ActiveFaultsViewModel ActiveFaultsView { get; set; }

        public ObservableCollection<ActiveFaultsInfo> FaultHistory
        {
            get { return _FaultHistory; }
            set { SetProperty(ref _FaultHistory, value); }
        }

        public ICommand RefreshFaultHistoryCommand => new RelayCommand(o => Task.Run(() => ReadFaultHistory()), o => DeviceInfo != null && DeviceInfo.Online);

        public ICommand ClearFaultHistoryCommand => new RelayCommand(o => ClearFaultHistory(), o => DeviceInfo != null && DeviceInfo.Online);

        public override void LoggedOn(object sender, EventArgs e)
        {
            Task.Run(() => ReadFaultHistory());
        }

        public override void LoggedOff(object sender, EventArgs e)
        {
            FaultHistory = new ObservableCollection<ActiveFaultsInfo>();
        }

        /// <summary>
        /// Requests DM2 (PGN 65227) from the unit and decodes the answer.
        /// </summary>
        public void ReadFaultHistory()
        {
            byte[] data = new byte[1785];
            int size = data.Length, result = 0;
            SendRequest(0xCB);
            // Polls about every millisecond until a nonzero result arrives or one second passes,
            // so result stays 0 on a timeout.
            for (DateTime end = DateTime.Now.AddSeconds(1); result == 0 && DateTime.Now < end; Thread.Sleep(1))
                result = ModuleCommunication.J1939Receive(65227, ref data, ref size);
            // On a timeout, DecodeDtcs gets length -1; otherwise it gets the received result.
            FaultHistory = new ObservableCollection<ActiveFaultsInfo>(ActiveFaultsView.DecodeDtcs(data, result == 0 ? -1 : result));
        }

        private void ClearFaultHistory()
        {
            SendRequest(0xCC);
            FaultHistory = new ObservableCollection<ActiveFaultsInfo>();
        }

        private void SendRequest(byte pgnLow)
        {
            // The requested PGN goes in the first three bytes, low byte first; for example, 0xCB
            // gives 0xFECB.
            byte[] data = { pgnLow, 0xFE, 0x00, 0, 0, 0, 0, 0 };
            // Builds the 29-bit ID of the J1939 request PGN 0xEA00 at priority 6, with the unit's
            // address as destination and the internal address as source.
            ModuleCommunication.writeExt(0x18EA0000 | ModuleCommunication.J1939Address << 8 | ModuleCommunication.InternalJ1939Address, ref data, 3);
        }
    }
}
