/*
 * Shows the module's fault state in the status bar by polling for fault messages while a device is
 * logged on. The view model follows the device info's LoggedOn and LoggedOff events. Logging on
 * starts a BackgroundWorker loop that reports only changed fault readings, and logging off cancels
 * the loop and clears the display. Each reported StatusBarFaultInfo replaces FaultInfo and sets
 * FaultDescription in the ProgressChanged handler.
 */
namespace AlmeTro.Modules.Evdr0201.Screens
{
    // Namespaces
    #region Namespace references
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Threading;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using AlmeTro.Infrastructure;
    using AlmeTro.Infrastructure.ModuleRequirements;
    using AlmeTro.Modules.Evdr0201.Device;
    using AlmeTro.Modules.Evdr0201.Resources.Strings;
    using Microsoft.Practices.Prism.Regions;
    using DmcLib.Logging;
    using DmcLib.Events;

    #endregion

    /// <summary>
    /// Logic for toolbar view
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public partial class StatusBar : UserControl
    {
        public StatusBar()
        {
            InitializeComponent();

            // Cleared so no context is set before MEF assigns the imported ViewModel, whose setter
            // stores it as the DataContext.
            this.DataContext = null;
        }

        [Import]
        private StatusBarViewModel ViewModel
        {
            get { return this.DataContext as StatusBarViewModel; }
            set { this.DataContext = value; }
        }
    }

    /// <summary>
    /// Only Fault raises change notification; spn and fmi are filled in when the object is created
    /// in the worker loop, before it is reported.
    /// </summary>
    public class StatusBarFaultInfo: NotifyPropertyChanged
    {
        private bool _Fault;
        public bool Fault
        {
            get
            {
                return this._Fault;
            }
            set
            {
                SetProperty(ref _Fault, value, "Fault");
            }
        }
        public int spn { get; set; }
        public int fmi { get; set; }
    }

    [Export]
    public class StatusBarViewModel : StatusBaseViewModel
    {
        private IModuleCommunicationInfo _ModuleCommunication;
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value, "ModuleCommunication"); }
        }

        private Evdr0201DeviceInfo _DeviceInfo;
        public Evdr0201DeviceInfo DeviceInfo
        {
            get { return _DeviceInfo; }
            set { SetProperty(ref _DeviceInfo, value, "DeviceInfo"); }
        }

        private StatusBarFaultInfo _FaultInfo;
        public StatusBarFaultInfo FaultInfo
        {
            get { return _FaultInfo; }
            set { SetProperty(ref _FaultInfo, value, "FaultInfo"); }
        }

        private string _FaultDescription = null;
        public string FaultDescription
        {
            get { return _FaultDescription; }
            set { SetProperty(ref _FaultDescription, value, "FaultDescription"); }
        }

        /// <summary>
        /// Runs the polling loop; null until the first log-on, and replaced in LoggedOn when the
        /// current one is still busy.
        /// </summary>
        private BackgroundWorker _FaultListenerWorker = null;

        /// <summary>
        /// ViewModel constructor
        /// </summary>
        [ImportingConstructor]
        public StatusBarViewModel(IRegionManager regionManager, Evdr0201DeviceInfo deviceInfo)
            : base(regionManager)
        {
            this.DeviceInfo = deviceInfo;
            // These subscriptions drive the fault listener: LoggedOn starts polling and LoggedOff
            // stops it.
            this.DeviceInfo.LoggedOn += new Evdr0201DeviceInfo.LogOnHandler(LoggedOn);
            this.DeviceInfo.LoggedOff += new Evdr0201DeviceInfo.LogOffHandler(LoggedOff);
            this.FaultInfo = new StatusBarFaultInfo() { Fault = false 
            };
        }

        /// <summary>
        /// ViewModel constructor for design-time data binding
        /// </summary>
        public StatusBarViewModel()
            : base(null)
        {
        }

        void LoggedOn()
        {
            // An idle worker is reused, since RunWorkerAsync throws on a busy one; a busy worker
            // is detached from both handlers, asked to cancel and replaced, and its loop runs on
            // until its next cancellation check with its reports no longer reaching
            // FaultListenerUpdate.
            if (_FaultListenerWorker == null || _FaultListenerWorker.IsBusy)
            {
                if (_FaultListenerWorker != null)
                {
                    _FaultListenerWorker.DoWork -= new DoWorkEventHandler(FaultListenerDoWork);
                    _FaultListenerWorker.ProgressChanged -= new ProgressChangedEventHandler(FaultListenerUpdate);
                    _FaultListenerWorker.CancelAsync();
                }

                _FaultListenerWorker = new BackgroundWorker()
                {
                    WorkerReportsProgress = true,
                    WorkerSupportsCancellation = true
                };
                _FaultListenerWorker.DoWork += new DoWorkEventHandler(FaultListenerDoWork);
                _FaultListenerWorker.ProgressChanged += new ProgressChangedEventHandler(FaultListenerUpdate);
            }

            _FaultListenerWorker.RunWorkerAsync();
        }
        
        void LoggedOff()
        {
            // Cancellation is only requested; the display is cleared right away rather than after
            // the loop exits.
            if (_FaultListenerWorker != null && _FaultListenerWorker.IsBusy) _FaultListenerWorker.CancelAsync();

            this.FaultInfo.Fault = false;
            this.FaultDescription = string.Empty;
        }

        void FaultListenerDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            UInt32 spn = 0;
            byte fmi = 0;
            byte[] msgData = new byte[1785];
            int buffSize = 1785;

            BackgroundWorker thisBw = (BackgroundWorker)sender;
            while (true)
            {
                if (thisBw.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    return;
                }

                // Only a positive count is handled as a new message; zero or a negative result
                // falls through to the cancellation check and the pause.
                int msgsReceived = this.ModuleCommunication.J1939Receive(65226, 255, ref msgData, ref buffSize);

                if (msgsReceived > 0)
                {
                    this.ModuleCommunication.GetDtcInfo(msgData, ref spn, ref fmi);                    
                    // A fault counts as present when any of bytes 2 through 5 is non-zero; bytes
                    // 00 00 00 00 there give Fault false even if GetDtcInfo filled spn and fmi.
                    bool newFaultPresent = (msgData[2] != 0 || msgData[3] != 0 || msgData[4] != 0 || msgData[5] != 0);

                    // Progress is reported only on a change: with a current Fault true, spn 100
                    // and fmi 3, a reading with the same three values is skipped, while a change
                    // in any one of them is reported.
                    if (this.FaultInfo == null || newFaultPresent != this.FaultInfo.Fault || spn != this.FaultInfo.spn || fmi != this.FaultInfo.fmi)
                    {
                        thisBw.ReportProgress(0, new StatusBarFaultInfo() { Fault = newFaultPresent, spn = (int)spn, fmi = fmi });                        
                    }
                }

                if (thisBw.CancellationPending) 
                { 
                    doWorkEventArgs.Cancel = true; 
                    return;
                }
                // Cancellation is checked before and after each receive, so a request takes effect
                // within one receive plus this 250 ms pause.
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Runs through the synchronization context captured when RunWorkerAsync was called;
        /// replacing FaultInfo raises its change notification, and the spn and fmi text lookups are
        /// used only while a fault is present.
        /// </summary>
        void FaultListenerUpdate(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            StatusBarFaultInfo faultInfo = progressChangedEventArgs.UserState as StatusBarFaultInfo;
            if (faultInfo != null)
            {
                this.FaultInfo = faultInfo;
                if (FaultInfo.Fault)
                    this.FaultDescription = string.Format("ERROR  - {0},   '{1}'", FaultStrings.GetSpnString(faultInfo.spn), FaultStrings.GetFmiString(faultInfo.fmi));
                else
                    this.FaultDescription = string.Empty;
            }
        }
    }
}
