/*
 * Reads a device's stored fault list over J1939 and turns it into FaultHistoryInfo rows for the
 * screen. Logging on or a refresh resets shared state and starts two background workers. One polls
 * J1939Receive for number 65227 and copies the bytes into DM2_inData. The other steps the DM2_Load
 * state machine every few milliseconds: it sends the request, waits for the receiver's result in
 * DM2_Response, then decodes the buffer with ByteToDTC. Descriptions come from embedded XML, then
 * the project's proprietary faults, then FaultStrings, and a clear command sends a separate
 * request and empties the list.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Infrastructure;
    using System.Threading;
    using System.Windows.Input;
    using DmcLib.Wpf.Commands;
    using System.ComponentModel.Composition;
    using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
    using System.Xml;
    using System.Text;
    using System.IO;
    using AlmeTro.Modules.Ecuxxxx.Resources.Can;
    using System.Linq;
    using AlmeTro.Modules.Ecuxxxx.Resources.Strings;

    [Export]
    public class FaultHistoryViewModel : EcuxxxxWorkspaceBaseViewModel
    {
        #region Fields
        private IModuleCommunicationInfo _ModuleCommunication;
        /// <summary>
        /// Receive worker; it is replaced whenever a start finds it busy.
        /// </summary>
        private BackgroundWorker _FaultHistoryWorker;
        private ObservableCollection<FaultHistoryInfo> _FaultHistory = new ObservableCollection<FaultHistoryInfo>();
        /// <summary>
        /// Working list that ByteToDTC edits in place; it is kept across reads and copied into
        /// FaultHistory when decoding finishes.
        /// </summary>
        private ObservableCollection<FaultHistoryInfo> DM2_Data = new ObservableCollection<FaultHistoryInfo>();
        private byte[] DM2_inData = new byte[1785]; //Buffer to read the entire DM2 transfer from 255 packets. (255 packets * 7 bytes) = (1785 bytes)
        /// <summary>
        /// Keeps the receive loop running; the worker itself clears it on any nonzero receive
        /// result.
        /// </summary>
        private Boolean RunCommunication = false;
        /// <summary>
        /// Last nonzero J1939Receive result, written by the receive worker and consumed (reset to
        /// 0) by DM2_Load state 2: positive means data arrived, negative means failure.
        /// </summary>
        private int DM2_Response = 0;
        /// <summary>
        /// DM2_Load step: 0 idle, 1 send request, 2 wait for reply, 3 decode, 4 communication
        /// fault.
        /// </summary>
        private int State = 0;
        /// <summary>
        /// Last DM2_Load result in the read loop; 0 keeps it looping, while 1 or -2 ends it.
        /// </summary>
        private int DM2_Status = 0;
        private BackgroundWorker _FaultHistoryReadWorker;
        /// <summary>
        /// Gate for DM2_Load: true lets state 0 move to 1, false forces idle.
        /// </summary>
        private Boolean Read = false;
        private ICommand _RefreshFaultHistoryCommand;
        private ICommand _ClearFaultHistoryCommand;
        #endregion //Fields

        #region Properties - MEFed

        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value, "ModuleCommunication"); }
        }
        #endregion //Properties - MEFed

        #region Properties

        public ObservableCollection<FaultHistoryInfo> FaultHistory
        {
            get { return _FaultHistory; }
            set { SetProperty(ref _FaultHistory, value, "FaultHistory"); }
        }
        #endregion //Properties

        #region Methods
       
        /// <summary>
        /// Waits one second on the calling thread, then resets the shared state so DM2_Load starts
        /// idle with no stale response. It starts the receive worker before the read worker, whose
        /// first pass sends the request.
        /// </summary>
        public override void LoggedOn(Object sender, EventArgs e)
        {
            Thread.Sleep(1000);
            Read = true;
            State = 0;
            DM2_Response = 0;
            StartFaultHistory();
            StartFaultHistoryRead();
        }

        /// <summary>
        /// Clearing Read sends DM2_Load to idle on its next pass; both workers are then asked to
        /// cancel and the shown list is emptied.
        /// </summary>
        public override void LoggedOff(Object sender, EventArgs e)
        {
            Read = false;
            StopFaultHistory();
            StopFaultHistoryRead();
            FaultHistory.Clear();
            
        }

        private void StartFaultHistory()
        {

            // RunWorkerAsync throws on a busy worker, so a busy one is detached and cancelled and
            // a fresh worker is made, while an idle one is reused. The old loop keeps running
            // until it sees its cancellation, and it shares RunCommunication and DM2_inData with
            // the new one.
            if (_FaultHistoryWorker == null || _FaultHistoryWorker.IsBusy)
            {
                if (_FaultHistoryWorker != null)
                {
                    _FaultHistoryWorker.DoWork -= FaultHistoryDoWork;                   
                    _FaultHistoryWorker.CancelAsync();
                }

                _FaultHistoryWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                _FaultHistoryWorker.DoWork += FaultHistoryDoWork;
            }
            _FaultHistoryWorker.RunWorkerAsync();
        }

        private void StopFaultHistory()
        {
            if ((_FaultHistoryWorker != null) && (_FaultHistoryWorker.IsBusy))
                _FaultHistoryWorker.CancelAsync();
        }

        private void FaultHistoryDoWork(Object sender, DoWorkEventArgs doWorkEventArgs)
        {
            byte[] ReceivedData = new byte[1785];
            int ReceivedDataLen = 1785;

            BackgroundWorker worker = (BackgroundWorker)sender;

            RunCommunication = true;

            while (RunCommunication == true)
            {
                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    return;
                }

                // Returns 0 while nothing has arrived, so the loop polls about every millisecond.
                int success = ModuleCommunication.J1939Receive(65227, ref ReceivedData, ref ReceivedDataLen);
                // The buffer is copied into DM2_inData on every pass, including passes where
                // nothing arrived.
                ReceivedData.CopyTo(DM2_inData, 0);
                if (success > 0)
                {
                    DM2_Response = success;
                    RunCommunication = false;
                }  
                // Any nonzero result, positive for data or negative for failure, ends the loop and
                // is handed to DM2_Load through DM2_Response.
                if ((success > 0) || (success < 0))
                {
                    DM2_Response = success;
                    RunCommunication = false;
                }

                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    return;
                }

                Thread.Sleep(1);
            }
        }

        private void StartFaultHistoryRead()
        {
            // Same replace-if-busy rule as StartFaultHistory.
            if (_FaultHistoryReadWorker == null || _FaultHistoryReadWorker.IsBusy)
            {
                if (_FaultHistoryReadWorker != null)
                {
                    _FaultHistoryReadWorker.DoWork -= FaultHistoryReadDoWork;
                    _FaultHistoryReadWorker.CancelAsync();
                }

                _FaultHistoryReadWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                _FaultHistoryReadWorker.DoWork += FaultHistoryReadDoWork;
            }
            _FaultHistoryReadWorker.RunWorkerAsync();
        }

        private void StopFaultHistoryRead()
        {
            if ((_FaultHistoryReadWorker != null) && (_FaultHistoryReadWorker.IsBusy))
                _FaultHistoryReadWorker.CancelAsync();
        }

        private void FaultHistoryReadDoWork(Object sender, DoWorkEventArgs doWorkEventArgs)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;

            // Steps DM2_Load every 3 ms until it returns nonzero: 1 after a decoded reply, -2
            // after a communication fault. Cancellation is checked on both sides of each step.
            while (DM2_Status == 0)
            {
                Thread.Sleep(3);

                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    break;
                }

                DM2_Status = DM2_Load();

                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    break;
                }
            }
            // Reset so the next start loops again; State is left as it is until LoggedOn or a
            // refresh resets it.
            Read = false;
            DM2_Status = 0;
        }

        private int DM2_Load()
        {
            int result = 0;

            // With Read set, idle moves straight to sending in the same call; without it, every
            // state falls back to idle and returns 0.
            if ((State == 0) && (Read))
            {
                State = 1;
            }

            if (!Read)
            {
                State = 0;
            }

            switch (State)
            {
                case 0: //Idle
                    result = 0;
                break;
                case 1:
                    // Worked example: J1939Address 1 and InternalJ1939Address 2 give firstByte 256
                    // and a message ID of 417988608 | 256 | 2 = 417988866.
                    int firstByte = ModuleCommunication.J1939Address << 8;
                    int messageID = Convert.ToInt32(417988608 | firstByte | ModuleCommunication.InternalJ1939Address);
                    result = 0;
                    byte[] data = new byte[8];
                    // Bytes 203 and 254 give 203 + 254 * 256 = 65227, the same number the receive
                    // worker waits for.
                    data[0] = 203;
                    data[1] = 254;
                    data[2] = 0;
                    data[3] = 0;
                    data[4] = 0;
                    data[5] = 0;
                    data[6] = 0;
                    data[7] = 0;

                    ModuleCommunication.writeExt(messageID, ref data, 3);

                    State = 2;
                break;
                case 2:
                    // A zero DM2_Response leaves State at 2, so later passes keep waiting; the
                    // response is reset so each reply is used only once.
                    if (DM2_Response < 0)
                        State = 4;
                    else if (DM2_Response > 0)
                        State = 3;
                    result = 0;
                    DM2_Response = 0;
                break;
                case 3:
                    ByteToDTC();

                    // ByteToDTC always decodes the first entry, even when it is empty, so a single
                    // row with a zero count stands for an empty list and is relabelled.
                    if (DM2_Data.Count == 1)
                    {
                        if (DM2_Data[0].Occ == 0)
                        {
                            DM2_Data[0].SPN = 0;
                            DM2_Data[0].SpnDescription = "No Faults";
                            DM2_Data[0].FmiDescription = "";
                            DM2_Data[0].FMI = 0;
                        }   
                    }
                    
                    result = 1;
                    State = 0;
                    // Assigning a new collection through the setter replaces the shown list in one
                    // step; DM2_Data stays as the working copy.
                    FaultHistory = new ObservableCollection<FaultHistoryInfo>(DM2_Data);
                break;
                case 4:
                    // State stays 4, but the nonzero result ends the read loop; the next start
                    // resets State.
                    FaultHistory = new ObservableCollection<FaultHistoryInfo> { new FaultHistoryInfo { SPN = 0, SpnDescription = "Communication Fault", FMI = 0, FmiDescription = "", Occ = 0 } };
                    result = -2;
                break;
                default:
                break;
            }
            return result;
        }

        private void ByteToDTC()
        {
            int faultIndex = 0;
            Byte FMI = 0;
            Byte Occ = 0;
            UInt32 SPN = 0;

            int currentRow = 0;

            // Entries are 4 bytes long starting at index 2; this bound allows up to 445 entries in
            // the 1785-byte buffer.
            for (int i = 2; i + 3 < DM2_inData.Length; i = i + 4) //Per specs the the first 2 byte are red lamp status and amber lamp status
            {
                // From the second entry on, four bytes that are each 0 or 255 mark the end of the
                // list. Rows from currentRow onward, which are the earlier list's shifted rows,
                // are removed before returning.
                if ((i > 2) && (DM2_inData[i] == 0 || DM2_inData[i] == 255) && (DM2_inData[i + 1] == 0 || DM2_inData[i + 1] == 255) && (DM2_inData[i + 2] == 0 || DM2_inData[i + 2] == 255) && (DM2_inData[i + 3] == 0 || DM2_inData[i + 3] == 255))
                {
                    while (currentRow < DM2_Data.Count)
                    {
                        DM2_Data.RemoveAt(currentRow);
                    }
                    return;
                }
                else
                {                   
                    currentRow++;
                    // Inserting at the entry index pushes rows from the previous read down, where
                    // the end-of-list trim removes them.
                    faultIndex = ((i - 2) / 4);

                    // Example: bytes 100, 0, 0xE3, 5 give SPN 100 + 0 + (0xE0 >> 5) * 65536 =
                    // 458852, FMI 0xE3 & 0x1F = 3 and Occ 5; the top bit of the count byte is
                    // dropped.
                    SPN = Convert.ToUInt32(DM2_inData[i] + (DM2_inData[i + 1] * 256) + (((DM2_inData[i + 2] & 0xE0) >> 5) * 65536));
                    FMI = Convert.ToByte(DM2_inData[i + 2] & (0x1F));
                    Occ = Convert.ToByte(DM2_inData[i + 3] & (0x7F));

                    string SpnDescriptionFromXml = GetSPNDescriptionFromXml(SPN);
                    // "-" means the XML had no match. The lookup then tries the project's
                    // proprietary list, keyed by the SPN as a decimal string, and finally
                    // FaultStrings.
                    if (SpnDescriptionFromXml != "-")
                    {
                        string fmiDescr = GetFMIDescriptionFromXml(FMI);
                        DM2_Data.Insert(faultIndex, new FaultHistoryInfo { SPN = SPN, SpnDescription = SpnDescriptionFromXml, FMI = FMI, FmiDescription = fmiDescr, Occ = Occ });
                    }
                    else
                    {
                        ProprietaryFault pFault = ProjectData.ProprietaryFaults.FirstOrDefault(p => p.Spn == Convert.ToString(SPN));

                        if (pFault != null)
                        {
                            DM2_Data.Insert(faultIndex, new FaultHistoryInfo { SPN = SPN, SpnDescription = pFault.Description, FMI = FMI, FmiDescription = FaultStrings.GetFmiString(FMI), Occ = Occ });
                        }
                        else
                        {
                            DM2_Data.Insert(faultIndex, new FaultHistoryInfo { SPN = SPN, SpnDescription = FaultStrings.GetSpnString((int) SPN), FMI = FMI, FmiDescription = FaultStrings.GetFmiString(FMI), Occ = Occ });
                        }
                    }
                    
                }
            }
        }

        public ICommand RefreshFaultHistoryCommand
        {
            get
            {
                // Created once DeviceInfo exists, and the getter returns null until then; the
                // command can run only while the device is online.
                if (_RefreshFaultHistoryCommand == null && DeviceInfo != null)
                    _RefreshFaultHistoryCommand = new RelayCommand((o) => RefreshFaultHistory(), (o) => DeviceInfo.Online);

                return _RefreshFaultHistoryCommand;
            }
        }

        private void RefreshFaultHistory()
        {
            // Same reset and worker start as LoggedOn, without the delay, after emptying the shown
            // list.
            FaultHistory.Clear();
            Read = true;
            State = 0;
            DM2_Response = 0;
            StartFaultHistory();
            StartFaultHistoryRead();
        }

        public ICommand ClearFaultHistoryCommand
        {
            get
            {
                if (_ClearFaultHistoryCommand == null && DeviceInfo != null)
                    _ClearFaultHistoryCommand = new RelayCommand((o) => ClearFaultHistory(), (o) => DeviceInfo.Online);

                return _ClearFaultHistoryCommand;
            }
        }


        private void ClearFaultHistory()
        {
            // Builds the same message ID as DM2_Load state 1.
            int firstByte = ModuleCommunication.J1939Address << 8;
            int messageID = Convert.ToInt32(417988608 | firstByte | ModuleCommunication.InternalJ1939Address);

            byte[] data = new byte[8];

            // This request carries 204 + 254 * 256 = 65228; the shown list is emptied without
            // reading the device back.
            data[0] = 204;
            data[1] = 254;
            data[2] = 0;
            data[3] = 0;
            data[4] = 0;
            data[5] = 0;
            data[6] = 0;
            data[7] = 0;

            ModuleCommunication.writeExt(messageID, ref data, 3);

            FaultHistory.Clear();
        }

        private string GetSPNDescriptionFromXml(uint spn)
        {
            string descr = "-";

            Encoding enc = Encoding.ASCII;

            // Parses the embedded J1939Data string afresh on each lookup, so every decoded fault
            // costs a scan of the XML; external references are not resolved.
            using (XmlTextReader reader = new XmlTextReader(new MemoryStream(enc.GetBytes(J1939_Info.J1939Data))))
            {
                // Dropping whitespace nodes keeps consecutive SPN elements adjacent, since the
                // loop stops at the first node not named SPN.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;

                reader.ReadToFollowing("SPNCodes");
                reader.Read();
                while (reader.Name == "SPN")
                {
                    // A missing Code attribute converts to 0, so it matches SPN 0; a non-numeric
                    // one throws.
                    Int32 code = Convert.ToInt32(reader.GetAttribute("Code"));
                    if (code == spn)
                    {
                        descr = reader.GetAttribute("Description");
                        break;
                    }

                    reader.Read();
                }
            }
            return descr;
        }

        private string GetFMIDescriptionFromXml(uint fmi)
        {
            string descr = "-";

            Encoding enc = Encoding.ASCII;

            using (XmlTextReader reader = new XmlTextReader(new MemoryStream(enc.GetBytes(J1939_Info.J1939Data))))
            {
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;

                // Same scan as the SPN lookup, over the FMICodes section and FMI elements.
                reader.ReadToFollowing("FMICodes");
                reader.Read();
                while (reader.Name == "FMI")
                {
                    Int32 code = Convert.ToInt32(reader.GetAttribute("Code"));
                    if (code == fmi)
                    {
                        descr = reader.GetAttribute("Description");
                        break;
                    }

                    reader.Read();
                }
            }
            return descr;
        }
        #endregion //Methods
    }
    
}
