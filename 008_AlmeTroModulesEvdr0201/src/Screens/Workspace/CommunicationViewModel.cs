/*
 * Drives the device communication screen: a background scan of J1939 addresses 1 to 240, choosing
 * a found device as the target address, and a firmware download from a chosen file. Each job runs
 * on its own BackgroundWorker. Its DoWork handler talks to the bus, while its ProgressChanged and
 * RunWorkerCompleted handlers update the bound properties and SearchResults. Both jobs log on
 * through DeviceInfo before starting and log off in their completion handlers. Start, select and
 * download are enabled only while DeviceInfo.Offline is true, and completion calls
 * CommandManager.InvalidateRequerySuggested so the enabled state of every command is rechecked.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using DmcLib.Events;
using DmcLib.Logging;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Evdr0201.Device;
using AlmeTro.Modules.Evdr0201.Enums;
using AlmeTro.Modules.Evdr0201.Firmware;
using AlmeTro.Modules.Evdr0201.Resources.Strings;
using Microsoft.Win32;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    /// <summary>
    /// Communication screen ViewModel
    /// </summary>
    /// 
    [Export]
    public class CommunicationViewModel : Evdr0201WorkspaceBaseViewModel
    {

        #region constants
        /// <summary>
        /// A manufacturer code equal to either of these two different numbers (262, and 0x262 which
        /// is 610), decoded from a reply in SearchForEvdrs, marks the responder as a supported
        /// device.
        /// </summary>
        private const int MANUFACTURER_GARSALIX = 262;
        private const int MFG_GARSALIX_BADID = 0x262;
        /// <summary>
        /// Equals 582 through Spn.MonitorMode; only supported devices with this decoded identity
        /// get their part number read.
        /// </summary>
        private const int DEVICE_IDENTITY_EVDR_0201 = (int)Spn.MonitorMode;
        #endregion

        #region fields

        /// <summary>
        /// Set by the download worker when any phase returns a non-OK result and read by
        /// DownloadCompleted to decide whether to show the failure box.
        /// </summary>
        private bool firmwareFailed;
        /// <summary>
        /// Starts hidden; DownloadFirmware makes it visible before logging on, and nothing in this
        /// class sets it back to hidden.
        /// </summary>
        private Visibility _FirmwareProgressVisibility = Visibility.Hidden;
        private IModuleCommunicationInfo _ModuleCommunication;
        private string _FirmwareProgressText;
        private int _FirmwareProgress;
        private CommunicationEvdrSearchProgressInfo _SelectedSearchResult;
        /// <summary>
        /// Holds only the progress-info objects whose FoundEvdr is true; StartSearch clears it
        /// before each scan.
        /// </summary>
        private ObservableCollection<CommunicationEvdrSearchProgressInfo> _SearchResults = new ObservableCollection<CommunicationEvdrSearchProgressInfo>();
        private string _SearchResultsProgressText;
        private ICommand _StartSearchCommand;
        private ICommand _StopSearchCommand;
        private ICommand _SelectEvdrCommand;
        private ICommand _DownloadFirmwareCommand;
        private readonly BackgroundWorker _DownloadFirmwareWorker;
        /// <summary>
        /// Created for each download in DownloadFirmware and used by every phase of
        /// DoDownloadFirmwareWork, so it must be set before the worker starts.
        /// </summary>
        private FirmwareData _Firmware;
        private readonly BackgroundWorker _EvdrSearchWorker;
        #endregion

        #region properties
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value); }
        }

        public Visibility FirmwareProgressVisibility 
        {
            get { return _FirmwareProgressVisibility; }
            set { SetProperty(ref _FirmwareProgressVisibility, value); }
        }

        public string FirmwareProgressText
        {
            get { return _FirmwareProgressText; }
            set { SetProperty(ref _FirmwareProgressText, value); }
        }

        public int FirmwareProgress
        {
            get { return _FirmwareProgress; }
            set { SetProperty(ref _FirmwareProgress, value); }
        }

        public ObservableCollection<CommunicationEvdrSearchProgressInfo> SearchResults
        {
            get { return _SearchResults; }
            set { SetProperty(ref _SearchResults, value); }
        }

        public CommunicationEvdrSearchProgressInfo SelectedSearchResult
        {
            get { return _SelectedSearchResult; }
            set { SetProperty(ref _SelectedSearchResult, value); }
        }

        public string SearchResultsProgressText
        {
            get { return _SearchResultsProgressText; }
            set { SetProperty(ref _SearchResultsProgressText, value); }
        }

        public ICommand StartSearchCommand
        {
            get
            {
                // Created lazily, and only once DeviceInfo has been imported; a get before that
                // returns null and the next get tries again. CanExecute blocks a second search
                // while the worker is busy.
                if (_StartSearchCommand == null && DeviceInfo != null)
                    _StartSearchCommand = new RelayCommand(o => StartSearch(), o => !_EvdrSearchWorker.IsBusy && DeviceInfo.Offline);
                return _StartSearchCommand;
            }
        }

        public ICommand StopSearchCommand
        {
            get
            {
                // Enabled exactly while the search worker runs; StopSearch only requests
                // cancellation, which SearchForEvdrs checks before each address.
                if (_StopSearchCommand == null && DeviceInfo != null)
                    _StopSearchCommand = new RelayCommand(o => StopSearch(), o => _EvdrSearchWorker.IsBusy);
                return _StopSearchCommand;
            }
        }

        public ICommand SelectEvdrCommand
        {
            get
            {
                // Needs a row chosen in the results list; SelectEvdr then copies that row's
                // address to ModuleCommunication.
                if (_SelectEvdrCommand == null && DeviceInfo != null)
                    _SelectEvdrCommand = new RelayCommand(o => SelectEvdr(), o => SelectedSearchResult != null && DeviceInfo.Offline);
                return _SelectEvdrCommand;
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

        #endregion

        #region constructor

        public CommunicationViewModel()
        {
            // Both workers report progress and accept cancellation; their handlers are attached
            // once here and reused for every run.
            _EvdrSearchWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _EvdrSearchWorker.DoWork += SearchForEvdrs;
            _EvdrSearchWorker.ProgressChanged += UpdateSearchResults;
            _EvdrSearchWorker.RunWorkerCompleted += SearchCompleted;

            _DownloadFirmwareWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _DownloadFirmwareWorker.DoWork += DoDownloadFirmwareWork;
            _DownloadFirmwareWorker.ProgressChanged += UpdateDownloadProgress;
            _DownloadFirmwareWorker.RunWorkerCompleted += DownloadCompleted;
        }
        #endregion

        #region methods
        #region command handlers

        /// <summary>
        /// Runs on the UI thread: pick a file, load it into a new FirmwareData, show the progress
        /// bar, log on, then hand the transfer to the download worker. Cancelling the dialog does
        /// nothing. A read failure or a logon failure logs off and shows an error box without
        /// starting the worker.
        /// </summary>
        private void DownloadFirmware()
        {
            string logonFailReason = "";

            DmcObject.Log.Trace("Download Firmware process starting");

            // prompt for firmware binary filepath
            OpenFileDialog dlg = new OpenFileDialog()
            {
                Filter = Evdr0201Text.Evdr0201_Firmware_File_Dialog_Filter
            };
            // ShowDialog returns a nullable bool, so both false and null count as a cancelled
            // dialog.
            if (dlg.ShowDialog() == true)
            {
                // open + read file
                _Firmware = new FirmwareData(ModuleCommunication);
                try
                {
                    _Firmware.ReadFromFile(dlg.FileName);
                }
                catch (Exception ex)
                {
                    // Clean up
                    _DownloadFirmwareWorker.CancelAsync();
                    DeviceInfo.LogOff();
                    DmcObject.Log.ErrorException("Failed to read firmware file", ex);
                    MessageBox.Show(Evdr0201Text.CommunicationViewModel_Failed_to_read_Firmware_file, "File Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // show progress bar (hidden by default - so logon progress bar doesn't show in the wrong screen)
                FirmwareProgressVisibility = Visibility.Visible;

                // log on
                if (DeviceInfo.LogOn(false, ref logonFailReason))
                { // logged on OK
                    // start worker thread to download firmware
                    _DownloadFirmwareWorker.RunWorkerAsync();
                }
                else
                { // logon failed
                    _DownloadFirmwareWorker.CancelAsync();
                    DeviceInfo.LogOff();
                    // LogOn fills logonFailReason through its ref argument, and that text leads
                    // the message.
                    MessageBox.Show(logonFailReason + " Firmware transfer failed.", Evdr0201Text.CommScreen_FirmwareUpdate, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Runs after DoDownloadFirmwareWork returns on any path. It shows the failure box when
        /// firmwareFailed is set, resets the bar to 0 and logs off. The requery then lets the
        /// Offline-based commands re-enable.
        /// </summary>
        private void DownloadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (firmwareFailed)
            {
                MessageBox.Show("Firmware transfer failed.", Evdr0201Text.CommScreen_FirmwareUpdate, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            DmcObject.Log.Trace("Firmware download process completed.");
            FirmwareProgress = 0;
            DeviceInfo.LogOff();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Every report sets the bar. The text changes only for a non-empty string, so failure
        /// reports show the FirmwareResult name at 0 percent and success shows Download Complete at
        /// 100.
        /// </summary>
        private void UpdateDownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            DmcObject.Log.Trace("Firmware download progress: {0}", e.ProgressPercentage);
            FirmwareProgress = e.ProgressPercentage;
            var text = e.UserState as string;
            if (!string.IsNullOrEmpty(text))
            {
                FirmwareProgressText = text;
            }
        }

        /// <summary>
        /// Runs on the worker thread in three phases: PrepareDownload, then DoDownloadStep repeated
        /// while the result stays InProcess, then FinishDownload. The first non-OK result skips the
        /// remaining phases. It sets firmwareFailed and reports 0 percent with the result's name as
        /// text.
        /// </summary>
        private void DoDownloadFirmwareWork(object sender, DoWorkEventArgs e)
        {
            DmcObject.Log.Trace("Download Firmware background worker starting");
            // Cleared first so a failure from an earlier run does not show again.
            firmwareFailed = false;

            // Call Prepare()
            var result = _Firmware.PrepareDownload();
            if (result != FirmwareResult.OK)
            {
                DmcObject.Log.Error("Firmware download initialization failed");
                firmwareFailed = true;
                _DownloadFirmwareWorker.ReportProgress(0, result.ToString());
                _DownloadFirmwareWorker.CancelAsync();
            }
            else
            {
                // keep calling step() until done
                result = FirmwareResult.InProcess;
                // Each step reports the percentage it returns through progress. The loop ends only
                // when DoDownloadStep returns something other than InProcess; cancellation is not
                // checked here.
                while (result == FirmwareResult.InProcess)
                {
                    int progress;
                    result = _Firmware.DoDownloadStep(out progress);
                    _DownloadFirmwareWorker.ReportProgress(progress, "Downloading... ");
                }
                if (result != FirmwareResult.OK)
                {
                    DmcObject.Log.Error("Firmware download postprocess failed");
                    firmwareFailed = true;
                    _DownloadFirmwareWorker.ReportProgress(0, result.ToString());
                    _DownloadFirmwareWorker.CancelAsync();
                }
                else
                {
                    // Call Postprocess()
                    result = _Firmware.FinishDownload();
                    if (result != FirmwareResult.OK)
                    {
                        DmcObject.Log.Error("Firmware download postprocess failed");
                        firmwareFailed = true;
                        _DownloadFirmwareWorker.ReportProgress(0, result.ToString());
                        _DownloadFirmwareWorker.CancelAsync();
                    }
                    else
                    {
                        DmcObject.Log.Trace("Firmware download complete");
                        // complete
                        _DownloadFirmwareWorker.ReportProgress(100, "Download Complete");
                    }
                }
            }
        }

        /// <summary>
        /// e.Cancelled follows the e.Cancel set in SearchForEvdrs, and e.Error holds any exception
        /// it threw, such as the not-connected one. Otherwise the text shows the number of devices
        /// found.
        /// </summary>
        private void SearchCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                SearchResultsProgressText = Evdr0201Text.CommScreen_SearchStopped;
            else if (e.Error != null)
                SearchResultsProgressText = string.Format(Evdr0201Text.CommScreen_SearchFailed, ModuleCommunication.Device);
            else
                SearchResultsProgressText = string.Format(Evdr0201Text.CommScreen_SearchComplete, SearchResults.Count);

            // IsBusy is false by now, so requerying re-enables Start and disables Stop.
            CommandManager.InvalidateRequerySuggested();
            DeviceInfo.LogOff();
        }

        /// <summary>
        /// Clears earlier results and the selection, logs on and starts the scan; SearchForEvdrs
        /// then checks IsConnected itself before probing.
        /// </summary>
        private void StartSearch()
        {
            string logonFailReason = "";

            SearchResults.Clear();
            SelectedSearchResult = null;
            SearchResultsProgressText = Evdr0201Text.CommScreen_StartingSearch;
            DeviceInfo.LogOn(false, ref logonFailReason);
            // RunWorkerAsync throws InvalidOperationException on a busy worker;
            // StartSearchCommand's CanExecute keeps this from being reached while busy.
            _EvdrSearchWorker.RunWorkerAsync();
        }

        private void StopSearch()
        {
            SearchResultsProgressText = Evdr0201Text.CommScreen_StoppingSearch;
            // Only a request: the scan stops at its next per-address check, and SearchCompleted
            // then replaces this text with the stopped message.
            _EvdrSearchWorker.CancelAsync();
        }

        private void SelectEvdr()
        {
            if (SelectedSearchResult != null)
            {
                // Sets the address used for later communication, replacing whatever address the
                // scan last set while reading part numbers.
                ModuleCommunication.J1939Address = SelectedSearchResult.CurrentAddress;
            }
        }
        #endregion

        #region background worker callbacks

        /// <summary>
        /// Background worker progress callback which is invoked when the background thread
        /// reports progress, in this case, when the current identify address has changed.
        /// This method is invoked on the UI thread, so it's fine to manipulate the UI here.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">
        /// ProgressPercentage contains the percentage complete, UserState member is a pointer
        /// to the CommunicationEvdrSearchProgressInfo.
        /// </param>

        private void UpdateSearchResults(object sender, ProgressChangedEventArgs e)
        {
            // always update status
            CommunicationEvdrSearchProgressInfo progressInfo = e.UserState as CommunicationEvdrSearchProgressInfo;
            // Every address produces a report, so the status advances address by address, for
            // example 120 of 240. Only found devices are added to the list.
            if (progressInfo != null)
            {
                SearchResultsProgressText = string.Format(Evdr0201Text.CommScreen_SearchProgress_0_1, progressInfo.CurrentAddress, progressInfo.TotalAddresses);
                // if we found a device at this address, add it
                if (progressInfo.FoundEvdr)
                {
                    SearchResults.Add(progressInfo);
                }
            }
        }

        /// <summary>
        /// Worker-thread scan. For each address from 1 to 240 it sends a J1939 request for PGN
        /// 60928 (address claimed), decodes any reply, labels supported devices and reports one
        /// progress-info object per address. The not-connected exception ends the run with e.Error
        /// set, which SearchCompleted shows as a failure.
        /// </summary>
        private void SearchForEvdrs(object sender, DoWorkEventArgs e)
        {
            DmcObject.Log.Trace("Search for EVDRs background working starting");

            // Initialize  
            string strIdent = "";
            string logonFailReason = "";

            if (!ModuleCommunication.IsConnected())
            {
                DmcObject.Log.Error("Failed to enable CAN module");
                throw new Exception(Evdr0201Text.CommunicationViewModel_Failed_to_enable_CAN_module);
            }

            // Allocate Rx Data Buffers  
            byte[] data = new byte[9];

            // Size variables  
            int nBytes;

            // Find devices, try each address sequentially  

            for (byte address = 0x01; address <= 0xF0; address++)
            {
                // Checked once per address before its request, so a stop waits for the request in
                // progress to finish.
                if (_EvdrSearchWorker.CancellationPending)
                {
                    DmcObject.Log.Trace("Background worker detected request to stop search");
                    e.Cancel = true;
                    break;
                }
                DmcObject.Log.Trace("Searching address {0}", address);
                // A new object per address, because it crosses to the UI thread as UserState and
                // found ones stay in SearchResults. The report below uses 100 * address / 240 in
                // integer math: address 120 gives 50, and address 240 gives 100.
                CommunicationEvdrSearchProgressInfo progressInfo = new CommunicationEvdrSearchProgressInfo { TotalAddresses = 0xF0, CurrentAddress = address, FoundEvdr = false };

                // These literals equal Constants.j1939MonitorModeSieve, j1939MonitorModeSieveSize
                // and j1939Monitormode (16711935 is 0xFF00FF).
                nBytes = ModuleCommunication.J1939Request59904(60928, ref data, address, 50, 16711935);

                // If we got a response  
                if (nBytes > 0)
                {
                    // Convert It  
                    int identity = data[0] | (data[1] << 8) | ((data[2] & 0x1F) << 16);

                    // Convert It  
                    int manufacturer = (data[2] >> 5) | (data[3] << 3);
                    // The reply follows the J1939 NAME layout: a 21-bit identity from data[0],
                    // data[1] and the low 5 bits of data[2], and an 11-bit manufacturer from the
                    // top 3 bits of data[2] plus data[3]. Example: bytes 46 02 C0 20 give identity
                    // 0x246 = 582 and manufacturer 6 | 32 << 3 = 262.
                    DmcObject.Log.Trace("Received a response: identity = {0}, manufacturer = {1}", identity, manufacturer);
                    // If it's one of our devices
                    if (manufacturer == MANUFACTURER_GARSALIX || manufacturer == MFG_GARSALIX_BADID)
                    {
                        DmcObject.Log.Trace("Found device is an EVDR");

                        // Flag More Info 
                        progressInfo.FoundEvdr = true;
                        // A supported device with another identity keeps this label, its address
                        // followed by a space; the branch below replaces it for matching
                        // identities.
                        progressInfo.FoundName = String.Format("{0} {1}", address, "");

                        if (identity == DEVICE_IDENTITY_EVDR_0201)
                        {
                            try
                            {
                                // Reading the part number needs the connection aimed at this
                                // address, so it logs off, sets J1939Address and logs on again;
                                // that address stays set after the scan.
                                this.DeviceInfo.LogOff();
                                this.ModuleCommunication.J1939Address = address;
                                this.DeviceInfo.LogOn(false, ref logonFailReason);
                                uint value = FirmwareVersion.GetPartNumber(ModuleCommunication, address);
                                strIdent = ((ExDR0201Type)value).ToDescriptionString();
                                progressInfo.FoundName = String.Format("{0} {1}", address, String.Format("  {0}", strIdent));
                            }
                            catch
                            {
                                // Any exception in those steps keeps the device listed under a
                                // generic label and does not end the scan.
                                progressInfo.FoundName = String.Format("{0} {1}", address, " Unkown ExDR-0201");
                            }
                        }
                    }
                }
                // update progress
                _EvdrSearchWorker.ReportProgress(100 * address / 0xF0, progressInfo);
            }
            DmcObject.Log.Trace("Search process completed or stopped.");
        }
        #endregion

        #endregion methods
    }

    #region Supporting Classes

    /// <summary>
    /// Outcome for one scanned address, filled by SearchForEvdrs before it is reported and read by
    /// UpdateSearchResults. Only FoundName raises change notifications.
    /// </summary>
    public class CommunicationEvdrSearchProgressInfo : NotifyPropertyChanged
    {
        public Byte CurrentAddress;
        public Byte TotalAddresses;
        public Boolean FoundEvdr;
        private string _FoundName;
        public string FoundName
        {
            get { return _FoundName; }
            set { SetProperty(ref _FoundName, value); }
        }
    }

    #endregion
}
