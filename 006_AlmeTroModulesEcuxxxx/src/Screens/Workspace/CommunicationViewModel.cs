/*
 * Backs a WPF screen that works with an ECU over CAN: it scans node addresses 1 to 127 and names
 * each responder, downloads a .bin program image, changes the stored CAN node or CoDeSys ID, and
 * runs three erase sequences. Each of these operations starts with a handler that calls
 * DeviceInfo.LogOn and starts a BackgroundWorker. That worker's DoWork talks to the ECU through
 * ModuleCommunication using SDO reads and writes, raw standard frames and NMT reset. The matching
 * RunWorkerCompleted handler calls DeviceInfo.LogOff and CommandManager.InvalidateRequerySuggested
 * so command states are queried again. Commands are created lazily once DeviceInfo exists, and
 * every one except StopSearchCommand needs DeviceInfo.Offline. The working IDs live in
 * ModuleCommunication and are mirrored by NodeIDentry and CoDeSysIDentry, which both the search
 * selection and a verified ID change update.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml;
    using DmcLib.Wpf.Commands;
    using AlmeTro.Infrastructure;
    using AlmeTro.Modules.Ecuxxxx.Resources.Can;
    using AlmeTro.Modules.Ecuxxxx.Resources.Strings;
    using DmcLib.Logging;
    using Microsoft.Win32;

    [Export]
    public class CommunicationViewModel : EcuxxxxWorkspaceBaseViewModel
    {
        #region Member Variables
        const int MANUFACTURER_GARSALIX = 610;

        /// <summary>
        /// Shared by the three erase workers: each erase DoWork sets it to false before asking for
        /// confirmation, and its RunWorkerCompleted handler reads it to decide whether to show the
        /// failure box. Because the reset comes before the question, an erase the user declines
        /// ends with no failure message.
        /// </summary>
        private bool EraseFailed = false;
        private IModuleCommunicationInfo _ModuleCommunication;
        private string _FirmwareProgressText;
        private int _FirmwareProgress;
        private CommunicationEcuSearchProgressInfo _SelectedSearchResult;
        private string _SearchResultsProgressText;
        private ICommand _StartSearchCommand;
        private ICommand _StopSearchCommand;
        private ICommand _SelectEcuCommand;
        private ICommand _NodeIDChangeCommand;
        private ICommand _OpenFirmwareCommand;
        private ICommand _DownloadFirmwareCommand;
        private int _ChangeIDSelect;
        /// <summary>
        /// Only a scratch copy: the CurrentNodeID getter reloads it from ModuleCommunication on
        /// every read, so the module, not this field, holds the current value.
        /// </summary>
        private int _CurrentNodeID;
        /// <summary>
        /// Target ID typed by the user; ExecuteNodeChange writes it to the ECU and
        /// ChangeNodeIDCompleted copies it into NodeIDentry or CoDeSysIDentry after a verified
        /// change. Being a byte it is limited to 0 to 255.
        /// </summary>
        private byte _NewNodeID;
        private string _ChangeIDmessage;
        /// <summary>
        /// Cached copies of ModuleCommunication.CanNodeId and CoDeSysId; the property setters write
        /// through to the module first and then update these caches.
        /// </summary>
        private byte _NodeIDentry;
        private byte _CoDeSysIDentry;
        private ICommand _EraseParametersCommand;
        private ICommand _EraseCommunicationCommand;
        private ICommand _EraseApplicationCommand;
        private int _EraseProgress;
        private string _EraseProgressText;
        /// <summary>
        /// The program worker runs the transfer, and the progress worker polls
        /// ModuleCommunication.PercentComplete for as long as the program worker is busy.
        /// </summary>
        private readonly BackgroundWorker _DownloadProgramWorker;
        private readonly BackgroundWorker _DownloadProgressWorker;
        /// <summary>
        /// Set by OpenFirmware only when the user confirms the dialog, and opened by
        /// DoDownloadFirmwareWork. If no file was ever chosen it is still null, FileStream throws,
        /// and the download worker ends with that exception as its error.
        /// </summary>
        private string _OpenFirmware;
        /// <summary>
        /// Its IsBusy flag gates StartSearchCommand and StopSearchCommand, so at most one scan can
        /// be started from the UI at a time.
        /// </summary>
        private readonly BackgroundWorker _EcuSearchWorker;
        private readonly BackgroundWorker _ChangeNodeWorker;
        private readonly BackgroundWorker _EraseParameterWorker;
        private readonly BackgroundWorker _EraseCommunicationWorker;
        private readonly BackgroundWorker _EraseApplicationWorker;
        #endregion
        #region Properties
        /// <summary>
        /// Supplied by MEF composition. Setters such as NodeIDentry, CoDeSysIDentry and
        /// J1939Address dereference it directly and throw if it is still null, while the
        /// CurrentNodeID and J1939Address getters fall back to fixed values.
        /// </summary>
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value, "ModuleCommunication"); }
        }

        /// <summary>
        /// Starts Hidden; OpenFirmware and DownloadFirmware switch it to Visible.
        /// </summary>
        public Visibility FirmwareProgressVisibility
        {
            get { return _FirmwareProgressVisibility; }
            set { SetProperty(ref _FirmwareProgressVisibility, value, "FirmwareProgressVisibility"); }
        }
        Visibility _FirmwareProgressVisibility = Visibility.Hidden;

        public string FirmwareProgressText
        {
            get { return _FirmwareProgressText; }
            set { SetProperty(ref _FirmwareProgressText, value, "FirmwareProgressText"); }
        }

        /// <summary>
        /// Written in a tight loop by UpdateDownloadProgress from the progress worker's thread, and
        /// reset to 0 by every exit path of the download as well as by DownloadCompleted.
        /// </summary>
        public int FirmwareProgress
        {
            get { return _FirmwareProgress; }
            set { SetProperty(ref _FirmwareProgress, value, "FirmwareProgress"); }
        }

        /// <summary>
        /// Holds only entries whose FoundEcu flag is set; UpdateSearchResults appends them as the
        /// scan reports, and StartSearch clears the list before each new scan.
        /// </summary>
        public ObservableCollection<CommunicationEcuSearchProgressInfo> SearchResults
        {
            get { return _SearchResults; }
            set { SetProperty(ref _SearchResults, value, "SearchResults"); }
        }
        ObservableCollection<CommunicationEcuSearchProgressInfo> _SearchResults = new ObservableCollection<CommunicationEcuSearchProgressInfo>();

        public CommunicationEcuSearchProgressInfo SelectedSearchResult
        {
            get { return _SelectedSearchResult; }
            set { SetProperty(ref _SelectedSearchResult, value, "SelectedSearchResult"); }
        }

        public string SearchResultsProgressText
        {
            get { return _SearchResultsProgressText; }
            set { SetProperty(ref _SearchResultsProgressText, value, "SearchResultsProgressText"); }
        }

        public ICommand StartSearchCommand
        {
            get
            {
                // The command is created on the first read after DeviceInfo is set and reused
                // after that; before then the getter returns null. It is enabled only while no
                // scan is running and the device is offline.
                if (_StartSearchCommand == null && DeviceInfo!=null)
                    _StartSearchCommand = new RelayCommand(o => StartSearch(), o => !_EcuSearchWorker.IsBusy && DeviceInfo.Offline);
                return _StartSearchCommand;
            }
        }

        public ICommand StopSearchCommand
        {
            get
            {
                // Unlike the other commands this one does not test DeviceInfo.Offline, so a
                // running scan can be stopped whatever the device state.
                if (_StopSearchCommand == null && DeviceInfo != null)
                    _StopSearchCommand = new RelayCommand(o => StopSearch(), o => _EcuSearchWorker.IsBusy);
                return _StopSearchCommand;
            }
        }

        public ICommand SelectEcuCommand
        {
            get
            {
                // Requires a selected row, because SelectEcu parses both IDs out of its FoundName.
                if (_SelectEcuCommand == null && DeviceInfo != null)
                    _SelectEcuCommand = new RelayCommand(o => SelectEcu(), o => SelectedSearchResult != null && DeviceInfo.Offline);
                return _SelectEcuCommand;
            }
        }

        public ICommand NodeIDChangeCommand
        {
            get
            {
                // Enabled only by DeviceInfo.Offline, not by the worker's IsBusy. Calling
                // RunWorkerAsync again while the node-change worker is still running throws
                // InvalidOperationException, and the same holds for the download and erase
                // commands below.
                if (_NodeIDChangeCommand == null && DeviceInfo != null)
                    _NodeIDChangeCommand = new RelayCommand(o => ChangeNodeID(), o => DeviceInfo.Offline);
                return _NodeIDChangeCommand;
            }
        }
        public ICommand OpenFirmwareCommand
        {
            get
            {
                if (_OpenFirmwareCommand == null && DeviceInfo != null)
                    _OpenFirmwareCommand = new RelayCommand(o => OpenFirmware(), o => DeviceInfo.Offline);
                return _OpenFirmwareCommand;
            }
        }

        public ICommand DownloadFirmwareCommand
        {
            get
            {
                if (_DownloadFirmwareCommand == null && DeviceInfo != null)
                    _DownloadFirmwareCommand = new RelayCommand(o => DownloadFirmware(), o => DeviceInfo.Offline);
                return _DownloadFirmwareCommand;
            }
        }
        /// <summary>
        /// A value of 0 selects the CAN node ID, and any other value selects the CoDeSys ID, as
        /// CurrentNodeID, ExecuteNodeChange and ChangeNodeIDCompleted read it. The setter also
        /// raises CurrentNodeID because that property's value depends on this selection.
        /// </summary>
        public int ChangeIDSelect
        {
            get { return _ChangeIDSelect; }
            set { SetProperty(ref _ChangeIDSelect, value, "ChangeIDSelect");
                FirePropertyChanged("CurrentNodeID");
            } 
        }
        /// <summary>
        /// Reads the ID picked by ChangeIDSelect straight from the module. For example,
        /// ChangeIDSelect 1 with CoDeSysId 12 gives 12, and with no ModuleCommunication imported
        /// the result is 0.
        /// </summary>
        public int CurrentNodeID
        {
            get
            {
                if (ModuleCommunication != null)
                {
                    if (ChangeIDSelect == 0 ) _CurrentNodeID = ModuleCommunication.CanNodeId;
                    else _CurrentNodeID = ModuleCommunication.CoDeSysId;
                    return _CurrentNodeID;
                }
                else return 0; }
            // Reads the module's ID into the backing field and then stores the given value through
            // SetProperty; it never writes anything back to ModuleCommunication.
            set { if (ChangeIDSelect == 0) _CurrentNodeID = ModuleCommunication.CanNodeId;
                  else _CurrentNodeID = ModuleCommunication.CoDeSysId;
                SetProperty(ref _CurrentNodeID, value, "CurrentNodeID"); }
        }
        public byte NewNodeID
        {
            get { return _NewNodeID; }
            set { SetProperty(ref _NewNodeID, value, "NewNodeID"); }
        }
        public string ChangeIDmessage
        {
            get { return _ChangeIDmessage; }
            set { SetProperty(ref _ChangeIDmessage, value, "ChangeIDmessage"); }
        }
        /// <summary>
        /// The getter resynchronises whenever the module's CanNodeId has moved away from the cached
        /// value. For example, if CanNodeId becomes 9 while the cache holds 5, it caches 9 and also
        /// calls the CoDeSysIDentry setter with 9, which writes ModuleCommunication.CoDeSysId = 9.
        /// Simply reading this property can therefore overwrite the CoDeSys ID.
        /// </summary>
        public byte NodeIDentry {
            get { if (ModuleCommunication != null)
                {
                    if (ModuleCommunication.CanNodeId != _NodeIDentry)
                    {
                        _NodeIDentry = ModuleCommunication.CanNodeId;
                        CoDeSysIDentry = ModuleCommunication.CanNodeId;
                    }
                }
                
                return _NodeIDentry; }
            // Writes the new ID to the module first and then raises CurrentNodeID, since that
            // property reads from the module.
            set { ModuleCommunication.CanNodeId = value; SetProperty(ref _NodeIDentry, value, "NodeIDentry"); FirePropertyChanged("CurrentNodeID"); } 
        }
        public byte CoDeSysIDentry
        {
            get { return _CoDeSysIDentry; }
            // Unlike NodeIDentry, the getter returns only the cache and never resynchronises,
            // while the setter writes to the module.
            set { ModuleCommunication.CoDeSysId = value; SetProperty(ref _CoDeSysIDentry, value, "CoDeSysIDentry"); FirePropertyChanged("CurrentNodeID"); }
        }
        public byte J1939Address {
            // Falls back to 34 when no module is imported. There is no cached field and the setter
            // raises no change notification, so bindings only see a new value when they read the
            // property again.
            get { if (ModuleCommunication != null) return ModuleCommunication.J1939Address; else return 34; }
            set {  ModuleCommunication.J1939Address = value;}
        }

        public ICommand EraseParametersCommand
         {
             get
             {
                 if (_EraseParametersCommand == null && DeviceInfo != null)
                     _EraseParametersCommand = new RelayCommand(o => StartEraseParameters(), o => DeviceInfo.Offline);

                 return _EraseParametersCommand;
             }
         }

        public ICommand EraseCommunicationCommand
        {
            get
            {
                if (_EraseCommunicationCommand == null && DeviceInfo != null)
                    _EraseCommunicationCommand = new RelayCommand(o => StartEraseCommunication(), o => DeviceInfo.Offline);

                return _EraseCommunicationCommand;
            }
        }

        public ICommand EraseApplicationCommand
        {
            get
            {
                if (_EraseApplicationCommand == null && DeviceInfo != null)
                    _EraseApplicationCommand = new RelayCommand(o => StartEraseApplication(), o => DeviceInfo.Offline);

                return _EraseApplicationCommand;
            }
        }

        public int EraseProgress
        {
            get { return _EraseProgress; }
            set { SetProperty(ref _EraseProgress, value, "EraseProgress"); }
        }

        public string EraseProgressText
        {
            get { return _EraseProgressText; }
            set { SetProperty(ref _EraseProgressText, value, "EraseProgressText"); }
        }
        #endregion
        /// <summary>
        /// Set by ExecuteNodeChange from the outcome of probing 0x2003.1 and passed through
        /// e.Result to ChangeNodeIDCompleted. It stays None when the probe returns neither 1 nor an
        /// abort.
        /// </summary>
        private enum ECU_Type : int
        {
            None = 0,
            _4G_Type,
            C167_Type
        }
        /// <summary>
        /// Status codes returned by ReadSDO and WriteSDO as this code compares them: positive
        /// values mean success, 0 means still in progress, and negative values are failures. The
        /// checks differ by caller: the download steps fail only on negative values, so 0 passes,
        /// while the search and the ID verification require a value above 0.
        /// </summary>
        private enum Result : int
        {
            OK_Segmented = 2,
            OK_Single = 1,
            InProcess = 0,
            NodeOutofRange = -1,
            IndexOutofRange = -2,
            SubIndexOutofRange = -3,
            RequestTimeout = -4,
            ErrorCondition = -5,
            IncorrectResponse = -6,
            AbortCondition = -7
        }
        /// <summary>
        /// DoWork handlers run on pool threads. ProgressChanged and RunWorkerCompleted are raised
        /// through the synchronization context that was current when RunWorkerAsync was called,
        /// which is the UI thread when the call comes from a command.
        /// </summary>
        public CommunicationViewModel()
        {
            _EcuSearchWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _EcuSearchWorker.DoWork += SearchForEcus;
            _EcuSearchWorker.ProgressChanged += UpdateSearchResults;
            _EcuSearchWorker.RunWorkerCompleted+= SearchCompleted;

            _DownloadProgramWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _DownloadProgramWorker.DoWork += DoDownloadFirmwareWork;
            _DownloadProgramWorker.RunWorkerCompleted += DownloadCompleted;

            // This worker has no completion handler. UpdateDownloadProgress never reads
            // CancellationPending, so it stops only when the program worker stops being busy.
            _DownloadProgressWorker = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = true };
            _DownloadProgressWorker.DoWork += UpdateDownloadProgress;

           // Its progress event carries no percentage and serves only as a signal, raised on a
           // verified change, to refresh the ID bindings.
           _ChangeNodeWorker= new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _ChangeNodeWorker.DoWork += ExecuteNodeChange;
            _ChangeNodeWorker.ProgressChanged += ChangeNodeIDProgress;
            _ChangeNodeWorker.RunWorkerCompleted += ChangeNodeIDCompleted;

            _EraseParameterWorker= new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = true };
            _EraseParameterWorker.DoWork += EraseParameters;
            _EraseParameterWorker.RunWorkerCompleted += EraseParametersCompleted;

            _EraseCommunicationWorker = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = true };
            _EraseCommunicationWorker.DoWork += EraseCommunication;
            _EraseCommunicationWorker.RunWorkerCompleted += EraseCommunicationCompleted;

            _EraseApplicationWorker= new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = true };
            _EraseApplicationWorker.DoWork += EraseApplication;
            _EraseApplicationWorker.RunWorkerCompleted += EraseApplicationCompleted;
        }

        /// <summary>
        /// The path is stored only when the dialog returns true, so cancelling the dialog keeps any
        /// file chosen earlier.
        /// </summary>
        private void OpenFirmware()
        {
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Filter = "ECU program file(*.bin)|*.bin",
                };
                if (openFileDialog.ShowDialog() == true)
                {
                    _OpenFirmware = openFileDialog.FileName;
                }
                // Shows the dialog's FileName whatever the dialog result was.
                FirmwareProgressText = openFileDialog.FileName;
                FirmwareProgressVisibility = Visibility.Visible;

        }
        /// <summary>
        /// The program worker must be started before the progress worker. RunWorkerAsync sets
        /// IsBusy before it returns, and UpdateDownloadProgress loops only while the program worker
        /// is busy; in the opposite order the progress loop could see an idle worker and exit at
        /// once.
        /// </summary>
        private void DownloadFirmware()
        {
            FirmwareProgressVisibility = Visibility.Visible;
                string message = "";
                if (DeviceInfo.LogOn(false, ref message))
                {
                    _DownloadProgramWorker.RunWorkerAsync();
                    _DownloadProgressWorker.RunWorkerAsync();
                }
                else
                {
                    // Neither worker has been started on this path. The user sees the message that
                    // LogOn returned, with the transfer-failed text appended.
                    _DownloadProgramWorker.CancelAsync();
                    _DownloadProgressWorker.CancelAsync();
                    DeviceInfo.LogOff();
                    MessageBox.Show(message + " Program transfer failed.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    FirmwareProgress = 0;
                }
        }
        /// <summary>
        /// Runs after every exit of DoDownloadFirmwareWork, including its early returns and any
        /// exception, so it is the single place where the LogOn from DownloadFirmware is paired
        /// with LogOff. It does not look at e.Error, so an exception such as a missing file
        /// produces only this trace line.
        /// </summary>
        private void DownloadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DmcObject.Log.Trace("Firmware download process completed.");
            FirmwareProgress = 0;
            DeviceInfo.LogOff();
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Busy-polls PercentComplete with no pause until the program worker is done. For example,
        /// a return value of 40 moves the bar to 40. The final assignment clears the bar once the
        /// loop has ended.
        /// </summary>
        private void UpdateDownloadProgress(object sender, DoWorkEventArgs e)
        {
            while (_DownloadProgramWorker.IsBusy == true)
            {
                FirmwareProgress = ModuleCommunication.PercentComplete();
            }
            FirmwareProgress = 0;
        }
        /// <summary>
        /// Runs the whole download on the worker thread as a fixed chain of steps: read the file,
        /// check its 8-byte header, query the ECU, send a stop command, transfer the image as one
        /// block, send two further commands on 0x1025.1, then NMT reset. Any SDO step that fails
        /// shows its own dialog and returns, and DownloadCompleted then resets the bar and logs
        /// off. The sleeps between steps are fixed waits; nothing polls the ECU for readiness.
        /// </summary>
        private void DoDownloadFirmwareWork(object sender, DoWorkEventArgs e)
        {
            int Index = 0;
            int Subindex = 0; ;
            // Nine-byte scratch buffer shared by the query read and the small command writes;
            // dataLength is passed by reference and updated by ReadSDO.
            byte[] DATA = new byte[9];
            int dataLength = 0;
            int ret;

            FileStream fileStream = new FileStream(_OpenFirmware, FileMode.Open, FileAccess.Read);
            // Gives the file length as an int: a 1024-byte file gives 1023 and then 1024. A file
            // longer than int.MaxValue makes Convert.ToInt32 throw OverflowException, which ends
            // the worker with an error.
            int length = Convert.ToInt32(fileStream.Length - 1) + 1;
            byte[] Memory = new byte[length];
            fileStream.Read(Memory, 0, Memory.Length);
            fileStream.Close();
            // Bytes 0 to 5 and byte 7 must be 0, and byte 6 must be 0x64 or 0xCC. Any other
            // header, for example byte 6 equal to 0x10, shows INVALID FLASH FILE and sends nothing
            // to the ECU. A file shorter than 8 bytes throws IndexOutOfRangeException here
            // instead.
            if ((Memory[0] != 0 || Memory[1] != 0 || Memory[2] != 0 || Memory[3] != 0 ||
                Memory[4] != 0 || Memory[5] != 0 || (Memory[6] != 0x64 && Memory[6] != 0xCC) || Memory[7] != 0))
            {
                MessageBox.Show("INVALID FLASH FILE" + '\r' + '\n' + "-Flash file data is not correct", "", MessageBoxButton.OK);
            }
            else
            {
                // Byte 0, checked above to be 0, is set to 100 before sending, so the ECU receives
                // a buffer whose first byte differs from the file's.
                Memory[0] = 100;
                FirmwareProgressText = "Downloading...";
                // Query ECU program information
                dataLength = 8;
                // Queries 0x2003.1 at NodeIDentry first. On an abort it retries 0x2150 sub-index
                // 10, the same abort-based fallback ExecuteNodeChange uses to tell ECU types
                // apart. Any other negative status stops the download with a message.
                Index = 0x2003;
                Subindex = 0x01;

                ret = ModuleCommunication.ReadSDO(NodeIDentry, Index, Subindex, ref DATA, ref dataLength);

                if (ret==(int)Result.AbortCondition)
                {
                    Index = 0x2150;
                    Subindex = 10;
                    ret = ModuleCommunication.ReadSDO(NodeIDentry, Index, Subindex, ref DATA, ref dataLength);
                }
                else if (ret < 0)
                {
                    string str = null ;
                    switch (ret)
                    {
                        case (int)Result.ErrorCondition:
                            str = "-ERROR_CONDITION: Data length was wrong or there was a CAN bus error.";
                            break;
                        case (int)Result.IncorrectResponse:
                            str = "-INCORRECT_REPONSE: Recieving CAN device did not respond as expected.";
                            break;
                        case (int)Result.IndexOutofRange:
                            str = "-INDEX_OUT_OF_RANGE: Object Dictionary index is invalid.";
                            break;
                        case (int)Result.NodeOutofRange:
                            str = "-NODE_OUT_OF_RANGE: CANOpen Node ID is invalid.";
                            break;
                        case (int)Result.RequestTimeout:
                            str = "-REQUEST_TIMEOUT: Recieving device did not respond in time.";
                            break;
                        case (int)Result.SubIndexOutofRange:
                            str = "-SUBINDEX_OUT_OF_RANGE: Object Dictionary sub-index is invalid.";
                            break;
                        default:
                            str = "-Unknown Error.";
                            break;
                    }
                    MessageBox.Show("ERROR WHILE QUERYING ECU" + '\r' + '\n' + str, "", MessageBoxButton.OK);
                    FirmwareProgress = 0;
                    return;
                }

                // Stop the ECU
                DATA[0] = 4;
                dataLength = 1;

                // Control commands go to CoDeSysIDentry, not NodeIDentry; SearchForEcus finds that
                // ID by scanning for the node that answers on 0x1025.
                ret = ModuleCommunication.WriteSDO(CoDeSysIDentry, 0x1025, 1, DATA, dataLength);
                if (ret < 0)
                {
                    string str = null;
                    switch (ret)
                    {
                        case (int)Result.ErrorCondition:
                            str = "-ERROR_CONDITION: Data length was wrong or there was a CAN bus error.";
                            break;
                        case (int)Result.IncorrectResponse:
                            str = "-INCORRECT_REPONSE: Recieving CAN device did not respond as expected.";
                            break;
                        case (int)Result.IndexOutofRange:
                            str = "-INDEX_OUT_OF_RANGE: Object Dictionary index is invalid.";
                            break;
                        case (int)Result.NodeOutofRange:
                            str = "-NODE_OUT_OF_RANGE: CANOpen Node ID is invalid.";
                            break;
                        case (int)Result.RequestTimeout:
                            str = "-REQUEST_TIMEOUT: Recieving device did not respond in time.";
                            break;
                        case (int)Result.SubIndexOutofRange:
                            str = "-SUBINDEX_OUT_OF_RANGE: Object Dictionary sub-index is invalid.";
                            break;
                        default:
                            str = "-Unknown Error.";
                            break;
                    }
                    MessageBox.Show("ERROR WHILE STOPPING ECU" + '\r' + '\n' + str, "", MessageBoxButton.OK);
                    FirmwareProgress = 0;
                    return;
                }
                // Fixed one-second pause after the stop command and before the transfer starts.
                Thread.Sleep(1000);


                // Transfer file to ECU

                dataLength = Memory.Length;

                // Sends the whole image, including the replaced first byte, in one WriteSDO call
                // using the overload with the extra 3000 argument. While this call blocks, the
                // progress worker shows PercentComplete.
                ret = ModuleCommunication.WriteSDO(CoDeSysIDentry, 0x1F50, 1, 3000, Memory, dataLength);
                if (ret < 0)
                {
                    string str = null;
                    switch (ret)
                    {
                        case (int)Result.ErrorCondition:
                            str = "-ERROR_CONDITION: Data length was wrong or there was a CAN bus error.";
                            break;
                        case (int)Result.IncorrectResponse:
                            str = "-INCORRECT_REPONSE: Recieving CAN device did not respond as expected.";
                            break;
                        case (int)Result.IndexOutofRange:
                            str = "-INDEX_OUT_OF_RANGE: Object Dictionary index is invalid.";
                            break;
                        case (int)Result.NodeOutofRange:
                            str = "-NODE_OUT_OF_RANGE: CANOpen Node ID is invalid.";
                            break;
                        case (int)Result.RequestTimeout:
                            str = "-REQUEST_TIMEOUT: Recieving device did not respond in time.";
                            break;
                        case (int)Result.SubIndexOutofRange:
                            str = "-SUBINDEX_OUT_OF_RANGE: Object Dictionary sub-index is invalid.";
                            break;
                        default:
                            str = "-Unknown Error.";
                            break;
                    }
                    MessageBox.Show("ERROR DURING PROGRAM DOWNLOAD" + '\r' + '\n' + str, "", MessageBoxButton.OK);
                    FirmwareProgress = 0;
                    return;
                }
                // Fixed two-second pause after the transfer, before the next command is written.
                Thread.Sleep(2000);
                // Verify program


                DATA[0] = 3;
                dataLength = 1;
                // Writes the value 3 with the 1000-argument overload. The later start step writes
                // the same value 3 to the same object with the shorter overload; only the code's
                // own comments tell the two steps apart.
                ret = ModuleCommunication.WriteSDO(CoDeSysIDentry, 0x1025, 1, 1000, DATA, dataLength);
                if (ret < 0)
                {
                    string str = null;
                    switch (ret)
                    {
                        case (int)Result.ErrorCondition:
                            str = "-ERROR_CONDITION: Data length was wrong or there was a CAN bus error.";
                            break;
                        case (int)Result.IncorrectResponse:
                            str = "-INCORRECT_REPONSE: Recieving CAN device did not respond as expected.";
                            break;
                        case (int)Result.IndexOutofRange:
                            str = "-INDEX_OUT_OF_RANGE: Object Dictionary index is invalid.";
                            break;
                        case (int)Result.NodeOutofRange:
                            str = "-NODE_OUT_OF_RANGE: CANOpen Node ID is invalid.";
                            break;
                        case (int)Result.RequestTimeout:
                            str = "-REQUEST_TIMEOUT: Recieving device did not respond in time.";
                            break;
                        case (int)Result.SubIndexOutofRange:
                            str = "-SUBINDEX_OUT_OF_RANGE: Object Dictionary sub-index is invalid.";
                            break;
                        default:
                            str = "-Unknown Error.";
                            break;
                    }
                    MessageBox.Show("ERROR WHILE VERIFYING PROGRAM" + '\r' + '\n' + str, "", MessageBoxButton.OK);
                    FirmwareProgress = 0;
                    return;
                }

                // commit program to Flash

                DATA[0] = 131;
                DATA[1] = 1;
                dataLength = 2;

                // Two-byte command written with the 1000 argument. Once it succeeds, the only time
                // allowed for the commit is the fixed five-second sleep below; the ECU is not
                // asked for any status in between.
                ret = ModuleCommunication.WriteSDO(CoDeSysIDentry, 0x1025, 1, 1000, DATA, dataLength);
                if (ret < 0)
                {
                    string str = null;
                    switch (ret)
                    {
                        case (int)Result.ErrorCondition:
                            str = "-ERROR_CONDITION: Data length was wrong or there was a CAN bus error.";
                            break;
                        case (int)Result.IncorrectResponse:
                            str = "-INCORRECT_REPONSE: Recieving CAN device did not respond as expected.";
                            break;
                        case (int)Result.IndexOutofRange:
                            str = "-INDEX_OUT_OF_RANGE: Object Dictionary index is invalid.";
                            break;
                        case (int)Result.NodeOutofRange:
                            str = "-NODE_OUT_OF_RANGE: CANOpen Node ID is invalid.";
                            break;
                        case (int)Result.RequestTimeout:
                            str = "-REQUEST_TIMEOUT: Recieving device did not respond in time.";
                            break;
                        case (int)Result.SubIndexOutofRange:
                            str = "-SUBINDEX_OUT_OF_RANGE: Object Dictionary sub-index is invalid.";
                            break;
                        default:
                            str = "-Unknown Error.";
                            break;
                    }
                    MessageBox.Show("ERROR WHILE COMMITTING PROGRAM" + '\r' + '\n' + str, "", MessageBoxButton.OK);
                    FirmwareProgress = 0;
                    return;
                }

                FirmwareProgressText = "Committing to Flash...";
                Thread.Sleep(5000);


                // start program run
                DATA[0] = 3;
                dataLength = 1;

                // Uses the overload without the extra argument, like the stop command.
                ret = ModuleCommunication.WriteSDO(CoDeSysIDentry, 0x1025, 1, DATA, dataLength);
                if (ret < 0)
                {
                    string str = null;
                    switch (ret)
                    {
                        case (int)Result.ErrorCondition:
                            str = "-ERROR_CONDITION: Data length was wrong or there was a CAN bus error.";
                            break;
                        case (int)Result.IncorrectResponse:
                            str = "-INCORRECT_REPONSE: Recieving CAN device did not respond as expected.";
                            break;
                        case (int)Result.IndexOutofRange:
                            str = "-INDEX_OUT_OF_RANGE: Object Dictionary index is invalid.";
                            break;
                        case (int)Result.NodeOutofRange:
                            str = "-NODE_OUT_OF_RANGE: CANOpen Node ID is invalid.";
                            break;
                        case (int)Result.RequestTimeout:
                            str = "-REQUEST_TIMEOUT: Recieving device did not respond in time.";
                            break;
                        case (int)Result.SubIndexOutofRange:
                            str = "-SUBINDEX_OUT_OF_RANGE: Object Dictionary sub-index is invalid.";
                            break;
                        default:
                            str = "-Unknown Error.";
                            break;
                    }
                    MessageBox.Show("ERROR STARTING PROGRAM" + '\r' + '\n' + str, "", MessageBoxButton.OK);
                    FirmwareProgress = 0;
                    return;
                }
                // Passes NodeIDentry as both arguments. The reset's status does not affect the
                // outcome: the text reads Download Complete whatever this call returns.
                ret = ModuleCommunication.NMTReset(NodeIDentry, NodeIDentry);
                FirmwareProgressText = "Download Complete";
                FirmwareProgress = 0;

            }
        }

        /// <summary>
        /// Cancelled is tested first, so a scan stopped by the user reports stopped, not failed.
        /// For a normal finish the text includes the number of found ECUs, for example 3. LogOff
        /// pairs with the LogOn in StartSearch.
        /// </summary>
        private void SearchCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                SearchResultsProgressText = EcuxxxxText.CommScreen_SearchStopped;
            else if (e.Error != null)
                SearchResultsProgressText = EcuxxxxText.CommScreen_SearchFailed;
            else
                SearchResultsProgressText= String.Format(EcuxxxxText.CommScreen_SearchComplete, SearchResults.Count);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            DeviceInfo.LogOff();
        }

        /// <summary>
        /// Clears the results and the selection so that SelectEcu cannot act on an entry from an
        /// earlier scan. The LogOn result is ignored, so the scan starts anyway; SearchForEcus
        /// throws if ModuleCommunication is not connected, and SearchCompleted then reports
        /// failure.
        /// </summary>
        private void StartSearch()
        {
               string message = "";
               SearchResults.Clear();
               SelectedSearchResult = null;
               SearchResultsProgressText = EcuxxxxText.CommScreen_StartingSearch;
               DeviceInfo.LogOn(false, ref message);
               _EcuSearchWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Only raises the cancellation flag. The worker checks it at the start of each address, so
        /// the current address's queries finish first, including up to 127 reads when it is
        /// scanning for a CoDeSys ID.
        /// </summary>
        private void StopSearch()
        {
            SearchResultsProgressText = EcuxxxxText.CommScreen_StoppingSearch;
            _EcuSearchWorker.CancelAsync();
        }

        /// <summary>
        /// Recovers both IDs from the fixed layout built in SearchForEcus: the first three
        /// characters hold the node address and the last three hold the CoDeSys ID, each
        /// right-aligned to width 3.
        /// </summary>
        private void SelectEcu()
        {
            if (SelectedSearchResult != null) {
            // Convert.ToByte accepts the leading spaces from the padding. For "  5 - ... - CoDeSys
            // ID  12" the node ID becomes 5 and the CoDeSys ID becomes 12. Both setters write the
            // new values through to ModuleCommunication.
            NodeIDentry = Convert.ToByte(SelectedSearchResult.FoundName.Substring(0,3));
            CoDeSysIDentry = Convert.ToByte(SelectedSearchResult.FoundName.Substring(SelectedSearchResult.FoundName.Length-3, 3));
            FirePropertyChanged("NodeIDentry");
            FirePropertyChanged("CoDeSysIDentry");
            FirePropertyChanged("CurrentNodeID");
            }

        }

        /// <summary>
        /// Runs on the UI thread for every address reported. Only entries marked FoundEcu are
        /// added, but the progress text is updated each time; for example, at address 64 with two
        /// ECUs found it is formatted with 50 and 2.
        /// </summary>
        private void UpdateSearchResults(object sender, ProgressChangedEventArgs e)
        {
            CommunicationEcuSearchProgressInfo info = e.UserState as CommunicationEcuSearchProgressInfo;
            if (info != null)
            {
                if (info.FoundEcu)
                {
                    SearchResults.Add(info);
                }
                SearchResultsProgressText= String.Format(EcuxxxxText.CommScreen_SearchProgress_0_1, e.ProgressPercentage, SearchResults.Count);
            }
        }

        /// <summary>
        /// Probes addresses 1 to 127 with a read of 0x1000. For each node that answers it reads the
        /// identity entries, works out the CoDeSys ID, maps the manufacturer and model codes to
        /// names from the embedded XML vendor list, and reports a FoundName row. The code and name
        /// variables are declared outside the address loop, so each branch must assign them again
        /// for every address.
        /// </summary>
        private void SearchForEcus(object sender, DoWorkEventArgs e)
        {
            DmcObject.Log.Trace("Search for ECUs background working starting");


            const int dataSize = 9;

            var data = new byte[dataSize];
            int dataLength = 0;

            uint manufactureCode = 0;
            uint modelCode = 0;
            uint serialNumber = 0;
            string sSerialNumber;
            string sManufactureCode = "Unknown";
            string sModelCode = "Unknown";

            uint coDeSysId = 0;
            int ret;
            // When the module is not connected the method throws, the worker ends with an error,
            // and SearchCompleted shows the search-failed text.
            if (ModuleCommunication.IsConnected())
            {

                // A byte counter is safe here because the loop stops at 127, well below the byte
                // limit.
                for (byte adr = 1; adr <= 127; adr++)
                {

                    // This is the only place where cancellation is checked; setting e.Cancel makes
                    // SearchCompleted see Cancelled.
                    if (_EcuSearchWorker.CancellationPending)
                    {
                        DmcObject.Log.Trace("Background worker detected request to stop search");
                        e.Cancel = true;
                        break;
                    }

                    DmcObject.Log.Trace("Searching address {0}", adr);
                    CommunicationEcuSearchProgressInfo info = new CommunicationEcuSearchProgressInfo { TotalAddresses = 127, CurrentAddress = adr, FoundEcu = false };
                    // get report of number entries available for OD index 0x1000 - no data returned but will abort if node does not exist.

                    ret = ModuleCommunication.ReadSDO(adr, 0x1000, 0x00, ref data, ref dataLength);
                    if (ret > 0)            // node responded
                     {
                        // query OD index 0x1018.1 for manufacture code
                        ret = ModuleCommunication.ReadSDO(adr, 0x1018, 0x01, ref data, ref dataLength);
                        // Assembles the code from bytes 0 to 3, keeping only the low 5 bits of
                        // bytes 2 and 3. For example, bytes 0x10, 0x02, 0xFF, 0x80 give 0x10 |
                        // 0x200 | 0x1F0000 | 0 = 0x1F0210. A failed read sets the code to 0, which
                        // skips the vendor lookup below.
                        if (ret > 0) manufactureCode = (uint)(data[0] | (data[1] << 8) | ((data[2] & 0x1f) << 16) | ((data[3] & 0x1f) << 24));
                        else manufactureCode = 0;

                        // query OD index 0x1018.4 for serial number
                        ret = ModuleCommunication.ReadSDO(adr, 0x1018, 4, ref data, ref dataLength);
                        if (ret > 0)
                        {
                            // Reads bytes 0 to 3 in the machine's byte order. A failed read shows
                            // "-" in place of the serial number.
                            serialNumber = BitConverter.ToUInt32(data, 0);
                            sSerialNumber = serialNumber.ToString();
                        }
                        else
                        {
                            sSerialNumber = "-";
                        }
                        // query OD index 0x1018.2 for model code
                        ret = ModuleCommunication.ReadSDO(adr, 0x1018, 0x02, ref data, ref dataLength);
                        // Assembled with the same 5-bit masking as the manufacturer code; it is 0
                        // when the read fails.
                        if (ret > 0) modelCode = (uint)(data[0] | (data[1] << 8) | ((data[2] & 0x1f) << 16) | ((data[3] & 0x1f) << 24));
                        else modelCode = 0;

                        ////////////////////////////////////////////////////
                        //
                        //  Determine the Firmware CoDeSys ID
                        //
                        //      1) Read OD index 0x2150.2.
                        //
                        //      2) If OD index 0x1005 is not available, read 0x2003.1.
                        //
                        //      3) Otherwise look for the ID answering on 0x1025
                        //         by iterating through IDs from 1 to 127.
                        //
                        /////////////////////////////////////////////////////

                        ret = ModuleCommunication.ReadSDO(adr, 0x2150, 0x02, ref data, ref dataLength);
                        // The first source that answers decides the ID: here it is the first data
                        // byte of 0x2150.2.
                        if (ret > 0)
                        {
                            coDeSysId = data[0];
                        }
                        else if (0 >= ModuleCommunication.ReadSDO(adr, 0x1005, 0, ref data, ref dataLength))
                        {
                            ModuleCommunication.ReadSDO(adr, 0x2003, 1, ref data, ref dataLength);
                            coDeSysId = data[0];
                        }
                        else
                        {
                            byte active_id;
                            // Scans IDs 1 to 127 for the first node that answers 0x1025.0, and
                            // that node wins. Every miss sets coDeSysId to adr, so if no node
                            // answers the result is the node's own address. For example, at
                            // address 5 with IDs 1 to 11 silent and 12 answering, the result is
                            // 12.
                            for (active_id = 1; active_id <=127; active_id++)
                            { 
                                SearchResultsProgressText = "Found ECU, checking CoDeSys ID " + active_id.ToString("G") + "/127";
                                ret = ModuleCommunication.ReadSDO(active_id, 0x1025, 0x00, ref data, ref dataLength);
                                if (ret > 0)            // node responded--exit loop
                                {
                                    coDeSysId = active_id;
                                    break;
                                }
                                coDeSysId = adr;
                            }
                        }

                    
                        ////////////////////////////////////////////////////
                        //
                        // Look in the Vendor ID list for a manufacturer name match with
                        // the code read in 0x1018-1.
                        //
                        /////////////////////////////////////////////////////

                        var encoding = Encoding.ASCII;
                        // The vendor list is a string converted to ASCII bytes and read through a
                        // forward-only XmlTextReader. The reader is disposed at the end of this
                        // using block, which also contains the model lookup.
                        using (var reader = new XmlTextReader(new MemoryStream(encoding.GetBytes(
                             J1939_Info.CANVendor_ID))))
                        {
                            // After moving to VendorIDCodes, the loop walks forward node by node
                            // until the first end element. Nodes without a Code attribute give
                            // null, which Convert.ToUInt32 turns into 0; that can never match,
                            // because the loop runs only when manufactureCode is not 0.
                            reader.ReadToFollowing("VendorIDCodes");
                            if (manufactureCode != 0)
                            {

                                while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement))
                                {
                                    string strManufactureCode = reader.GetAttribute("Code");
                                    // A Code attribute that is not valid hexadecimal throws
                                    // FormatException, which ends the whole scan with an error.
                                    uint testManufactureCode = Convert.ToUInt32(strManufactureCode, 16);

                                    if (manufactureCode == testManufactureCode)
                                    {
                                        sManufactureCode = reader.GetAttribute("CompanyName");
                                        break;
                                    }
                                    reader.Read();
                                }
                            }
                            
                        // Resets the name so that a previous address's manufacturer cannot carry
                        // over. The reader is not rewound, so this pass resumes where the first
                        // pass stopped. After a match the reader is still on the matching element,
                        // which matches again at once. After reaching the end element the loop
                        // does not run, so the outcome is the same as the first pass.
                        sManufactureCode = "Unknown";
                        if (manufactureCode != 0)
                        {
                            while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement))
                            {
                                string strManufactureCode = reader.GetAttribute("Code");
                                uint testManufactureCode = Convert.ToUInt32(strManufactureCode, 16);

                                if (manufactureCode == testManufactureCode)
                                {
                                    sManufactureCode = reader.GetAttribute("CompanyName");
                                    break;
                                }
                                reader.Read();
                            }
                        }


                        ////////////////////////////////////////////////////
                        //
                        // Look in the Vendor ID list for a model match --- search for a Model Code
                        // in the vendor models for a match with the code read in 0x1018-2, but only
                        // if the manufacturer is known.
                        //
                        /////////////////////////////////////////////////////


                        sModelCode = "Unknown";
                        // The model lookup runs only when the manufacturer is known.
                        // ReadToFollowing searches forward from the reader's current position, so
                        // it finds VendorModels only if that section comes after the vendor codes.
                        if (sManufactureCode != "Unknown")
                        {
                            reader.ReadToFollowing("VendorModels");
                            reader.Read();
                            while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement))
                            {
                                // An entry matches only when its CompanyName equals the name found
                                // above and its hexadecimal Code equals modelCode; the first such
                                // entry's Description is used. For example, with name X and
                                // modelCode 0x10, the first entry with CompanyName X and Code "10"
                                // is taken.
                                if (sManufactureCode == Convert.ToString(reader.GetAttribute("CompanyName")))
                                {
                                    string strModelCode = reader.GetAttribute("Code");
                                    uint testModelCode = Convert.ToUInt32(strModelCode, 16);
                                    if (modelCode == testModelCode)
                                    {
                                        sModelCode = reader.GetAttribute("Description");
                                        break;
                                    }
                                    reader.Read();
                                }
                                else reader.Read();
                            }
                        }

                        }


                        // Both IDs are padded to width 3 because SelectEcu reads the first and
                        // last three characters. Address 5 with CoDeSys ID 12 gives "  5 - ... -
                        // CoDeSys ID  12", so this layout and SelectEcu must change together.
                        info.FoundName = string.Format("{0,3}",adr) + " - " + sManufactureCode + " - M/N " + sModelCode + " - S/N " + sSerialNumber
                            + " - CoDeSys ID " + string.Format("{0,3}", coDeSysId);
                        info.FoundEcu = true;
                    }
                    // Uses integer percent: address 1 gives 0, 64 gives 50 and 127 gives 100.
                    // Every address is reported, found or not, so the progress text keeps moving.
                    _EcuSearchWorker.ReportProgress(100 * adr / 127, info);
                  }
                DmcObject.Log.Trace("Search process completed or stopped.");
            }
            else
            {
                DmcObject.Log.Error("Failed to enable CAN module");
                throw new Exception(EcuxxxxText.CommunicationViewModel_Failed_to_enable_CAN_module);
            }
        }
        /// <summary>
        /// The LogOn result is ignored. ExecuteNodeChange throws when the module is not connected,
        /// and the completion handler then leaves the IDs unchanged.
        /// </summary>
        private void ChangeNodeID()
        {
               string message = "";
               DeviceInfo.LogOn(false, ref message);
               _ChangeNodeWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Raised once, and only after the new ID has been verified. It refreshes the bindings
        /// only; the IDs themselves are updated later in ChangeNodeIDCompleted.
        /// </summary>
        private void ChangeNodeIDProgress(object sender, ProgressChangedEventArgs e)
        {
            FirePropertyChanged("NodeIDentry");
            FirePropertyChanged("CoDeSysIDentry");
            FirePropertyChanged("CurrentNodeID");
        }
        /// <summary>
        /// e.Error is tested before e.Result because reading Result throws when the worker ended
        /// with an exception. e.Result is set only after a verified change, so every other path
        /// leaves it null and the IDs unchanged.
        /// </summary>
        private void ChangeNodeIDCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _ChangeNodeWorker.CancelAsync();
            DeviceInfo.LogOff();
            if (e.Error == null && e.Result is ECU_Type)
            {
                ECU_Type ecu_type = (ECU_Type)e.Result;
                // With the CAN ID selected, NodeIDentry takes the new value, and for a 4G ECU
                // CoDeSysIDentry does too. For example, a 4G ECU with a new ID of 20 ends with
                // both at 20, while a C167 ECU changes only the node ID. With the CoDeSys ID
                // selected, only CoDeSysIDentry changes.
                if (0 == ChangeIDSelect)
                { 
                    NodeIDentry = NewNodeID;
                    if (ECU_Type._4G_Type == ecu_type)
                    { 
                        CoDeSysIDentry = NewNodeID;
                    }
                }
                else
                {
                    CoDeSysIDentry = NewNodeID;
                }
            }
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// Reads the ID stored in the ECU, writes the new one, sends a second write to 0x1010.1,
        /// resets the node and reads back from the ECU to verify. e.Result and the progress signal
        /// are set only at the end of that chain; every earlier failure leaves them unset and shows
        /// a message.
        /// </summary>
        private void ExecuteNodeChange(object sender, DoWorkEventArgs e)
        {
            int Index = 0;
            int Subindex = 0; ;
            byte[] DATA = new byte[9];
            int dataLength = 0;
            int ret = 0;
            int foundNodeId = 0;
            ECU_Type ecu_type = ECU_Type.None;

            if (ModuleCommunication.IsConnected())
            {
                //
                //      For 4G ECU types we use 0x2003 as the Flash ID which is
                //      set at 1.  An abort at this Index means this is a C167 ECU so we
                //      use the legacy OD 2150 as the Flash ID.
                //
                //      For C167 ECUs, 0x2003 will abort (NOT a communications failure) and
                //      0x2150 is needed.



                ChangeIDmessage = "Please Wait...";


                Index = 0x2003;                   //  Flash Module ID
                Subindex = 1;
                // foundNodeId holds the ReadSDO status, not an ID; the stored ID is read later
                // from DATA[0]. Status 1 marks a 4G ECU and an abort marks a C167. Any other
                // status of 0 or below stops with an error. Status 2 matches no branch, so
                // ecu_type stays None and the method carries on with DATA[0].
                foundNodeId = ModuleCommunication.ReadSDO(NodeIDentry, Index, Subindex, ref DATA, ref dataLength);

                if (foundNodeId == 1)
                {
                    ecu_type = ECU_Type._4G_Type;
                }

                else if (foundNodeId == (int)Result.AbortCondition)
                {
                    ecu_type = ECU_Type.C167_Type;
                    Index = 0x2150;
                    // For a C167 this sub-index is 10 for the CAN ID or 2 for the CoDeSys ID; for
                    // a 4G ECU the index and sub-index stay 0x2003 and 1 whichever ID is selected.
                    // The same pair is used again for the write and for the verify read.
                    if (ChangeIDSelect == 0) Subindex = 10;
                    else Subindex = 2;

                    foundNodeId = ModuleCommunication.ReadSDO(NodeIDentry, Index, Subindex, ref DATA, ref dataLength);
                }
                else if (foundNodeId <= 0)
                {
                    string str = null;
                    switch (foundNodeId)
                    {
                        case (int)Result.ErrorCondition:
                            str = "-ERROR_CONDITION: Data length was wrong or there was a CAN bus error.";
                            break;
                        case (int)Result.IncorrectResponse:
                            str = "-INCORRECT_REPONSE: Recieving CAN device did not respond as expected.";
                            break;
                        case (int)Result.IndexOutofRange:
                            str = "-INDEX_OUT_OF_RANGE: Object Dictionary index is invalid.";
                            break;
                        case (int)Result.NodeOutofRange:
                            str = "-NODE_OUT_OF_RANGE: CANOpen Node ID is invalid.";
                            break;
                        case (int)Result.RequestTimeout:
                            str = "-REQUEST_TIMEOUT: Recieving device did not respond in time.";
                            break;
                        case (int)Result.SubIndexOutofRange:
                            str = "-SUBINDEX_OUT_OF_RANGE: Object Dictionary sub-index is invalid.";
                            break;
                        case (int)Result.AbortCondition:
                            str = "-RECEIVED_ABORT: OD 2003 and 2150 not supported.";
                            break;
                        default:
                            str = "-Unknown Error.";
                            break;
                    }
                    MessageBox.Show("ERROR WHILE READING NODE ID" + '\r' + '\n' + str, "", MessageBoxButton.OK);
                    ChangeIDmessage = "Error: Unable to Read Current Node ID";
                    return;
                }



                // FoundNodeId, with a capital F, is the stored ID from the first data byte; it is
                // separate from the foundNodeId status above.
                int FoundNodeId = DATA[0];
                // We found an ECU -- we are done with setup if the new node is the same as the
                // current node


                if (FoundNodeId == NewNodeID)
                {
                    ChangeIDmessage = "The Node ID stored in Flash is already set to " + Convert.ToString(NewNodeID);
                }

                else if ((FoundNodeId != ModuleCommunication.CanNodeId) && (ChangeIDSelect == 0))
                {
                    ChangeIDmessage = "ECU CAN Node Id is set by application";
                }

                else
                {
                    // We know that the new NODE is different than the current node.
                    // Store the new node id, then commit the change.

                    {

                        DATA[0] = Convert.ToByte(NewNodeID);

                        dataLength = 2;
                        // The write goes to the node's current address, NodeIDentry, at the index
                        // and sub-index chosen during the probe.
                        ret = ModuleCommunication.WriteSDO(NodeIDentry, Index, Subindex, DATA, dataLength);
                        if (ret < 0)
                        {
                            string str = null;
                            switch (ret)
                            {
                                case (int)Result.ErrorCondition:
                                    str = "-ERROR_CONDITION: Data length was wrong or there was a CAN bus error.";
                                    break;
                                case (int)Result.IncorrectResponse:
                                    str = "-INCORRECT_REPONSE: Recieving CAN device did not respond as expected.";
                                    break;
                                case (int)Result.IndexOutofRange:
                                    str = "-INDEX_OUT_OF_RANGE: Object Dictionary index is invalid.";
                                    break;
                                case (int)Result.NodeOutofRange:
                                    str = "-NODE_OUT_OF_RANGE: CANOpen Node ID is invalid.";
                                    break;
                                case (int)Result.RequestTimeout:
                                    str = "-REQUEST_TIMEOUT: Recieving device did not respond in time.";
                                    break;
                                case (int)Result.SubIndexOutofRange:
                                    str = "-SUBINDEX_OUT_OF_RANGE: Object Dictionary sub-index is invalid.";
                                    break;
                                default:
                                    str = "-Unknown Error.";
                                    break;
                            }
                            MessageBox.Show("ERROR WHILE WRITING NODE NEW ID" + '\r' + '\n' + str, "", MessageBoxButton.OK);
                            ChangeIDmessage = "Error: Unable to write new Node ID";
                            return;
                        }
                        else
                        {

                            ///////////////////////////////////////////////
                            //
                            //  Commit new node ID
                            //
                            //////////////////////////////////////////////


                            Thread.Sleep(1000);   // Wait 1 sec

                            // One-second pause after the write, then the 4-byte value is sent to
                            // 0x1010.1 at the same node. If that write fails, the method reports
                            // it and ends without a result.
                            Array.Copy(BitConverter.GetBytes((UInt32)0x65766173), DATA, 4);  // "save"

                            dataLength = 4;
                            ret = ModuleCommunication.WriteSDO(NodeIDentry, 0x1010, 1, DATA, dataLength);


                            if (ret < 0)
                            {
                                string str = null;
                                switch (ret)
                                {
                                    case (int)Result.ErrorCondition:
                                        str = "-ERROR_CONDITION: Data length was wrong or there was a CAN bus error.";
                                        break;
                                    case (int)Result.IncorrectResponse:
                                        str = "-INCORRECT_REPONSE: Recieving CAN device did not respond as expected.";
                                        break;
                                    case (int)Result.IndexOutofRange:
                                        str = "-INDEX_OUT_OF_RANGE: Object Dictionary index is invalid.";
                                        break;
                                    case (int)Result.NodeOutofRange:
                                        str = "-NODE_OUT_OF_RANGE: CANOpen Node ID is invalid.";
                                        break;
                                    case (int)Result.RequestTimeout:
                                        str = "-REQUEST_TIMEOUT: Recieving device did not respond in time.";
                                        break;
                                    case (int)Result.SubIndexOutofRange:
                                        str = "-SUBINDEX_OUT_OF_RANGE: Object Dictionary sub-index is invalid.";
                                        break;
                                    default:
                                        str = "-Unknown Error.";
                                        break;
                                }
                                MessageBox.Show("ERROR WHILE COMMITTING NEW NODE ID" + '\r' + '\n' + str, "", MessageBoxButton.OK);
                                ChangeIDmessage = "Error: Unable to commit new Node ID";
                            }
                            else
                            {
                                ///////////////////////////////////////////////////
                                //
                                //      Reset bus
                                //
                                /////////////////////////////////////////////////

                                ret = ModuleCommunication.NMTReset((byte)NewNodeID, NodeIDentry);

                                Thread.Sleep(4000);            // wait for the ECU to restart

                                /////////////////////////////////////////////////////////
                                //
                                //      Read back from the ECU to verify that the new
                                //      node ID went through.
                                //
                                ////////////////////////////////////////////////////////

                                if (ECU_Type._4G_Type == ecu_type)
                                {
                                    if (ChangeIDSelect == 0) {

                                        ret = ModuleCommunication.ReadSDO((byte)NewNodeID, Index, Subindex, 100, ref DATA, ref dataLength);
                                    }
                                    else
                                    {
                                        ret = ModuleCommunication.ReadSDO(NewNodeID, 0x1025, 0, 100, ref DATA, ref dataLength);
                                   }
                                }
                                else
                                {
                                    if (ChangeIDSelect == 0)
                                    {
                                        ret = ModuleCommunication.ReadSDO((byte)NewNodeID, Index, Subindex, 100, ref DATA, ref dataLength);
                                    }
                                    else
                                    {
                                        // A C167 CoDeSys change is checked at the unchanged node
                                        // address by comparing the value read back. For example, a
                                        // target of 12 with 7 read back is forced to
                                        // IncorrectResponse so the shared error text reports it.
                                        ret = ModuleCommunication.ReadSDO(NodeIDentry, Index, Subindex, 100, ref DATA, ref dataLength);
                                        if (DATA[0] != NewNodeID)
                                        {
                                            ret = (int)Result.IncorrectResponse;
                                        }
                                    }
                                }

                                ///////////////////////////////////////////
                                //
                                //   FOUND NEW NODE -- 
                                //
                                //////////////////////////////////////////


                                if (ret <= 0)
                                {
                                    string str = null;
                                    switch (ret)
                                    {
                                        case (int)Result.ErrorCondition:
                                            str = "-ERROR_CONDITION: Data length was wrong or there was a CAN bus error.";
                                            break;
                                        case (int)Result.IncorrectResponse:
                                            str = "-INCORRECT_REPONSE: Recieving CAN device did not respond as expected.";
                                            break;
                                        case (int)Result.IndexOutofRange:
                                            str = "-INDEX_OUT_OF_RANGE: Object Dictionary index is invalid.";
                                            break;
                                        case (int)Result.NodeOutofRange:
                                            str = "-NODE_OUT_OF_RANGE: CANOpen Node ID is invalid.";
                                            break;
                                        case (int)Result.RequestTimeout:
                                            str = "-REQUEST_TIMEOUT: ID may be controlled by application.";
                                            break;
                                        case (int)Result.SubIndexOutofRange:
                                            str = "-SUBINDEX_OUT_OF_RANGE: Object Dictionary sub-index is invalid.";
                                            break;
                                        default:
                                            str = "-Unknown Error.";
                                            break;
                                    }
                                    MessageBox.Show("ERROR WHILE VERIFYING NEW NODE ID" + '\r' + '\n' + str, "", MessageBoxButton.OK);
                                    ChangeIDmessage = "New Node not found";
                                }
                                else if (ret > 0)
                                {
                                    // locate it successfully
                                    ChangeIDmessage = "Change complete, new node responded";
                                    // e.Result carries the ECU type to ChangeNodeIDCompleted, and
                                    // ReportProgress raises the binding refresh.
                                    e.Result = ecu_type;
                                    _ChangeNodeWorker.ReportProgress(0);
                                }
                            }
                        }
                    }
                }

            }
            else
            {
                // The exception becomes e.Error, so ChangeNodeIDCompleted skips the ID update.
                ChangeIDmessage = "Failed to enable CAN module";
                DmcObject.Log.Error("Failed to enable CAN module");
                throw new Exception(EcuxxxxText.CommunicationViewModel_Failed_to_enable_CAN_module);
            }
        }

        /// <summary>
        /// Resets the bar, queries command states again and logs off before showing the failure
        /// box, which appears only if EraseParameters set EraseFailed.
        /// </summary>
        private void EraseParametersCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            EraseProgress = 0;
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            DeviceInfo.LogOff();
            if (EraseFailed)
            {
                MessageBox.Show("Erase failed.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Starts the worker only when LogOn succeeds; otherwise nothing happens and no message is
        /// shown. The communication and application erases start their workers whatever LogOn
        /// returns.
        /// </summary>
        private void StartEraseParameters()
        {
            string message = "";
            if (DeviceInfo.LogOn(false, ref message))
            {
                _EraseParameterWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Sends a fixed 34-step frame sequence through writeStd. The state codes are 0 for
        /// running, -1 for a failed write, -2 for a missing response and -3 for a blocked model.
        /// The loop stops at the first step after state leaves 0, and the final state picks the
        /// status text.
        /// </summary>
        private void EraseParameters(object sender, DoWorkEventArgs e)
        {
            byte[] data = new byte[8];
            int dataLength = 0;
            int msgId = 0;
            int ret = 0;
            EraseProgress = 0;
            int state = 0;
            int _eraseState = 1;
            EraseProgressText = "Erasing Parameters";
            EraseFailed = false;
            // Declining returns before any bus traffic. The completion handler still runs and logs
            // off, and shows nothing because EraseFailed was cleared just above.
            if (MessageBox.Show("Erase parameters?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                DmcObject.Log.Trace("Erase cancelled by user");
                return;
            }

            if (this.ModuleCommunication.IsConnected())
            {
                // If the 0x1018.2 read fails the erase goes ahead; if it succeeds, either of the
                // two listed 4-byte model values blocks it with state -3. EraseApplication treats
                // the same two values as its XC22 path.
                ret = ModuleCommunication.ReadSDO(NodeIDentry, 0x1018, 0x02, ref data, ref dataLength);
                if (ret > 0)
                {
                    if ((data[0] == 0x16) && (data[1] == 0x0E) && (data[2] == 0x00) && (data[3] == 0x00)
                         || (data[0] == 0x29) && (data[1] == 0x03) && (data[2] == 0x00) && (data[3] == 0x00))
                         {
                        MessageBox.Show("Erase not available for this ECU model", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        state = -3;
                    }
                }
                // The state is checked only at the top of each step, so a step that fails still
                // completes its response wait and its 50 ms pause.
                while (0 == state && _eraseState <= 34)
                {
                    switch (_eraseState)
                    {
                        // **************** Reset Device ********************
                        case 1:
                            // Steps 1, 2, 8, 14 and 20 send on ID 0x000, and the frames of steps
                            // 2, 8, 14 and 20 carry NodeIDentry in byte 1 so they address the
                            // selected node.
                            dataLength = 2;
                            data = new byte[8] { 0x02, 0, 0, 0, 0, 0, 0, 0 };
                            msgId = 0x000;
                            break;
                        case 2:
                        case 8:
                        case 14:
                        case 20:
                            data = new byte[8] { 0x81, NodeIDentry, 0, 0, 0, 0, 0, 0 };
                            dataLength = 2;
                            msgId = 0x000;
                            break;
                        // *************** Enter Programming Mode *******
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                            // This same 4-byte frame on 0x4F1 is repeated for nineteen steps
                            // between the 0x000 frames. Only step 24 of this group waits for a
                            // reply.
                            data = new byte[8] { 0xC0, 0x01, 0x2A, 0x41, 0x00, 0x00, 0x00, 0x00 };
                            dataLength = 4;
                            msgId = 0x4F1;
                            break;
                        case 25:
                            // Steps 25 to 34 each send a different frame on 0x4F1 and raise the
                            // bar by 10, from 10 at step 25 to 100 at step 34.
                            EraseProgress = 10;
                            data = new byte[8] { 0xA1, 0, 0, 0, 0, 0, 0, 0 };
                            dataLength = 1;
                            msgId = 0x4F1;
                            break;
                        case 26:
                            EraseProgress = 20;
                            data = new byte[8] { 0x81, 0, 0, 0, 0, 0, 0, 0 };
                            dataLength = 1;
                            msgId = 0x4F1;
                            break;
                        case 27:
                            EraseProgress = 30;
                            data = new byte[8] { 0x01, 0x0D, 0, 0, 0, 0, 0, 0 };
                            dataLength = 2;
                            msgId = 0x4F1;
                            break;
                        case 28:
                            EraseProgress = 40;
                            data = new byte[8] { 0x21, 0x05, 0x06, 0, 0, 0, 0, 0 };
                            dataLength = 3;
                            msgId = 0x4F1;
                            break;
                        case 29:
                            EraseProgress = 50;
                            data = new byte[8] { 0x01, 0x01, 0, 0, 0, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        case 30:
                            EraseProgress = 60;
                            data = new byte[8] { 0x21, 0x05, 0x07, 0, 0, 0, 0, 0 };
                            dataLength = 3;
                            msgId = 0x4F1;
                            break;
                        case 31:
                            EraseProgress = 70;
                            data = new byte[8] { 0x01, 0x01, 0, 0, 0x83, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        case 32:
                            EraseProgress = 80;
                            data = new byte[8] { 0x21,0x04,0xFF,0xFF,0,0,0,0};
                            dataLength = 4;
                            msgId = 0x4F1;
                            break;
                        case 33:
                            EraseProgress = 90;
                            data = new byte[8] { 0x01, 0x01, 0x02, 0, 0x83, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        case 34:
                            EraseProgress = 100;
                            data = new byte[8] { 0x21, 0, 0, 0, 0, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        default:
                            state = -3;
                            break;
                    }
                    // A failed write sets -1, but the response wait below still runs in the same
                    // step.
                    if (this.ModuleCommunication.writeStd(msgId, ref data, dataLength) == false) state = -1;

                    // Steps 24 to 33 wait up to about a second for any frame on 0x4F0, whose
                    // content is not examined; step 34 is not awaited. If both the write and the
                    // wait fail in one step, -2 overwrites -1, so the text reports no response.
                    if (_eraseState >= 24 && _eraseState <= 33) if (ReadResponse(0x4F0, 1000) == false) state = -2;
                    _eraseState++;

                    // Fixed 50 ms between steps, so even with instant replies the 34 steps take at
                    // least 1.7 seconds.
                    Thread.Sleep(50);
                }
                // Every outcome resets the bar to 0; the two bus failures add their cause on a
                // second line.
                if (state == -1)
                {
                    EraseProgressText = "Erasing Parameters Failed:" + 
                                                Convert.ToChar(13) + Convert.ToChar(10) + "Write to ECU Failed";
                    EraseFailed = true;
                    EraseProgress = 0;
                }
                else if (state == -2)
                {                   

                    EraseProgressText = "Erasing Parameters Failed:" + 
                                                Convert.ToChar(13) + Convert.ToChar(10) + "ECU failed to respond";
                    EraseFailed = true;
                    EraseProgress = 0;
                }
                else if (state == -3)
                {
                    EraseProgressText = "Erasing Parameters Failed:";
                    EraseFailed = true;
                    EraseProgress = 0;
                }
                else
                {
                    EraseProgressText = "Parameters Erased";
                    EraseProgress = 0;
                }
            }
            else
            {
               // EraseProgress is not cleared here, but the completion handler resets it.
               EraseProgressText = "Erasing Parameters Failed:" + 
                                            Convert.ToChar(13) + Convert.ToChar(10) + "ECU failed to respond";
                EraseFailed = true;
            }
        }

        /// <summary>
        /// Shows the failure box before resetting the bar and logging off, the reverse of the order
        /// used by the parameter erase.
        /// </summary>
        private void EraseCommunicationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (EraseFailed)
            {
                MessageBox.Show("Erase failed.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            EraseProgress = 0;
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            DeviceInfo.LogOff();
        }

        /// <summary>
        /// Starts the worker even when LogOn fails; the worker's IsConnected check then decides.
        /// </summary>
        private void StartEraseCommunication()
        {
            string message = "";
            DeviceInfo.LogOn(false, ref message);
            _EraseCommunicationWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Same structure as EraseParameters but with 33 steps. Steps 1 to 27 are identical; from
        /// step 28 the frames differ, and the bar goes from 80 straight to 100 on the last step.
        /// </summary>
        private void EraseCommunication(object sender, DoWorkEventArgs e)
        {
            byte[] data = new byte[8];
            int dataLength = 0;
            int msgId = 0;
            int ret = 0;
            EraseProgress = 0;
            int state = 0;
            int _eraseState = 1;
            EraseProgressText = "Erasing Communication";
            EraseFailed = false;
            if (MessageBox.Show("Erase communication?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                DmcObject.Log.Trace("Erase cancelled by user");
                return;
            }

            if (this.ModuleCommunication.IsConnected())
            {

                /////////////////////////////////////////////////
                //
                // Erase is not available for some ECU models.
                //
                ////////////////////////////////////////////////

                ret = ModuleCommunication.ReadSDO(NodeIDentry, 0x1018, 0x02, ref data, ref dataLength);
                if (ret > 0)
                {
                    if ((data[0] == 0x16) && (data[1] == 0x0E) && (data[2] == 0x00) && (data[3] == 0x00)
                         || (data[0] == 0x29) && (data[1] == 0x03) && (data[2] == 0x00) && (data[3] == 0x00))
                    {
                        MessageBox.Show("Erase not available for this ECU model", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                        state = -3;
                    }
                }
                while (0 == state && _eraseState <= 33)
                {
                    switch (_eraseState)
                    {
                        // **************** Reset Device ********************
                        case 1:
                            dataLength = 2;
                            data = new byte[8] { 0x02, 0, 0, 0, 0, 0, 0, 0 };
                            msgId = 0x000;
                            break;
                        case 2:
                        case 8:
                        case 14:
                        case 20:
                            data = new byte[8] { 0x81, NodeIDentry, 0, 0, 0, 0, 0, 0 };
                            dataLength = 2;
                            msgId = 0x000;
                            break;
                        // *************** Enter Programming Mode *******
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                            data = new byte[8] { 0xC0, 0x01, 0x2A, 0x41, 0x00, 0x00, 0x00, 0x00 };
                            dataLength = 4;
                            msgId = 0x4F1;
                            break;
                        case 25:
                            EraseProgress = 10;
                            data = new byte[8] { 0xA1, 0, 0, 0, 0, 0, 0, 0 };
                            dataLength = 1;
                            msgId = 0x4F1;
                            break;
                        case 26:
                            EraseProgress = 20;
                            data = new byte[8] { 0x81, 0, 0, 0, 0, 0, 0, 0 };
                            dataLength = 1;
                            msgId = 0x4F1;
                            break;
                        case 27:
                            EraseProgress = 30;
                            data = new byte[8] { 0x01, 0x0D, 0, 0, 0, 0, 0, 0 };
                            dataLength = 2;
                            msgId = 0x4F1;
                            break;
                        case 28:
                            EraseProgress = 40;
                            // This is the first frame that differs from the parameter erase
                            // sequence.
                            data = new byte[8] { 0x21, 0x05, 0x08, 0, 0, 0, 0, 0 };
                            dataLength = 3;
                            msgId = 0x4F1;
                            break;
                        case 29:
                            EraseProgress = 50;
                            data = new byte[8] { 0x01, 0x01, 0, 0, 0, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        case 30:
                            EraseProgress = 60;
                            data = new byte[8] { 0x21, 0x01, 0x00, 0x00, 0x85, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        case 31:
                            EraseProgress = 70;
                            data = new byte[8] { 0x01, 0x04, 0xFF, 0xFF, 0,0,0,0};
                            dataLength = 4;
                            msgId = 0x4F1;
                            break;
                        case 32:
                            EraseProgress = 80;
                            data = new byte[8] { 0x21, 0x01, 0x02, 0x00, 0x85, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        case 33:
                            EraseProgress = 100;
                            data = new byte[8] { 0x01, 0, 0, 0, 0, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        default:
                            state = -3;
                            break;
                    }
                    if (this.ModuleCommunication.writeStd(msgId, ref data, dataLength) == false) state = -1;

                    // Waits after steps 24 to 32, so the final step 33 is not awaited.
                    if (_eraseState >= 24 && _eraseState <= 32) if (ReadResponse(0x4F0, 1000) == false) state = -2;
                    _eraseState++;

                    Thread.Sleep(50);
                }
                if (state == -1)
                {
                    EraseProgressText = "Erasing Communication Failed:" + 
                                                Convert.ToChar(13) + Convert.ToChar(10) + "Write to ECU Failed";
                    EraseFailed = true;
                    EraseProgress = 0;
                }
                else if (state == -2)
                {                   

                    EraseProgressText = "Erasing Communication Failed:" + 
                                                Convert.ToChar(13) + Convert.ToChar(10) + "ECU failed to respond";
                    EraseFailed = true;
                    EraseProgress = 0;
                }
                else if (state == -3)
                {
                    EraseProgressText = "Erasing Communication Failed:";
                    EraseFailed = true;
                    EraseProgress = 0;
                }
                else
                {
                    EraseProgressText = "Communication Erased";
                    EraseProgress = 0;
                }
            }
            else
            {
               EraseProgressText = "Erasing Communication Failed:" + 
                                            Convert.ToChar(13) + Convert.ToChar(10) + "ECU failed to respond";
                EraseFailed = true;
            }
        }

        /// <summary>
        /// Same order as the communication erase: failure box first, then reset and LogOff.
        /// </summary>
        private void EraseApplicationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (EraseFailed)
            {
                MessageBox.Show("Erase failed.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            EraseProgress = 0;
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            DeviceInfo.LogOff();
        }
        /// <summary>
        /// Like the communication erase, this starts the worker whatever LogOn returns.
        /// </summary>
        private void StartEraseApplication()
        {
            string message = "";
            DeviceInfo.LogOn(false, ref message);
            _EraseApplicationWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Chooses the erase method by model: the two 0x1018.2 values that block the other erases
        /// select the XC22 command here. A failed read or any other model uses the C167 frame
        /// sequence.
        /// </summary>
        private void EraseApplication(object sender, DoWorkEventArgs e)
        {
            byte[] data = new byte[8];
            int dataLength = 0;
            EraseProgress = 0;
            int state = 0;
            int ret;
            EraseProgressText = "Erasing Application";
            EraseFailed = false;

            if (MessageBox.Show("Erase application?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) 
                                                                                               != MessageBoxResult.Yes)
            {
                DmcObject.Log.Trace("Erase cancelled by user");
                return;
            }
    
                if (ModuleCommunication.IsConnected())
                {
                    ret = ModuleCommunication.ReadSDO(NodeIDentry, 0x1018, 0x02, ref data, ref dataLength);
                    if (ret > 0 && ((data[0] == 0x16) && (data[1] == 0x0E) && (data[2] == 0x00) && (data[3] == 0x00) 
                          || (data[0] == 0x29) && (data[1] == 0x03) && (data[2] == 0x00) && (data[3] == 0x00)))
                    {
                        // Returns the WriteSDO status, so the text follows the Result codes:
                        // NodeOutofRange (-1) shows the write-failed text, IndexOutofRange (-2)
                        // shows the no-response text, other negatives such as RequestTimeout (-4)
                        // get the plain failure text, and 0, 1 or 2 count as erased.
                        state = XC22_EraseApplication();
                    }
                    else
                    {
                        // Returns 0 on success, or -1 or -2 from the frame loop.
                        state = C167_EraseApplication();
                    }
                   if (state == -1)
                   {
                    EraseProgressText = "Erasing Application Failed:" +
                                              Convert.ToChar(13) + Convert.ToChar(10) + "Write to ECU Failed";
                    EraseFailed = true;
                    EraseProgress = 0;
                   }
                   else if (state == -2)
                   {

                       EraseProgressText = "Erasing Application Failed:" +
                                                   Convert.ToChar(13) + Convert.ToChar(10) + "ECU failed to respond";
                       EraseFailed = true;
                       EraseProgress = 0;
                   }
                   else if (state < 0)
                   {
                       EraseProgressText = "Erasing Application Failed:";
                       EraseFailed = true;
                       EraseProgress = 0;
                   }
                   else
                   {
                       EraseProgressText = "Application Erased";
                       EraseProgress = 0;
                   }
                }
                else
                {
                   EraseProgressText = "Erasing Application Failed:" +
                                                Convert.ToChar(13) + Convert.ToChar(10) + "ECU failed to respond";
                    EraseFailed = true;
                }
        }

        /// <summary>
        /// Same 34-step layout, timing and response waits as EraseParameters; only the frames of
        /// steps 28, 30, 31 and 33 differ. It returns the final state and leaves the bar at its
        /// last value for the caller to reset.
        /// </summary>
        private int C167_EraseApplication()
        {
            byte[] data = new byte[8];
            int dataLength = 0;
            int msgId = 0;
            EraseProgress = 0;
            int state = 0;
            int _eraseState = 1;

                while (0 == state && _eraseState <= 34)
                {
                    switch (_eraseState)
                    {
                        // **************** Reset Device ********************
                        case 1:
                            dataLength = 2;
                            data = new byte[8] { 0x02, 0, 0, 0, 0, 0, 0, 0 };
                            msgId = 0x000;
                            break;
                        case 2:
                        case 8:
                        case 14:
                        case 20:
                            data = new byte[8] { 0x81, NodeIDentry, 0, 0, 0, 0, 0, 0 };
                            dataLength = 2;
                            msgId = 0x000;
                            break;
                        // *************** Enter Programming Mode *******
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                        case 21:
                        case 22:
                        case 23:
                        case 24:
                            data = new byte[8] { 0xC0, 0x01, 0x2A, 0x41, 0x00, 0x00, 0x00, 0x00 };
                            dataLength = 4;
                            msgId = 0x4F1;
                            break;
                        case 25:
                            EraseProgress = 10;
                            data = new byte[8] { 0xA1, 0, 0, 0, 0, 0, 0, 0 };
                            dataLength = 1;
                            msgId = 0x4F1;
                            break;
                        case 26:
                            EraseProgress = 20;
                            data = new byte[8] { 0x81, 0, 0, 0, 0, 0, 0, 0 };
                            dataLength = 1;
                            msgId = 0x4F1;
                            break;
                        case 27:
                            EraseProgress = 30;
                            data = new byte[8] { 0x01, 0x0D, 0, 0, 0, 0, 0, 0 };
                            dataLength = 2;
                            msgId = 0x4F1;
                            break;
                        case 28:
                            EraseProgress = 40;
                            data = new byte[8] { 0x21, 0x05, 0x09, 0, 0, 0, 0, 0 };
                            dataLength = 3;
                            msgId = 0x4F1;
                            break;
                        case 29:
                            EraseProgress = 50;
                            data = new byte[8] { 0x01, 0x01, 0, 0, 0, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        case 30:
                            EraseProgress = 60;
                            data = new byte[8] { 0x21, 0x05, 0x0A, 0, 0, 0, 0, 0 };
                            dataLength = 3;
                            msgId = 0x4F1;
                            break;
                        case 31:
                            EraseProgress = 70;
                            data = new byte[8] { 0x01, 0x01, 0x00, 0x00, 0x86, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        case 32:
                            EraseProgress = 80;
                            data = new byte[8] { 0x21,0x04,0xFF,0xFF,0,0,0,0};
                            dataLength = 4;
                            msgId = 0x4F1;
                            break;
                        case 33:
                            EraseProgress = 90;
                            data = new byte[8] { 0x01, 0x01, 0x02, 0x00, 0x86, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        case 34:
                            EraseProgress = 100;
                            data = new byte[8] { 0x21, 0, 0, 0, 0, 0, 0, 0 };
                            dataLength = 5;
                            msgId = 0x4F1;
                            break;
                        default:
                            state = -3;
                            break;
                    }
                    if (this.ModuleCommunication.writeStd(msgId, ref data, dataLength) == false) state = -1;

                    if (_eraseState >= 24 && _eraseState <= 33) if (ReadResponse(0x4F0, 1000) == false) state = -2;
                    _eraseState++;

                    Thread.Sleep(50);
                }
            return state;
        }

        /// <summary>
        /// A single 12-byte SDO write to 0x1025.1 at CoDeSysIDentry: five fixed bytes followed by
        /// ASCII text. The bar jumps to 100 whatever the write returns, and the caller maps the
        /// status.
        /// </summary>
        private int XC22_EraseApplication()
        {
            int state = 0;
            byte[] data = new byte[12];
              

            data = new byte[12] { 0x92,0x00,0x00,0x00,0x00,
                                  0x6B,0x69,0x6C,0x6C,         // kill
                                0x61,0x70,0x70};               // app


            state = this.ModuleCommunication.WriteSDO(CoDeSysIDentry, 0x1025, 1, data, 12);

            EraseProgress = 100;

            Thread.Sleep(50);
            
            return state;
        }
        /// <summary>
        /// Polls readStd for msgId until it returns 1, sleeping 10 ms per miss; the frame content
        /// is discarded. With a timeout of 1000 it gives up after 101 failed polls, when the
        /// counted time reaches 1010. The time spent inside readStd itself is not counted.
        /// </summary>
        private bool ReadResponse(int msgId, int timeOut)
        {
            byte[] frame = new byte[8];
            int dataLen = 0;
            int time = 0;
            while (this.ModuleCommunication.readStd(msgId, ref frame, ref dataLen, 0xFFF) != 1)
            {
                Thread.Sleep(10);
                time += 10;
                if (time > timeOut) return false;
            }
            return true;
        }

    }
}
