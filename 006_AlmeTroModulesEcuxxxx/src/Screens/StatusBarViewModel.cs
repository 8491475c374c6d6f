/*
 * Shows the ECU's current fault in the status bar while the device is logged on. Logging on starts
 * a BackgroundWorker that polls the module's J1939 receive call and copies each reply into the
 * active faults view model. The worker reports a new StatusBarFaultInfo only when the fault flag,
 * SPN or FMI changes. The progress handler replaces FaultInfo and builds FaultDescription,
 * preferring the project's proprietary fault text for that SPN. Logging off cancels the worker and
 * clears the display.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using DmcLib.Events;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Modules.Ecuxxxx.Device;
using AlmeTro.Modules.Ecuxxxx.Resources.Strings;
using AlmeTro.Modules.Ecuxxxx.Screens.Workspace;
using Microsoft.Practices.Prism.Regions;

namespace AlmeTro.Modules.Ecuxxxx.Screens
{
    /// <summary>
    /// Snapshot of one decoded fault; only Fault raises change notification, so the view model
    /// publishes new SPN or FMI values by replacing the whole object.
    /// </summary>
    public class StatusBarFaultInfo : NotifyPropertyChanged
    {
        private bool _Fault;
        public int spn { get; set; }
        public int fmi { get; set; }
        public bool Fault
        {
            get { return _Fault; }
            set { SetProperty(ref _Fault, value); }
        }
    }

    [Export]
    public class StatusBarViewModel : StatusBaseViewModel
    {
        #region Private fields
        private IModuleCommunicationInfo _ModuleCommunication;
        private EcuxxxxDeviceInfo _DeviceInfo;
        private ActiveFaultsViewModel _ActiveFaultsView;
        private StatusBarFaultInfo _FaultInfo;
        private string _FaultDescription;
        private BackgroundWorker _StatusBarFaultListenerWorker;
        #endregion

        #region Public properties
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }

            set { SetProperty(ref _ModuleCommunication, value); }
        }

        public EcuxxxxDeviceInfo DeviceInfo
        {
            get { return _DeviceInfo; }
            set { SetProperty(ref _DeviceInfo, value); }
        }
        
        [Import]
        public ActiveFaultsViewModel ActiveFaultsView
        {
            get { return _ActiveFaultsView; }

            set { SetProperty(ref _ActiveFaultsView, value); }
        }
        
        public StatusBarFaultInfo FaultInfo
        {
            get { return _FaultInfo; }

            set { SetProperty(ref _FaultInfo, value); }
        }

        public string FaultDescription
        {
            get { return _FaultDescription; }
            set { SetProperty(ref _FaultDescription, value); }
        }
        #endregion

        #region Constructors
        [ImportingConstructor]
        public StatusBarViewModel(IRegionManager regionManager, EcuxxxxDeviceInfo deviceInfo)
            : base(regionManager)
        {
            DeviceInfo = deviceInfo;
            DeviceInfo.LoggedOn += LoggedOn;
            DeviceInfo.LoggedOff += LoggedOff;
            // Starting with a no-fault object gives StopStatusBarFaultListener and the worker's
            // change check an object to use.
            FaultInfo = new StatusBarFaultInfo(){Fault = false};
        }

        /// <summary>
        /// Leaves DeviceInfo and FaultInfo null and subscribes to no device events, so this
        /// instance never starts a listener.
        /// </summary>
        public StatusBarViewModel()
            : base(null)
        {
        }
        #endregion

        #region Private methods
        private void LoggedOn(object sender, EventArgs e)
        {
            StartStatusBarFaultListener();
        }

        private void LoggedOff(object sender, EventArgs e)
        {
            StopStatusBarFaultListener();
        }

        private void StartStatusBarFaultListener()
        {
            // A running worker cannot be restarted, so it is detached, asked to cancel and
            // replaced; a finished worker is reused with its existing handlers. Example: logging
            // off and on again within one poll leaves the old worker busy, so a new one is made,
            // and the old one's reports no longer reach this view model.
            if (_StatusBarFaultListenerWorker == null || _StatusBarFaultListenerWorker.IsBusy)
            {
                if (_StatusBarFaultListenerWorker != null)
                {
                    _StatusBarFaultListenerWorker.DoWork -= StatusBarFaultListenerDoWork;
                    _StatusBarFaultListenerWorker.ProgressChanged -= StatusBarFaultListenerUpdate;
                    _StatusBarFaultListenerWorker.CancelAsync();
                }

                _StatusBarFaultListenerWorker = new BackgroundWorker
                        {
                            WorkerReportsProgress = true,
                            WorkerSupportsCancellation = true
                        };
                _StatusBarFaultListenerWorker.DoWork += StatusBarFaultListenerDoWork;
                _StatusBarFaultListenerWorker.ProgressChanged += StatusBarFaultListenerUpdate;
            }

            _StatusBarFaultListenerWorker.RunWorkerAsync();
        }

        private void StopStatusBarFaultListener()
        {
            // Cancellation is only requested and the loop stops at its next check, but the fault
            // display is cleared at once.
            if (_StatusBarFaultListenerWorker != null && _StatusBarFaultListenerWorker.IsBusy)
                _StatusBarFaultListenerWorker.CancelAsync();
            FaultInfo.Fault = false;
            FaultDescription = string.Empty;
        }

        private void StatusBarFaultListenerDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            byte[] inData = new byte[1785];
            int inDataLen = 1785;
            BackgroundWorker worker = (BackgroundWorker)sender;
            int retVal;
            byte occurence = 0;
            uint spn = 0;

            while (true)
            {
                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    return;
                }

                // inData and inDataLen are passed by reference, so the call may fill, resize or
                // replace them; every return value is published to the active faults view model.
                retVal = ModuleCommunication.J1939Receive(65226, 255, ref inData, ref inDataLen);
                _ActiveFaultsView.DM1_Response = retVal;

                // Only a positive return counts as received data; the buffer is mirrored into
                // DM1_inData and the SPN and occurrence byte are decoded from it.
                if (retVal > 0)
                {
                    inData.CopyTo(_ActiveFaultsView.DM1_inData, 0);
                    ModuleCommunication.GetDtcInfo(inData, ref spn, ref occurence);

                    // A fault is present when any of bytes 2 to 5 is non-zero. If all four are 0,
                    // there is no fault.
                    bool newFault = !(inData[2] == 0 && inData[3] == 0 && inData[4] == 0) || inData[5] != 0;

                    // Reports go out only on a change, so a fault that repeats on every poll
                    // causes no UI update; the occurrence byte is compared with, and stored as,
                    // fmi.
                    if (FaultInfo == null || newFault != FaultInfo.Fault || spn != FaultInfo.spn ||
                        occurence != FaultInfo.fmi)
                    {
                        // ReportProgress raises ProgressChanged on the synchronization context
                        // captured by RunWorkerAsync, which is where StatusBarFaultListenerUpdate
                        // sets the bound properties.
                        worker.ReportProgress(0, new StatusBarFaultInfo()
                            {
                                Fault = newFault,
                                spn = (int)spn,
                                fmi = occurence
                            });
                    }
                }

                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    return;
                }

                // Short pause between polls; with the two cancellation checks, a cancel takes
                // effect within one receive call plus this delay.
                System.Threading.Thread.Sleep(2);
            }

        }
        #endregion

        private void StatusBarFaultListenerUpdate(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            // A UserState that is null or not a StatusBarFaultInfo is ignored.
            StatusBarFaultInfo faultInfo = progressChangedEventArgs.UserState as StatusBarFaultInfo;

            if (faultInfo != null)
            {
                FaultInfo = faultInfo;

                if (FaultInfo.Fault)
                {
                    // Proprietary faults hold the SPN as text, so the number is compared as its
                    // decimal string: SPN 1234 matches an entry whose Spn is "1234".
                    var proprietaryFault = ActiveFaultsView.ProjectData.ProprietaryFaults.FirstOrDefault(p => p.Spn == Convert.ToString(faultInfo.spn));
                    
                    if(proprietaryFault != null)
                    {

                        // Both branches share one format. Only the source of the SPN text differs;
                        // the FMI text always comes from FaultStrings.
                        FaultDescription = string.Format("ERROR  - {0},   '{1}'",
                                                         proprietaryFault.Description,
                                                         FaultStrings.GetFmiString(faultInfo.fmi));
                    }
                    else
                    {
                        FaultDescription = string.Format("ERROR  - {0},   '{1}'",
                                                         FaultStrings.GetSpnString(faultInfo.spn),
                                                         FaultStrings.GetFmiString(faultInfo.fmi));
                    }
                }
                else
                    FaultDescription = string.Empty;
            }
        }
    }
}
