/*
 * Drives a device monitor screen. It lets the user hold manual command values for two coils, A and
 * B, charts feedback currents and an input signal over a rolling time window, and exports the
 * charted points to CSV. LoggedOn starts a BackgroundWorker whose ChartWork loop resends manual
 * commands over the module connection before their configured timeouts run out, and samples
 * feedback. Samples reach MonitorProgress, which trims DataSeries to the last TimeBase seconds and
 * moves the axis window. LoadSpns copies device parameters into private fields that the loop
 * reads, and reloads them when a subscribed parameter raises PropertyChanged. LoggedOff clears
 * manual control and cancels the worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using DmcLib.Logging;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Evdr0201.Device;
using AlmeTro.Modules.Evdr0201.Enums;
using Microsoft.Win32;
using Telerik.Windows.Data;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    /// <summary>
    /// Exported for composition; ModuleCommunication arrives through the import below rather than
    /// being constructed here.
    /// </summary>
    [System.ComponentModel.Composition.Export]
    public class MonitorViewModel : Evdr0201WorkspaceBaseViewModel
    {
        private IModuleCommunicationInfo _ModuleCommunication;

        [System.ComponentModel.Composition.Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get
            {
                return _ModuleCommunication;
            }
            set
            {
                SetProperty(ref _ModuleCommunication, value, () => ModuleCommunication);
            }
        }

        /// <summary>
        /// Backing values for the manual-control flags and command values; the getters of the
        /// checked flags may reset their flag to false when read.
        /// </summary>
        bool _A_ManualControlChecked;
        int _ACommandValue;
        bool _B_ManualControlChecked;
        int _BCommandValue;


        /// <summary>
        /// Units text for the configured input mode, looked up under this property's name; Format
        /// with no arguments only turns doubled braces in the text into single ones.
        /// </summary>
        public string InputUnits
        {
            get
            {
                string msg = GetAndMonitorInputConfigurationMode("InputUnits").GetUnits();
                return string.Format(msg, new object[0]);
            }
        }

        /// <summary>
        /// Manual control for A is offered only when the A input mode parameter exists and holds 2;
        /// a missing parameter disables it.
        /// </summary>
        public bool A_ManualControlEnabled
        {
            get
            {
                var spnAInputMode = GetAndMonitorParameter(Enums.SPN.AInputMode, "A_ManualControlEnabled");
                if (spnAInputMode != null && spnAInputMode.DefaultValue == 2)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Reading this enforces the mode rule: if the A input mode exists but is not 2, the stored
        /// flag is cleared without a change notification. The worker loop reads this getter on
        /// every pass, so a mode change stops manual sending on the next pass. If the parameter is
        /// missing, the stored flag is returned as is.
        /// </summary>
        public bool A_ManualControlChecked
        {
            get
            {
                var spnAInputMode = GetAndMonitorParameter(Enums.SPN.AInputMode, "A_ManualControlChecked");
                if (spnAInputMode != null && spnAInputMode.DefaultValue != 2)
                {
                    _A_ManualControlChecked = false;
                    return false;
                }
                return _A_ManualControlChecked;
            }
            set
            {
                SetProperty(ref _A_ManualControlChecked, value, () => A_ManualControlChecked);
            }
        }

        /// <summary>
        /// Upper end of the A command range; ACommandValue is checked against 0..10000 and later
        /// cast to ulong for transmission.
        /// </summary>
        public int ACommandMax
        {
            get { return 10000; }
        }

        public int ACommandValue
        {
            get
            {
                return _ACommandValue;
            }

            set
            {
                CheckLimits(value, 0, ACommandMax);
                SetProperty(ref _ACommandValue, value, () => ACommandValue);
            }
        }

        /// <summary>
        /// B can be driven manually only when B is in mode 2 and either A is not in mode 2 or A and
        /// B differ in PGN or start bit. For example, both in mode 2 with an equal PGN and an equal
        /// start bit gives false, since B would address the same field that A controls. The null
        /// check covers the input modes and PGNs only; the start-bit values are used directly.
        /// </summary>
        public bool B_ManualControlEnabled
        {
            get
            {
                var spnBInputMode = GetAndMonitorParameter(Enums.SPN.BInputMode, "B_ManualControlEnabled");
                var spnAInputMode = GetAndMonitorParameter(Enums.SPN.AInputMode, "B_ManualControlEnabled");
                var spnAPGN = GetAndMonitorParameter(Enums.SPN.APGN, "B_ManualControlEnabled");
                var spnBPGN = GetAndMonitorParameter(Enums.SPN.BPGN, "B_ManualControlEnabled");
                var spnAStartBit = GetAndMonitorParameter(Enums.SPN.AStartBit, "B_ManualControlEnabled");
                var spnBStartBit = GetAndMonitorParameter(Enums.SPN.BStartBit, "B_ManualControlEnabled");

                if (spnBInputMode != null && spnAInputMode != null && spnAPGN != null && spnBPGN != null)
                {
                    if (spnBInputMode.DefaultValue == 2 && (spnAInputMode.DefaultValue != 2 || (spnAPGN.DefaultValue != spnBPGN.DefaultValue || spnAStartBit.DefaultValue != spnBStartBit.DefaultValue)))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same clearing rule as A_ManualControlChecked, keyed on the B input mode.
        /// </summary>
        public bool B_ManualControlChecked
        {
            get
            {
                var spnBInputMode = GetAndMonitorParameter(Enums.SPN.BInputMode, "B_ManualControlChecked");
                if (spnBInputMode != null && spnBInputMode.DefaultValue != 2)
                {
                    _B_ManualControlChecked = false;
                    return false;
                }
                else
                    return _B_ManualControlChecked;
            }

            set
            {
                SetProperty(ref _B_ManualControlChecked, value, () => B_ManualControlChecked);
            }
        }

        public int BCommandMax
        {
            get { return 10000; }
        }

        /// <summary>
        /// Checked against 0..BCommandMax before storing, as for ACommandValue.
        /// </summary>
        public int BCommandValue
        {
            get
            {
                return _BCommandValue;
            }

            set
            {
                CheckLimits(value, 0, BCommandMax);
                SetProperty(ref _BCommandValue, value, () => BCommandValue);
            }
        }

        #region Charting

        /// <summary>
        /// Latest sample, shown apart from the series; it is set to null when charting stops or the
        /// worker fails.
        /// </summary>
        MonitorProgressData _CurrentData;
        public MonitorProgressData CurrentData
        {
            get
            {
                return _CurrentData;
            }
            set
            {
                SetProperty(ref _CurrentData, value, () => CurrentData);
            }
        }

        private RadObservableCollection<MonitorProgressData> _DataSeries;

        /// <summary>
        /// Created lazily with two zero points, one stamped TimeBase seconds after the current time
        /// and one at the current time, so the chart has a span before any sample arrives;
        /// StartCharting clears them.
        /// </summary>
        public RadObservableCollection<MonitorProgressData> DataSeries
        {
            get
            {
                if (_DataSeries == null)
                {
                    _DataSeries = new RadObservableCollection<MonitorProgressData>
                        {
                        new MonitorProgressData { ACurrent = 0, BCurrent = 0, InputSignal = 0, TimeStamp = DateTime.Now.AddSeconds(TimeBase) },
                        new MonitorProgressData { ACurrent = 0, BCurrent = 0, InputSignal = 0, TimeStamp = DateTime.Now }
                        };
                }
                return _DataSeries;
            }
            set
            {
                SetProperty(ref _DataSeries, value, () => DataSeries);
            }
        }

        DateTime _XMin;
        public DateTime XMin
        {
            get
            {
                return _XMin;
            }
            set
            {
                SetProperty(ref _XMin, value, () => XMin);
            }
        }

        DateTime _XMax;
        public DateTime XMax
        {
            get
            {
                return _XMax;
            }
            set
            {
                SetProperty(ref _XMax, value, () => XMax);
            }
        }

        decimal _XInterval;
        public decimal XInterval
        {
            get { return _XInterval; }
            set { SetProperty(ref _XInterval, value, () => XInterval); }
        }

        /// <summary>
        /// Length of the retained history in seconds; MonitorProgress drops points older than this.
        /// </summary>
        int _TimeBase = 10;
        public int TimeBase
        {
            get { return _TimeBase; }
            set
            {
                // TimeBase is an absolute, it is not serialized therefore there is no parameter dependency.
                // LimitChecking doesn't need to handle it
                CheckLimits(value, 1, 600);
                SetProperty(ref _TimeBase, value, () => TimeBase);
            }
        }

        int _ZoomTimeBase = 10;
        /// <summary>
        /// Visible window width in seconds; the range passed to CheckLimits ties it to TimeBase.
        /// When the value actually changes, the axis is recomputed at once instead of waiting for
        /// the next sample.
        /// </summary>
        public int ZoomTimeBase
        {
            get { return _ZoomTimeBase; }
            set
            {
                CheckLimits(value, 1, TimeBase);
                if (SetProperty(ref _ZoomTimeBase, value, () => ZoomTimeBase))
                    UpdateXAxis();
            }
        }

        bool _Charting;
        /// <summary>
        /// ChartingCommandText depends on this flag, so its change notification is raised together
        /// with it.
        /// </summary>
        public bool Charting
        {
            get { return _Charting; }
            set
            {
                if (SetProperty(ref _Charting, value, () => Charting))
                    FirePropertyChanged("ChartingCommandText");
            }
        }

        /// <summary>
        /// Shows "Start Charting" only when the device is known, online and not charting; with no
        /// device or an offline device it reads "Stop Charting".
        /// </summary>
        public string ChartingCommandText
        {
            get
            {
                if (DeviceInfo != null && DeviceInfo.Online && Charting == false)
                    return "Start Charting";
                else
                    return "Stop Charting";
            }
        }

        ICommand _ChartingCommand;
        public ICommand ChartingCommand
        {
            // Stays null until DeviceInfo is available, then is created once; whether it can
            // execute follows DeviceInfo.CanLogOff.
            get
            {
                if (_ChartingCommand == null && DeviceInfo != null)
                    _ChartingCommand = new RelayCommand(o => ToggleCharting(), o => DeviceInfo.CanLogOff);
                return _ChartingCommand;
            }
        }

        public ICommand ExportCommand { get; private set; }
        #endregion

        #region C'tor, LoggedOn, LoggedOff
        public MonitorViewModel()
        {
            ExportCommand = new RelayCommand(o => Export());
        }



        /// <summary>
        /// Charting starts automatically on log-on; StartCharting still does nothing without
        /// project data or a connection.
        /// </summary>
        public override void LoggedOn()
        {
            StartCharting();
        }

        /// <summary>
        /// Manual control is cleared and both commands are zeroed before cancelling, so no stale
        /// command value remains for a later session.
        /// </summary>
        public override void LoggedOff()
        {
            A_ManualControlChecked = false;
            B_ManualControlChecked = false;
            ACommandValue = 0;
            BCommandValue = 0;
            StopCharting();
        }
        #endregion

        #region Charting Related Methods
        /// <summary>
        /// The worker and the parameter snapshot it reads; LoadSpns writes the snapshot fields and
        /// ChartWork reads them on the worker thread.
        /// </summary>
        BackgroundWorker _ChartWorker = null;
        CoilInputType _ACoilInputType;
        int _APgn;
        int _AStartBit;
        int _ATimeout;

        CoilInputType _BCoilInputType;
        int _BPgn;
        int _BStartBit;
        int _BTimeout;

        uint _TxExternalInputTransmissionRate;
        int _TxExternalInputPGN;

        int _InputAxisMax;
        int _InputDivider;
        int _InputAxisInterval;
        string _InputAxisTitle;
        int _InputDecimalPlaces;

        /// <summary>
        /// A new worker is built when none exists or when the current one is busy but already asked
        /// to cancel. In the second case the old worker's progress and work handlers are detached
        /// so its remaining output no longer reaches this chart. The worker starts only when
        /// project data exists, it is idle and the module reports a connection. Parameters are
        /// reloaded right before the start so the loop begins with current values.
        /// </summary>
        private void StartCharting()
        {
            if (_ChartWorker == null || (_ChartWorker.IsBusy && _ChartWorker.CancellationPending))
            {
                if (_ChartWorker != null)
                {
                    _ChartWorker.ProgressChanged -= MonitorProgress;
                    _ChartWorker.DoWork -= ChartWork;
                }
                _ChartWorker = new BackgroundWorker
                {
                    WorkerReportsProgress = true,
                    WorkerSupportsCancellation = true
                };
                _ChartWorker.ProgressChanged += MonitorProgress;
                _ChartWorker.DoWork += ChartWork;
                _ChartWorker.RunWorkerCompleted += ChartCompleted;
            }
            if (ProjectData != null && !_ChartWorker.IsBusy && ModuleCommunication.IsConnected())
            {
                DataSeries.Clear();
                LoadSpns(null, null);
                _ChartWorker.RunWorkerAsync();

                Charting = true;
            }
        }

        /// <summary>
        /// Only an error changes state here: it clears the current sample and the Charting flag. A
        /// CAN communication fault also logs the device off, while any other error is traced and
        /// shown. A normal cancellation leaves the state as StopCharting set it.
        /// </summary>
        private void ChartCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                CurrentData = null;
                Charting = false;
            }
            if (e.Error is CanCommunicationFaultException)
            {
                MessageBox.Show("CAN Communication Fault");
                DeviceInfo.LogOff();
            }
            else if (e.Error != null)
            {
                Log.Trace("Monitor screen charting background worker failed: " + e.Error);
                MessageBox.Show(e.Error.Message);
            }
        }

        /// <summary>
        /// Cancellation is only requested, and the loop notices it at the top of its next pass;
        /// CurrentData and Charting are cleared at once, without waiting for the worker to end.
        /// </summary>
        private void StopCharting()
        {
            if (_ChartWorker != null && _ChartWorker.IsBusy)
            {
                _ChartWorker.CancelAsync();
                CurrentData = null;
                Charting = false;
            }
        }

        /// <summary>
        /// Does nothing while the device is offline.
        /// </summary>
        private void ToggleCharting()
        {
            if (DeviceInfo.Online)
            {
                if (Charting)
                    StopCharting();
                else
                    StartCharting();
            }
        }


        /// <summary>
        /// Setting this also notifies InputAxisMaxChart, which is derived from it.
        /// </summary>
        public int InputAxisMax
        {
            get
            {
                return _InputAxisMax;
            }
            set
            {
                SetProperty(ref _InputAxisMax, value, () => InputAxisMax);
                FirePropertyChanged("InputAxisMaxChart");
            }
        }

        public int InputDivider
        {
            get
            {
                return _InputDivider;
            }
            set
            {
                SetProperty(ref _InputDivider, value, () => InputDivider);
            }
        }

        /// <summary>
        /// Adds 5% above the scale maximum; for example 100 gives 105.
        /// </summary>
        public decimal InputAxisMaxChart
        {
            get
            {
                return _InputAxisMax * 1.05m;
            }
        }

        public int InputAxisInterval
        {
            get
            {
                return _InputAxisInterval;
            }
            set
            {
                SetProperty(ref _InputAxisInterval, value, () => InputAxisInterval);
            }
        }

        public string InputAxisTitle
        {
            get
            {
                return _InputAxisTitle;
            }
            set
            {
                SetProperty(ref _InputAxisTitle, value, () => InputAxisTitle);
            }
        }

        public int InputDecimalPlaces
        {
            get
            {
                return _InputDecimalPlaces;
            }
            set
            {
                SetProperty(ref _InputDecimalPlaces, value, () => InputDecimalPlaces);
            }
        }

        /// <summary>
        /// Loop counters that go up by one per pass of ChartWork. A_TimeCount and B_TimeCount count
        /// passes since the last command send, and plot_Timeout counts passes since the last
        /// sample.
        /// </summary>
        public uint A_TimeCount;
        public uint B_TimeCount;
        public uint plot_Timeout;
        /// <summary>
        /// Has the PropertyChanged handler signature, so it serves both for the initial load
        /// (called with nulls) and as the handler on each parameter it reads; a change to any of
        /// them reloads the whole snapshot. Each handler is removed before it is added, so repeated
        /// loads keep one subscription per parameter. A missing parameter leaves the previous field
        /// value in place.
        /// </summary>
        private void LoadSpns(object o, PropertyChangedEventArgs e)
        {
            Log.Trace("Loading and subscribing to SPNs for monitor screen");
            if (ProjectData != null)
            {
                var spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520203);
                if (spn != null)
                {
                    _APgn = (int)spn.DefaultValue;
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520204);
                if (spn != null)
                {
                    _AStartBit = (int)spn.DefaultValue;
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520206);
                if (spn != null)
                {
                    _ATimeout = (int)spn.DefaultValue;
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520202);
                if (spn != null)
                {
                    _ACoilInputType = (CoilInputType)(int)(spn.DefaultValue);
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520221);
                if (spn != null)
                {
                    _BPgn = (int)spn.DefaultValue;
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520222);
                if (spn != null)
                {
                    _BStartBit = (int)spn.DefaultValue;
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520224);
                if (spn != null)
                {
                    _BTimeout = (int)spn.DefaultValue;
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }
                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520220);
                if (spn != null)
                {
                    _BCoilInputType = (CoilInputType)(int)(spn.DefaultValue);
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                // The input mode sets the axis scale, divider, units and decimals. The interval is
                // a fifth of the maximum by integer division: a maximum of 12 gives 2, and a
                // maximum below 5 gives 0.
                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520196);
                if (spn != null)
                {
                    InputConfigurationMode ic = (InputConfigurationMode)(int)(spn.DefaultValue);
                    InputAxisMax = ic.GetMaxScale();
                    InputDivider = ic.GetDivider();
                    InputAxisInterval = InputAxisMax / 5;
                    InputAxisTitle = ic.GetUnits();
                    InputDecimalPlaces = ic.GetDecimalPlaces();

                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520201);
                if (spn != null)
                {
                    _TxExternalInputTransmissionRate = (uint)spn.DefaultValue;
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520198);
                if (spn != null)
                {
                    _TxExternalInputPGN = (int)spn.DefaultValue;
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520197);
                if (spn != null)
                {
                    // Only a stored value of 1 enables reading the external input; with any other
                    // value the input is charted as 0.
                    _TxExternalInputEnable = spn.DefaultValue == 1 ? true : false;
                    spn.PropertyChanged -= LoadSpns;
                    spn.PropertyChanged += LoadSpns;
                }

                // This start bit is read but not subscribed, so a change to it alone triggers no
                // reload; it is picked up when another parameter changes or charting restarts.
                spn = ProjectData.Control.FirstOrDefault(p => p.Spn == 520199);
                if (spn != null)
                {
                    _TxExternalStartBit = Convert.ToByte(spn.DefaultValue);
                }
            }
        }





        bool _TxExternalInputEnable;
        byte _TxExternalStartBit;

        decimal _PrevInputSignal = 0;
        DateTime _PrevInputSignalRead;

        /// <summary>
        /// Keeps a local copy of _ChartWorker, so this loop checks its own worker's cancellation
        /// even after StartCharting has replaced the field with a new worker. The connection is
        /// checked once; if it is down, the method returns at once.
        /// </summary>
        private void ChartWork(object sender, DoWorkEventArgs e)
        {
            Log.Trace("Monitor screen charting background worker starting");
            BackgroundWorker worker = _ChartWorker;


            if (ModuleCommunication.IsConnected())
            {
                while (true)
                {

                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }

                    // A is sent on its own unless A and B share a PGN and B is a J1939 input; in
                    // that case the combined send below covers it.
                    if (A_ManualControlChecked && !(_APgn == _BPgn && _BCoilInputType == CoilInputType.J1939)) // for time outs
                    {
                        // Resends when 60% of the A timeout has passed in loop counts; with
                        // _ATimeout at 500, that is every 300 counts. The counter resets even when
                        // the A input is not J1939 and nothing is sent.
                        if (A_TimeCount >= 0.6*_ATimeout)
                        {
                            // Use A Coil
                            if(_ACoilInputType == CoilInputType.J1939)
                                OnlineData.transmit(_APgn, _AStartBit, (ulong)ACommandValue, ModuleCommunication);
                            A_TimeCount = 0;
                        }

                    }
                    // B is sent on its own unless A is also under manual control on the same PGN
                    // with a J1939 A input.
                    if (B_ManualControlChecked && !(A_ManualControlChecked && _APgn == _BPgn && _ACoilInputType == CoilInputType.J1939))// for time outs
                    {
                        if (B_TimeCount >= 0.6*_BTimeout)
                        {
                            // Use B Coil
                            if(_BCoilInputType == CoilInputType.J1939)
                                OnlineData.transmit(_BPgn, _BStartBit, (ulong)BCommandValue, ModuleCommunication);
                            B_TimeCount = 0;
                        }
                    }

                    //To accommondate transmit 2 commands in a single pgn transmit message.
                    if (A_ManualControlChecked && _APgn == _BPgn && _ACoilInputType == CoilInputType.J1939 && _BCoilInputType == CoilInputType.J1939)
                    {
                        if (A_TimeCount >= 0.6*_ATimeout || B_TimeCount >= 0.8*_BTimeout)
                        {
                            // Use A Coil
                            if(_ACoilInputType == CoilInputType.J1939)
                                OnlineData.transmit(_APgn, _AStartBit, (ulong)ACommandValue, _BStartBit, (ulong)BCommandValue, ModuleCommunication);
                            A_TimeCount = 0;
                            B_TimeCount = 0;
                        }
                    }


                    // A sample is taken once plot_Timeout reaches 100. Because the counter is
                    // reset to 20, later samples come every 80 passes, and both send counters also
                    // advance by 20 at each sample.
                    if (plot_Timeout >= 100)
                    {
                        plot_Timeout = 20;
                        A_TimeCount += 20;
                        B_TimeCount += 20;

                        

                        int feedbackA = 0, feedbackB = 0;
                        decimal tempInputSignal = 0;
                        if (_TxExternalInputEnable)
                        {
                            // The raw reading is multiplied by the axis maximum and divided by
                            // 10000; for example, a raw 5000 with InputAxisMax at 100 gives 50.
                            tempInputSignal = ((decimal)OnlineData.InputSignal(ModuleCommunication, _TxExternalInputPGN, _TxExternalStartBit) * InputAxisMax) / 10000;
                        }
                        else
                        {
                            tempInputSignal = 0;
                        }

                        // A -1 from either feedback read ends the session: LoggedOff clears manual
                        // control and cancels this worker, and the device is logged off. Because
                        // of the short-circuit OR, B is not read after a failed A read, and no
                        // sample is reported for this pass.
                        if (OnlineData.FeedbackCurrentA(ModuleCommunication, ref feedbackA) == -1 || OnlineData.FeedbackCurrentB(ModuleCommunication, ref feedbackB) == -1)
                        {
                            LoggedOff();
                            DeviceInfo.LogOff();
                        }
                        else
                        {
                            // ReportProgress hands the sample to MonitorProgress on the
                            // synchronization context captured when the worker was started.
                            worker.ReportProgress(0, new MonitorProgressData
                            {
                                ACurrent = feedbackA,
                                BCurrent = feedbackB,
                                InputSignal = tempInputSignal,
                                TimeStamp = DateTime.Now
                            });
                        }
                    }
                    // The 1 ms sleep is the loop's only pacing, so the counters count passes
                    // rather than measured time.
                    System.Threading.Thread.Sleep(1);
                    A_TimeCount += 1;
                    B_TimeCount += 1;
                    plot_Timeout += 1;
                }
                Log.Trace("Monitor screen charting background worker ending");
            }
        }

        /// <summary>
        /// Removes points older than TimeBase seconds one at a time, then stores and appends the
        /// new sample and moves the axis to it. With TimeBase at 10, a point stamped 10.5 s ago is
        /// removed. Samples are appended in time order, so the old points lie at the front of the
        /// series.
        /// </summary>
        private void MonitorProgress(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            if (progressChangedEventArgs.UserState is MonitorProgressData)
            {
                var recent = progressChangedEventArgs.UserState as MonitorProgressData;
                var chartStart = DateTime.Now.AddSeconds(-TimeBase);
                MonitorProgressData p;
                while ((p = DataSeries.FirstOrDefault(d => d.TimeStamp < chartStart)) != null)
                {
                    DataSeries.Remove(p);
                }
                CurrentData = recent;
                DataSeries.Add(recent);
                UpdateXAxis();
            }
        }

        /// <summary>
        /// The window ends at the newest sample and spans ZoomTimeBase seconds, with a tenth of
        /// that as the step: 10 gives 1 and 5 gives 0.5. With an empty series nothing changes.
        /// </summary>
        private void UpdateXAxis()
        {
            var recentData = DataSeries.LastOrDefault();
            if (recentData != null)
            {
                XMax = recentData.TimeStamp;
                XMin = recentData.TimeStamp.AddSeconds(-ZoomTimeBase);
                XInterval = (decimal)ZoomTimeBase / 10;
            }
        }

        #endregion

        /// <summary>
        /// Writes a header and one row per retained point, with the time shown to whole seconds, so
        /// rows sampled within the same second share a time value. Any exception while writing, not
        /// only a file in use, shows the same in-use message.
        /// </summary>
        private void Export()
        {
            Log.Trace("Monitor screen exporting chart data");
            SaveFileDialog dialog = new SaveFileDialog { Filter = "CSV (*.CSV)|*.CSV", Title = "Export chart data to CSV" };
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    using (StreamWriter sw = new StreamWriter(dialog.FileName))
                    {
                        sw.WriteLine("\"Time\", \"A Coil Current\", \"B Coil Current\", \"Input Signal\"");
                        foreach (var data in DataSeries)
                        {
                            sw.WriteLine("{0:HH:mm:ss}, {1}, {2}, {3}", data.TimeStamp, data.ACurrent, data.BCurrent, data.InputSignal);
                        }
                    }

                }
                catch
                {
                    MessageBox.Show("File cannot be saved, it is in use by another program", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

            }

        }
    }
}
