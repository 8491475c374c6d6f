/*
 * Drives the status bar's fault display from the device connection. A log-on event starts a
 * BackgroundWorker that keeps polling J1939 receive on the module communication. Each poll copies
 * any received message into the active-faults view model, and a new fault snapshot is reported
 * only when the fault state, spn or fmi changes. The progress handler runs on the thread that
 * started the worker, replaces FaultInfo and formats FaultDescription. A log-off requests
 * cancellation and clears the display.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using AlmeTro.Infrastructure;
using System.ComponentModel;
using AlmeTro.Modules.Ecdr0506a.Device;
using System;
using System.Collections.Generic;
using AlmeTro.Infrastructure.ModuleRequirements;
using System.Windows.Threading;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.Resources.Strings;

namespace AlmeTro.Modules.Ecdr0506a.Screens
{
    /// <summary>
    /// ViewModel exported to the container.
    /// </summary>
    [Export()]
    public class StatusBarViewModel : StatusBaseViewModel
    {
        #region Fields
        /// <summary>
        /// Used from the worker thread for receiving and for DTC decoding.
        /// </summary>
        IModuleCommunicationInfo _ModuleCommunication;
        Ecdr0506aDeviceInfo _DeviceInfo;
        /// <summary>
        /// The worker writes the latest reading count and raw message into this view model on every
        /// poll.
        /// </summary>
        ActiveFaultsViewModel _ActiveFaultsView;
        StatusBarFaultInfo _FaultInfo;
        string _FaultDescription;
        /// <summary>
        /// Reused across log-ons while idle; recreated when missing or still busy.
        /// </summary>
        BackgroundWorker _StatusBarFaultListenerWorker;
        #endregion


        #region Properties
        [Import()]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get
            {
                return _ModuleCommunication;
            }
            set
            {
                SetProperty(ref _ModuleCommunication, value);
            }
        }

        public Ecdr0506aDeviceInfo DeviceInfo
        {
            get
            {
                return _DeviceInfo;
            }
            set
            {
                SetProperty(ref _DeviceInfo, value);
            }
        }

        [Import()]
        public ActiveFaultsViewModel ActiveFaultsView
        {
            get
            {
                return _ActiveFaultsView;
            }
            set
            {
                SetProperty(ref _ActiveFaultsView, value);
            }
        }

        public StatusBarFaultInfo FaultInfo
        {
            get
            {
                return _FaultInfo;
            }
            set
            {
                SetProperty(ref _FaultInfo, value);
            }
        }

        public string FaultDescription
        {
            get
            {
                return _FaultDescription;
            }
            set
            {
                SetProperty(ref _FaultDescription, value);
            }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="regionManager"></param>
        [ImportingConstructor()]
        public StatusBarViewModel(IRegionManager regionManager, Ecdr0506aDeviceInfo deviceInfo)
            : base(regionManager)
        {
            // Because the handlers are attached here, every log-on and log-off for the life of
            // this view model starts or stops the listener.
            DeviceInfo = deviceInfo;

            // hook up device info events so we know what is going on
            DeviceInfo.LoggedOn += new Ecdr0506aDeviceInfo.LogOnHandler(LoggedOn);
            DeviceInfo.LoggedOff += new Ecdr0506aDeviceInfo.LogOffHandler(LoggedOff);

            // The listener compares each message against this initial no-fault state, so the first
            // message with an active fault or a non-zero spn or fmi is reported.
            FaultInfo = new StatusBarFaultInfo() { Fault = false };
        }

        //
        // Constructor for design time
        //
        public StatusBarViewModel()
            : base(null)
        {

        }

        private void LoggedOn(object sender, EventArgs e)
        {
            // start our status bar fault listener, this basically polls DM1's for active faults
            StartStatusBarFaultListener();
        }

        private void LoggedOff(object sender, EventArgs e)
        {
            StopStatusBarFaultListener();
        }

        /// <summary>
        /// A worker still busy, for example after a log-off whose cancel has not finished, is
        /// unhooked, cancelled and replaced, because RunWorkerAsync on a busy worker throws. An
        /// idle worker is started again as is.
        /// </summary>
        private void StartStatusBarFaultListener()
        {
            // we need to stop our current listener and re-create it
            if ((_StatusBarFaultListenerWorker == null) || (_StatusBarFaultListenerWorker.IsBusy))
            {
                if (_StatusBarFaultListenerWorker != null)
                {
                    _StatusBarFaultListenerWorker.DoWork -= StatusBarFaultListenerDoWork;
                    _StatusBarFaultListenerWorker.ProgressChanged -= StatusBarFaultListenerUpdate;
                    _StatusBarFaultListenerWorker.CancelAsync();
                }

                _StatusBarFaultListenerWorker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                _StatusBarFaultListenerWorker.DoWork += StatusBarFaultListenerDoWork;
                _StatusBarFaultListenerWorker.ProgressChanged += StatusBarFaultListenerUpdate;
            }

            // run our worker
            _StatusBarFaultListenerWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Cancellation is only requested; the worker stops at its next check, while the fault
        /// display is cleared at once.
        /// </summary>
        private void StopStatusBarFaultListener()
        {
            // send a cancel
            if ((_StatusBarFaultListenerWorker != null) && (_StatusBarFaultListenerWorker.IsBusy))
                _StatusBarFaultListenerWorker.CancelAsync();

            // reset things so they don't stick around
            FaultInfo.Fault = false;
            // Fault is changed on the existing FaultInfo object, which raises its own Fault
            // notification.
            FaultDescription = string.Empty;
        }


        /// <summary>
        /// Loops until cancellation is requested, checking before each receive and after each
        /// parse.
        /// </summary>
        private void StatusBarFaultListenerDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // build a buffer
            byte[] buffer = new byte[1785];
            // The buffer and index are passed by ref to every receive call and are reused across
            // iterations.
            int bufIndex = 1785;

            BackgroundWorker worker = (BackgroundWorker)sender;
            int readingCount;
            byte fmi = 0;
            UInt32 spn = 0;

            while (true)
            {
                // see if we are cancelling
                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    return;
                }

                // A reading count above zero means a message was received into the buffer.
                readingCount = ModuleCommunication.J1939Receive(
                    65226,
                    255,
                    ref buffer,
                    ref bufIndex);

                // save aside the message just in case the view model needs it on startup
                ActiveFaultsView.DM1_Response = readingCount;

                // parse if we have a message
                if (readingCount > 0)
                {
                    // The raw message is copied before decoding; DM1_inData must hold at least
                    // 1785 bytes or CopyTo throws.
                    buffer.CopyTo(ActiveFaultsView.DM1_inData, 0);
                    // Fills spn and fmi by ref; these locals keep their last values between polls.
                    ModuleCommunication.GetDtcInfo(buffer, ref spn, ref fmi);

                    // check fault
                    bool faultActive = ( ((buffer[2] != 0) || (buffer[3] != 0) || (buffer[4] != 0)) || (buffer[5] != 0) );

                    // report the fault ONLY if it has changed
                    if ((FaultInfo == null) || (faultActive != FaultInfo.Fault) || (spn != FaultInfo.spn) || (fmi != FaultInfo.fmi))
                    {
                        // The fault is active when any of buffer bytes 2 to 5 is non-zero.
                        // Example: FaultInfo is {false, 0, 0} and a message with byte 3 set
                        // decodes to spn 100, fmi 3, so one report is sent; the same message on
                        // the next poll sends none.
                        worker.ReportProgress(0, new StatusBarFaultInfo() { Fault = faultActive, spn = (int)spn, fmi = (int)fmi });
                    }
                }

                // see if we need to die
                if (worker.CancellationPending)
                {
                    // set flag
                    doWorkEventArgs.Cancel = true;
                    return;
                }

                // A 2 ms pause between polls.
                System.Threading.Thread.Sleep(2);
            }
        }

        /// <summary>
        /// Raised on the thread that called RunWorkerAsync, so the bound properties are set there
        /// rather than on the worker thread. A UserState that is not a StatusBarFaultInfo is
        /// ignored.
        /// </summary>
        private void StatusBarFaultListenerUpdate(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            // deserialize our fault info
            StatusBarFaultInfo faultInfo = progressChangedEventArgs.UserState as StatusBarFaultInfo;
            if (faultInfo != null)
            {
                FaultInfo = faultInfo;

                // set the description
                if (FaultInfo.Fault)
                {
                    // Produces text such as "ERROR  - <spn text>,   '<fmi text>'" from the fault
                    // string lookups.
                    FaultDescription = string.Format("ERROR  - {0},   '{1}'", FaultStrings.GetSpnString(faultInfo.spn), FaultStrings.GetFmiString(faultInfo.fmi));
                }
                else
                    FaultDescription = string.Empty;
            }

        }

    }
}
