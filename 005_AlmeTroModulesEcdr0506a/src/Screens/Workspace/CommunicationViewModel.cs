/*
 * Backs a WPF communication screen that scans a J1939 CAN network for matching devices and sends a
 * firmware file through FirmwareData. Each job runs on its own BackgroundWorker: StartSearch and
 * DownloadFirmware log on through DeviceInfo and start the worker. The DoWork methods talk to
 * ModuleCommunication off the UI thread and report progress, and the ProgressChanged and
 * RunWorkerCompleted handlers update the bound properties and log off again. SelectEcdr copies the
 * address of the chosen search result into ModuleCommunication.J1939Address. Command availability
 * depends on worker state and DeviceInfo.Offline, so the completion handlers ask WPF to requery
 * commands.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using DmcLib.Logging;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.Firmware;
using AlmeTro.Modules.Ecdr0506a.Resources.Strings;
using Microsoft.Win32;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    [Export]
    public class CommunicationViewModel : Ecdr0506aWorkspaceBaseViewModel
    {

        #region Data Dictionary
        /// <summary>
        /// Compared with the manufacturer code decoded from a device's reply during the search;
        /// only a match triggers the identity and serial-number queries.
        /// </summary>
        private const int MANUFACTURER_GARSALIX = 262;
        /// <summary>
        /// Compared with the identity word read from a matching device; only on a match does the
        /// result name get the model text and serial number.
        /// </summary>
        private const int DEVICE_IDENTITY_ECDR_0506 = 0x257;
        #endregion

        private IModuleCommunicationInfo _ModuleCommunication;
        private string _FirmwareProgressText;
        private int _FirmwareProgress;
        private CommunicationEcdrSearchProgressInfo _SelectedSearchResult;
        private string _SearchResultsProgressText;
        private ICommand _StartSearchCommand;
        private ICommand _StopSearchCommand;
        private ICommand _SelectEcdrCommand;
        private ICommand _DownloadFirmwareCommand;
        private readonly BackgroundWorker _DownloadFirmwareWorker;
        /// <summary>
        /// Created and filled by DownloadFirmware on the UI thread before the download worker
        /// starts, and afterward only used by DoDownloadFirmwareWork.
        /// </summary>
        private FirmwareData _Firmware;
        private readonly BackgroundWorker _EcdrSearchWorker;

        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            // The accessor is named set_ModuleCommunication, so dropping its first four characters
            // gives the property name passed for change notification; every setter here uses the
            // same pattern.
            set { SetProperty(ref _ModuleCommunication, value, MethodBase.GetCurrentMethod().Name.Substring(4)); }
        }

        public Visibility FirmwareProgressVisibility
        {
            get { return _FirmwareProgressVisibility; }
            set { SetProperty(ref _FirmwareProgressVisibility, value, MethodBase.GetCurrentMethod().Name.Substring(4)); }
        }


        public string FirmwareProgressText
        {
            get { return _FirmwareProgressText; }
            set { SetProperty(ref _FirmwareProgressText, value, MethodBase.GetCurrentMethod().Name.Substring(4)); }
        }

        public int FirmwareProgress
        {
            get { return _FirmwareProgress; }
            set { SetProperty(ref _FirmwareProgress, value, MethodBase.GetCurrentMethod().Name.Substring(4)); }
        }

        public ObservableCollection<CommunicationEcdrSearchProgressInfo> SearchResults
        {
            get { return _SearchResults; }
            set { SetProperty(ref _SearchResults, value, MethodBase.GetCurrentMethod().Name.Substring(4)); }
        }

        public CommunicationEcdrSearchProgressInfo SelectedSearchResult
        {
            get { return _SelectedSearchResult; }
            set { SetProperty(ref _SelectedSearchResult, value, MethodBase.GetCurrentMethod().Name.Substring(4)); }
        }


        public string SearchResultsProgressText
        {
            get { return _SearchResultsProgressText; }
            set { SetProperty(ref _SearchResultsProgressText, value, MethodBase.GetCurrentMethod().Name.Substring(4)); }
        }

        #region Commands
        /// <summary>
        /// Each command is built once, on the first get after DeviceInfo is set; until then the
        /// getter returns null. A search may start only when no search is running and the device is
        /// offline.
        /// </summary>
        public ICommand StartSearchCommand
        {
            get
            {
                if (_StartSearchCommand == null && DeviceInfo != null)
                    _StartSearchCommand = new RelayCommand(o => StartSearch(), o => !_EcdrSearchWorker.IsBusy && DeviceInfo.Offline);
                return _StartSearchCommand;
            }
        }
        public ICommand StopSearchCommand
        {
            get
            {
                if (_StopSearchCommand == null && DeviceInfo != null)
                    _StopSearchCommand = new RelayCommand(o => StopSearch(), o => _EcdrSearchWorker.IsBusy);
                return _StopSearchCommand;
            }
        }
        public ICommand SelectEcdrCommand
        {
            get
            {
                if (_SelectEcdrCommand == null && DeviceInfo != null)
                    _SelectEcdrCommand = new RelayCommand(o => SelectEcdr(), o => SelectedSearchResult != null && DeviceInfo.Offline);
                return _SelectEcdrCommand;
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

        private Visibility _FirmwareProgressVisibility = Visibility.Hidden;

        private ObservableCollection<CommunicationEcdrSearchProgressInfo> _SearchResults = new ObservableCollection<CommunicationEcdrSearchProgressInfo>();

        /// <summary>
        /// BackgroundWorker raises ProgressChanged and RunWorkerCompleted through the
        /// synchronization context current at RunWorkerAsync, so when the worker is started from a
        /// command on the UI thread, those handlers can update bound properties directly.
        /// </summary>
        public CommunicationViewModel()
        {
            _EcdrSearchWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _EcdrSearchWorker.DoWork += SearchForEcdrs;
            _EcdrSearchWorker.ProgressChanged += UpdateSearchResults;
            _EcdrSearchWorker.RunWorkerCompleted += SearchCompleted;

            _DownloadFirmwareWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _DownloadFirmwareWorker.DoWork += DoDownloadFirmwareWork;
            _DownloadFirmwareWorker.ProgressChanged += UpdateDownloadProgress;
            _DownloadFirmwareWorker.RunWorkerCompleted += DownloadCompleted;
        }

        /// <summary>
        /// Runs on the UI thread: the user picks a file and FirmwareData parses it. The worker
        /// starts only after a successful read and log-on, and its completion handler logs off.
        /// </summary>
        private void DownloadFirmware()
        {
            string error = "";
            Log.Trace("Download Firmware process starting");
            OpenFileDialog fileDialog = new OpenFileDialog { Filter = Ecdr0506aText.Ecdr0506a_Firmware_File_Dialog_Filter };
            if (fileDialog.ShowDialog() == true)
            {
                _Firmware = new FirmwareData(ModuleCommunication);
                try
                {
                    // A read failure logs off, reports the error and returns before the progress
                    // area is shown or the worker started.
                    _Firmware.ReadFromFile(fileDialog.FileName);
                }
                catch (Exception exc)
                {
                    _DownloadFirmwareWorker.CancelAsync();
                    DeviceInfo.LogOff();
                    Log.ErrorException("Failed to read firmware file", exc);
                    MessageBox.Show(Ecdr0506aText.CommunicationViewModel_Failed_to_read_Firmware_file, "File Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                FirmwareProgressVisibility = Visibility.Visible;
                // LogOn can put a reason into error by reference, and that text is shown in front
                // of the failure message.
                if (DeviceInfo.LogOn(false, ref error))
                {
                    _DownloadFirmwareWorker.RunWorkerAsync();
                }
                else
                {
                    _DownloadFirmwareWorker.CancelAsync();
                    DeviceInfo.LogOff();
                    MessageBox.Show(error + " Firmware transfer failed.", "", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// DoDownloadFirmwareWork reports its own failures through firmwareFailed and returns
        /// normally, so e.Error only carries exceptions it did not handle; both are checked before
        /// the failure box is shown.
        /// </summary>
        private void DownloadCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Log.ErrorException("Firmware download failed", e.Error);
            }
            if (firmwareFailed || e.Error != null)
            {
                MessageBox.Show("Firmware transfer failed.", "", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            Log.Trace("Firmware download process completed.");
            // Progress resets and the device is logged off on every outcome; the requery lets WPF
            // re-evaluate the commands' CanExecute now that the state has changed.
            FirmwareProgress = 0;
            DeviceInfo.LogOff();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Failure reports pass the FirmwareResult name as text, so FirmwareProgressText shows the
        /// failing result, while a null or empty state leaves the previous text in place.
        /// </summary>
        private void UpdateDownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            Log.Trace("Firmware download progress: {0}", e.ProgressPercentage);
            FirmwareProgress = e.ProgressPercentage;
            string text = e.UserState as string;
            if (!string.IsNullOrEmpty(text))
            {
                FirmwareProgressText = text;
            }
        }

        /// <summary>
        /// Written by DoDownloadFirmwareWork on the worker thread and read in DownloadCompleted; it
        /// is reset at the start of each run so an earlier failure does not carry over.
        /// </summary>
        private bool firmwareFailed = false;

        /// <summary>
        /// The phases run in order: PrepareDownload, then DoDownloadStep for as long as it returns
        /// InProcess, then FinishDownload. The first result other than OK ends the run with a
        /// progress report of 0 that carries the result name.
        /// </summary>
        private void DoDownloadFirmwareWork(object sender, DoWorkEventArgs e)
        {
            Log.Trace("Download Firmware background worker starting");
            firmwareFailed = false;

            FirmwareResult result = _Firmware.PrepareDownload();
            if (result != FirmwareResult.OK)
            {
                Log.Error("Firmware download initialization failed");
                firmwareFailed = true;
                _DownloadFirmwareWorker.ReportProgress(0, result.ToString());
                _DownloadFirmwareWorker.CancelAsync();
                return;
            }

            result = FirmwareResult.InProcess;
            // Each step returns its own progress value, which is reported straight to the UI; the
            // loop runs until a step returns something other than InProcess.
            while (result == FirmwareResult.InProcess)
            {
                int progress;
                result = _Firmware.DoDownloadStep(out progress);
                _DownloadFirmwareWorker.ReportProgress(progress, "Downloading... ");
            }

            if (result != FirmwareResult.OK)
            {
                Log.Error("Firmware download postprocess failed");
                firmwareFailed = true;
                _DownloadFirmwareWorker.ReportProgress(0, result.ToString());
                _DownloadFirmwareWorker.CancelAsync();
                return;
            }

            result = _Firmware.FinishDownload();
            if (result != FirmwareResult.OK)
            {
                Log.Error("Firmware download postprocess failed");
                firmwareFailed = true;
                _DownloadFirmwareWorker.ReportProgress(0, result.ToString());
                _DownloadFirmwareWorker.CancelAsync();
            }
            else
            {
                Log.Trace("Firmware download complete");
                _DownloadFirmwareWorker.ReportProgress(100, "Download Complete");
            }
        }

        /// <summary>
        /// e.Cancelled is true only when SearchForEcdrs set e.Cancel after a stop request. e.Error
        /// holds any exception it threw, such as the one for an unconnected CAN module. In every
        /// case the device is logged off.
        /// </summary>
        private void SearchCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                SearchResultsProgressText = Ecdr0506aText.CommScreen_SearchStopped;
            else if (e.Error != null)
                SearchResultsProgressText = Ecdr0506aText.CommScreen_SearchFailed;
            else
                SearchResultsProgressText = Ecdr0506aText.CommScreen_SearchComplete;
            CommandManager.InvalidateRequerySuggested();
            DeviceInfo.LogOff();
        }

        /// <summary>
        /// Results and selection are cleared before log-on, so a failed log-on leaves an empty
        /// list. The worker then never starts and SearchCompleted does not run, so the log-off
        /// happens here instead.
        /// </summary>
        private void StartSearch()
        {
            string error = "";
            SearchResults.Clear();
            SelectedSearchResult = null;
            SearchResultsProgressText = Ecdr0506aText.CommScreen_StartingSearch;

            if (!DeviceInfo.LogOn(false, ref error))
            {
                DeviceInfo.LogOff();
                SearchResultsProgressText = Ecdr0506aText.CommScreen_SearchFailed;
                MessageBox.Show(error, "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            _EcdrSearchWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Only requests cancellation; SearchForEcdrs checks it once per address, so the address in
        /// progress finishes first, including up to three 200 ms reply waits.
        /// </summary>
        private void StopSearch()
        {
            SearchResultsProgressText = Ecdr0506aText.CommScreen_StoppingSearch;
            _EcdrSearchWorker.CancelAsync();
        }

        private void SelectEcdr()
        {
            if (SelectedSearchResult != null)
            {
                ModuleCommunication.J1939Address = SelectedSearchResult.CurrentAddress;
            }
        }

        /// <summary>
        /// Every scanned address reports progress, but only entries with FoundEcdr set are added.
        /// The text shows the count found and the percent done, for example 50 percent at loop step
        /// 124.
        /// </summary>
        private void UpdateSearchResults(object sender, ProgressChangedEventArgs e)
        {
            var info = e.UserState as CommunicationEcdrSearchProgressInfo;
            if (info != null)
            {
                if (info.FoundEcdr)
                {
                    SearchResults.Add(info);
                }
                SearchResultsProgressText = string.Format(Ecdr0506aText.CommScreen_SearchProgress_0_1, SearchResults.Count, e.ProgressPercentage);
            }
        }

        /// <summary>
        /// Runs on the worker thread and queries each J1939 address in turn. A reply with a
        /// matching manufacturer code leads to three further send-and-wait exchanges, which read
        /// the identity and the serial number.
        /// </summary>
        private void SearchForEcdrs(object sender, DoWorkEventArgs e)
        {
            Log.Trace("Search for ECDRs background working starting");

            // Throwing here ends DoWork with an error, which SearchCompleted reports as a failed
            // search.
            if (!ModuleCommunication.IsConnected())
            {
                Log.Error("Failed to enable CAN module");
                throw new Exception(Ecdr0506aText.CommunicationViewModel_Failed_to_enable_CAN_module);
            }

            // One buffer is reused for every request and reply; only its first eight bytes are
            // cleared between exchanges.
            byte[] rx = new byte[9];
            int ret;
            // current runs from 1 to 247 and is mapped by ((current + 126) % 247) + 1, so the scan
            // starts at 128, reaches 247 at current 120, wraps to 1 at current 121 and ends at
            // 127; each address is visited once.
            for (byte current = 1; current < 248; current++)
            {
                if (_EcdrSearchWorker.CancellationPending)
                {
                    Log.Trace("Background worker detected request to stop search");
                    e.Cancel = true;
                    break;
                }

                Log.Trace("Searching address {0}", ((current + 126) % 247) + 1);
                CommunicationEcdrSearchProgressInfo info = new CommunicationEcdrSearchProgressInfo
                {
                    TotalAddresses = 247,
                    CurrentAddress = (byte)(((current + 126) % 247) + 1),
                    FoundEcdr = false
                };

                ret = _ModuleCommunication.J1939Request59904(0xEE00, ref rx, (byte)(((current + 126) % 247) + 1), 0x32, 0x00FF00FF);
                if (ret > 0)
                {
                    // The top three bits of rx[2] become the low bits and rx[3] shifted left by
                    // three the high bits; for example rx[2] = 0xC0 and rx[3] = 0x20 give 6 | 256
                    // = 262.
                    int manufacturer_code = ((rx[2] >> 5) | (rx[3] << 3));
                    Log.Trace("Received a response: manufacturer = {0}", manufacturer_code);

                    if (manufacturer_code == MANUFACTURER_GARSALIX)
                    {
                        int size = 0;

                        // Each query clears the buffer, sets bytes 1 to 3 and sends eight bytes;
                        // only byte 1 differs between the three queries.
                        System.Array.Clear(rx, 0, 8);
                        rx[3] = 0x07;
                        rx[2] = 0xef;
                        rx[1] = 0xA4;
                        // The target address is shifted into bits 8 to 15 of the send ID and ORed
                        // into the low byte of the reply ID; for address 128 these are 0x18EF80F9
                        // and 0x18EFF980.
                        _ModuleCommunication.writeExt((int)(0x18EF00F9 | (((current + 126) % 247) + 1) << 8), ref rx, 0x8);

                        System.Array.Clear(rx, 0, 8);
                        var start = DateTime.Now;
                        // Polls readExt until it returns 1 or 200 ms pass; after a timeout the
                        // code still parses whatever rx holds.
                        do
                        {
                            ret = _ModuleCommunication.readExt((int)(0x18EFF900 | (((current + 126) % 247) + 1)), ref rx, ref size, 0x00FFFFFF);
                        } while (ret != 1 && DateTime.Now < start.AddMilliseconds(200));

                        // Bytes 4 and 5 of the reply form a little-endian 16-bit value; the two
                        // serial-number replies below are read the same way.
                        int device_identity = (rx[4]) | (rx[5] << 8);

                        // Read device identity serial number
                        System.Array.Clear(rx, 0, 8);
                        rx[3] = 0x07;
                        rx[2] = 0xef;
                        rx[1] = 0xB8;
                        _ModuleCommunication.writeExt((int)(0x18EF00F9 | (((current + 126) % 247) + 1) << 8), ref rx, 0x8);

                        System.Array.Clear(rx, 0, 8);
                        start = DateTime.Now;
                        do
                        {
                            ret = _ModuleCommunication.readExt((int)(0x18EFF900 | (((current + 126) % 247) + 1)), ref rx, ref size, 0x00FFFFFF);
                        } while (ret != 1 && DateTime.Now < start.AddMilliseconds(200));
                        int serial_number_LSW = rx[4] | (rx[5] << 8);

                        // Read device identity serial number
                        System.Array.Clear(rx, 0, 8);
                        rx[3] = 0x07;
                        rx[2] = 0xef;
                        rx[1] = 0xB9;
                        _ModuleCommunication.writeExt((int)(0x18EF00F9 | (((current + 126) % 247) + 1) << 8), ref rx, 0x8);

                        System.Array.Clear(rx, 0, 8);
                        start = DateTime.Now;
                        do
                        {
                            ret = _ModuleCommunication.readExt((int)(0x18EFF900 | (((current + 126) % 247) + 1)), ref rx, ref size, 0x00FFFFFF);
                        } while (ret != 1 && DateTime.Now < start.AddMilliseconds(200));
                        // The second reply supplies the upper 16 bits, so a set top bit in rx[5]
                        // makes the int negative. -1 (all four bytes 0xFF) is shown as dashes, and
                        // other values are printed unsigned with at least nine digits.
                        int serial_number = serial_number_LSW | (rx[4] << 16) | (rx[5] << 24);

                        Log.Trace("Found device is an ECDR");
                        // A manufacturer match alone marks the result as found; the identity only
                        // decides how the name is built.
                        info.FoundEcdr = true;
                        if (device_identity == DEVICE_IDENTITY_ECDR_0506)
                        {
                            info.FoundName = string.Format("{0} {1}   SN:{2}",
                                                            info.CurrentAddress,
                                                            "ExDR-0506a",
                                                            serial_number == -1 ? "---------" : ((uint)serial_number).ToString("000000000"));
                        }
                        else
                        {
                            // For any other identity the name is just the address and a trailing
                            // space, for example "128 ".
                            info.FoundName = string.Format("{0} {1}", info.CurrentAddress, "");
                        }
                    }
                }
                // Progress is computed from the loop counter, not the address: current 1 gives 0
                // and current 247 gives 100.
                _EcdrSearchWorker.ReportProgress((100 * current) / 247, info);
            }
            Log.Trace("Search process completed or stopped.");
        }
    }
}
