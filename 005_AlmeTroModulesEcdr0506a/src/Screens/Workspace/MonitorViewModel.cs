/*
 * Drives a live chart of up to four device values chosen by number. Setting any MonitorParm
 * recomputes IsMonitorAvailable, which starts or stops a BackgroundWorker. While any parm is
 * nonzero, the worker loop in ChartWork polls OnlineData.ExternalInput for each selected parm,
 * once every 80 counted iterations after the first query, and reports each MonitorProgressData
 * sample. MonitorProgress appends that sample to DataSeries, trims points older than TimeBase
 * seconds and lets UpdateXAxis move the X window by ZoomTimeBase. Per-channel autoscale flags
 * choose between open-ended Y bounds and a 0 to 65535 range, and the Input, Output and Monitor
 * strings supply each channel's label. A failed read logs off and surfaces through ChartCompleted,
 * and Export saves the retained points as CSV.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using DmcLib.Logging;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.Device;
using AlmeTro.Modules.Ecdr0506a.Enums;
using Microsoft.Win32;
using Telerik.Windows.Data;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    using System.ComponentModel.Composition;
    using System.IO;

    /// <summary>
    /// Exported through MEF, so the composition container can create it and fill the
    /// ModuleCommunication import. Charting state, Y-axis bounds and channel labels all live in
    /// this one view model.
    /// </summary>
    [Export]
    public class MonitorViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        /// <summary>
        /// Backing field for the imported link. StartCharting and ChartWork ask it whether the link
        /// is connected, and ChartWork passes it to ExternalInput for every read.
        /// </summary>
        private IModuleCommunicationInfo _ModuleCommunication;

        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get
            {
                return _ModuleCommunication;
            }
            set
            {
                SetProperty(ref _ModuleCommunication, value, "ModuleCommunication");
            }
        }


        // when it is time to query the target, check the availability of the monitor function
        // no point in continuing to plot or in filling the list, either if no parms are selected

        private bool _IsMonitorAvailable;


        /// <summary>
        /// Raises a change notification under the name MonitorParms without changing any state, so
        /// bindings to that name re-read their source.
        /// </summary>
        public void SetMonitorParms()
        {
            FirePropertyChanged("MonitorParms");
        }

        // defaults at 0 so that if check is pressed before entering a parm, nothing will happen
        private int _MonitorParm1 = 0;
        /// <summary>
        /// Parm number charted in the first channel, where 0 means the channel is unused. Label1,
        /// MonitorParm1IsChecked and MonitorParm1IsVisible are computed from it, so each set raises
        /// their notifications too. The other three parms repeat this pattern for their own
        /// channel.
        /// </summary>
        public int MonitorParm1
        {
            get
            {
                return _MonitorParm1;
            }
            set
            {
                // Negative input is clamped to 0, which deselects the channel; for example -5
                // stores 0 and collapses the channel.
                if(value < 0)
                {
                    SetProperty(ref _MonitorParm1, 0, "MonitorParm1");
                }
                else
                {
                    SetProperty(ref _MonitorParm1, value, "MonitorParm1");
                }
                // The true assigned here is not what gets stored. The IsMonitorAvailable setter
                // recomputes availability from all four parms and starts or stops charting, so
                // clearing the last nonzero parm ends the worker loop.
                IsMonitorAvailable = true;
                FirePropertyChanged("Label1");
                FirePropertyChanged("MonitorParm1IsChecked");
                FirePropertyChanged("MonitorParm1IsVisible");
            }
        }
        private int _MonitorParm2 = 0;
        /// <summary>
        /// Second channel, with the same clamping, recomputation and notifications as MonitorParm1.
        /// </summary>
        public int MonitorParm2
        {
            get
            {
                return _MonitorParm2;
            }
            set
            {
                if(value < 0)
                {
                    SetProperty(ref _MonitorParm2, 0, "MonitorParm2");
                }
                else
                {
                    SetProperty(ref _MonitorParm2, value, "MonitorParm2");
                }
                IsMonitorAvailable = true;
                FirePropertyChanged("Label2");
                FirePropertyChanged("MonitorParm2IsChecked");
                FirePropertyChanged("MonitorParm2IsVisible");
            }
        }
        private int _MonitorParm3 = 0;
        /// <summary>
        /// Third channel, with the same clamping, recomputation and notifications as MonitorParm1.
        /// </summary>
        public int MonitorParm3
        {
            get
            {
                return _MonitorParm3;
            }
            set
            {
                if(value < 0)
                {
                    SetProperty(ref _MonitorParm3, 0, "MonitorParm3");
                }
                else
                {
                    SetProperty(ref _MonitorParm3, value, "MonitorParm3");
                }
                IsMonitorAvailable = true;
                FirePropertyChanged("Label3");
                FirePropertyChanged("MonitorParm3IsChecked");
                FirePropertyChanged("MonitorParm3IsVisible");
            }
        }
        private int _MonitorParm4 = 0;
        /// <summary>
        /// Fourth channel, with the same clamping, recomputation and notifications as MonitorParm1.
        /// </summary>
        public int MonitorParm4
        {
            get
            {
                return _MonitorParm4;
            }
            set
            {
                if(value < 0)
                {
                    SetProperty(ref _MonitorParm4, 0, "MonitorParm4");
                }
                else
                {
                    SetProperty(ref _MonitorParm4, value, "MonitorParm4");
                }
                IsMonitorAvailable = true;
                FirePropertyChanged("Label4");
                FirePropertyChanged("MonitorParm4IsChecked");
                FirePropertyChanged("MonitorParm4IsVisible");
            }
        }

        /// <summary>
        /// Name for channel 1, found by casting the parm number to MonitorSPN and looking it up in
        /// GetMonLabel. A value with no matching case yields an empty string.
        /// </summary>
        public String Label1
        {
            get
            {
                return GetMonLabel((MonitorSPN)MonitorParm1);
            }
        }
        public String Label2
        {
            get
            {
                return GetMonLabel((MonitorSPN)MonitorParm2);
            }
        }
        public String Label3
        {
            get
            {
                return GetMonLabel((MonitorSPN)MonitorParm3);
            }
        }
        public String Label4
        {
            get
            {
                return GetMonLabel((MonitorSPN)MonitorParm4);
            }
        }

        /// <summary>
        /// A channel counts as checked only while its parm number is nonzero. ChartWork and
        /// IsMonitorAvailable use the same zero test.
        /// </summary>
        public bool MonitorParm1IsChecked
        {
            get
            {
                return MonitorParm1 != 0;
            }
        }
        public bool MonitorParm2IsChecked
        {
            get
            {
                return MonitorParm2 != 0;
            }
        }
        public bool MonitorParm3IsChecked
        {
            get
            {
                return MonitorParm3 != 0;
            }
        }
        public bool MonitorParm4IsChecked
        {
            get
            {
                return MonitorParm4 != 0;
            }
        }

        /// <summary>
        /// True when the channel's Y bounds are user-set, that is, autoscale is off. The autoscale
        /// setters raise its notification.
        /// </summary>
        public bool MonitorParm1IsManual
        {
            get
            {
                return !MonitorParm1AutoScaleIsChecked;
            }
        }
        public bool MonitorParm2IsManual
        {
            get
            {
                return !MonitorParm2AutoScaleIsChecked;
            }
        }
        public bool MonitorParm3IsManual
        {
            get
            {
                return !MonitorParm3AutoScaleIsChecked;
            }
        }
        public bool MonitorParm4IsManual
        {
            get
            {
                return !MonitorParm4AutoScaleIsChecked;
            }
        }

        /// <summary>
        /// Collapses the channel's UI while its parm is 0, so only selected channels take up space.
        /// </summary>
        public Visibility MonitorParm1IsVisible
        {
            get
            {
                return MonitorParm1IsChecked ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public Visibility MonitorParm2IsVisible
        {
            get
            {
                return MonitorParm2IsChecked ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public Visibility MonitorParm3IsVisible
        {
            get
            {
                return MonitorParm3IsChecked ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public Visibility MonitorParm4IsVisible
        {
            get
            {
                return MonitorParm4IsChecked ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Autoscale starts on, which matches the open-ended initial MaxValue and the zero
        /// MinValue.
        /// </summary>
        private bool _MonitorParm1AutoScaleIsChecked = true;
        public bool MonitorParm1AutoScaleIsChecked
        {
            get
            {
                return _MonitorParm1AutoScaleIsChecked;
            }
            set
            {
                // The flag is stored before the bounds are written. That way the Max and Min
                // getters and setters below already see the new mode when they run.
                SetProperty(ref _MonitorParm1AutoScaleIsChecked, value, "MonitorParm1AutoScaleIsChecked");
                if(value == true)
                {
                    // In auto mode the Max setter skips its range check because the value is
                    // infinity. The Min setter then reads MaxValue as infinity and skips its check
                    // as well.
                    MonitorParm1MaxValue = Double.PositiveInfinity;
                    MonitorParm1MinValue = 0;
                }
                else
                {
                    // Manual mode resets the bounds to the full 16-bit span, where 0xFFFF is
                    // 65535. The Max setter checks 65535 against MinValue + 1 to 65535, and the
                    // Min setter then checks 0 against 0 to 65534.
                    MonitorParm1MaxValue = 0xFFFF;
                    MonitorParm1MinValue = 0;
                }
                FirePropertyChanged("MonitorParm1IsManual");
            }
        }
        private bool _MonitorParm2AutoScaleIsChecked = true;
        /// <summary>
        /// Same mode switch and ordering as channel 1, for channel 2.
        /// </summary>
        public bool MonitorParm2AutoScaleIsChecked
        {
            get
            {
                return _MonitorParm2AutoScaleIsChecked;
            }
            set
            {
                SetProperty(ref _MonitorParm2AutoScaleIsChecked, value, "MonitorParm2AutoScaleIsChecked");
                if(value == true)
                {
                    MonitorParm2MaxValue = Double.PositiveInfinity;
                    MonitorParm2MinValue = 0;
                }
                else
                {
                    MonitorParm2MaxValue = 0xFFFF;
                    MonitorParm2MinValue = 0;
                }
                FirePropertyChanged("MonitorParm2IsManual");
            }
        }
        private bool _MonitorParm3AutoScaleIsChecked = true;
        /// <summary>
        /// Same mode switch and ordering as channel 1, for channel 3.
        /// </summary>
        public bool MonitorParm3AutoScaleIsChecked
        {
            get
            {
                return _MonitorParm3AutoScaleIsChecked;
            }
            set
            {
                SetProperty(ref _MonitorParm3AutoScaleIsChecked, value, "MonitorParm3AutoScaleIsChecked");
                if(value == true)
                {
                    MonitorParm3MaxValue = Double.PositiveInfinity;
                    MonitorParm3MinValue = 0;
                }
                else
                {
                    MonitorParm3MaxValue = 0xFFFF;
                    MonitorParm3MinValue = 0;
                }
                FirePropertyChanged("MonitorParm3IsManual");
            }
        }
        private bool _MonitorParm4AutoScaleIsChecked = true;
        /// <summary>
        /// Same mode switch and ordering as channel 1, for channel 4.
        /// </summary>
        public bool MonitorParm4AutoScaleIsChecked
        {
            get
            {
                return _MonitorParm4AutoScaleIsChecked;
            }
            set
            {
                SetProperty(ref _MonitorParm4AutoScaleIsChecked, value, "MonitorParm4AutoScaleIsChecked");
                if(value == true)
                {
                    MonitorParm4MaxValue = Double.PositiveInfinity;
                    MonitorParm4MinValue = 0;
                }
                else
                {
                    MonitorParm4MaxValue = 0xFFFF;
                    MonitorParm4MinValue = 0;
                }
                FirePropertyChanged("MonitorParm4IsManual");
            }
        }

        private double _MonitorParm1MaxValue = Double.PositiveInfinity;
        /// <summary>
        /// In auto mode the getter reports positive infinity whatever is stored. A manual bound
        /// entered earlier stays in the field and reappears when autoscale is turned off.
        /// </summary>
        public double MonitorParm1MaxValue
        {
            get
            {
                if(MonitorParm1AutoScaleIsChecked)
                {
                    return Double.PositiveInfinity;
                }
                else
                {
                    return _MonitorParm1MaxValue;
                }
            }
            set
            {
                // Infinity is excluded because converting it to Decimal throws OverflowException.
                // A finite max is checked against MinValue + 1 to 65535; with a min of 200, a max
                // of 1000 is checked against 201 to 65535.
                if(value != Double.PositiveInfinity)
                    CheckLimits((Decimal)value, (Decimal)(MonitorParm1MinValue + 1), 65535);
                // The value is stored even in auto mode, where the getter hides it.
                SetProperty(ref _MonitorParm1MaxValue, value, "MonitorParm1MaxValue");
            }
        }
        private double _MonitorParm2MaxValue = Double.PositiveInfinity;
        /// <summary>
        /// Same masking and range rule as MonitorParm1MaxValue, for channel 2.
        /// </summary>
        public double MonitorParm2MaxValue
        {
            get
            {
                if(MonitorParm2AutoScaleIsChecked)
                {
                    return Double.PositiveInfinity;
                }
                else
                {
                    return _MonitorParm2MaxValue;
                }
            }
            set
            {
                if(value != Double.PositiveInfinity)
                    CheckLimits((Decimal)value, (Decimal)(MonitorParm2MinValue + 1), 65535);
                SetProperty(ref _MonitorParm2MaxValue, value, "MonitorParm2MaxValue");
            }
        }
        private double _MonitorParm3MaxValue = Double.PositiveInfinity;
        public double MonitorParm3MaxValue
        {
            get
            {
                if(MonitorParm3AutoScaleIsChecked)
                {
                    return Double.PositiveInfinity;
                }
                else
                {
                    return _MonitorParm3MaxValue;
                }
            }
            set
            {
                if(value != Double.PositiveInfinity)
                    CheckLimits((Decimal)value, (Decimal)(MonitorParm3MinValue + 1), 65535);
                SetProperty(ref _MonitorParm3MaxValue, value, "MonitorParm3MaxValue");
            }
        }
        private double _MonitorParm4MaxValue = Double.PositiveInfinity;
        public double MonitorParm4MaxValue
        {
            get
            {
                if(MonitorParm4AutoScaleIsChecked)
                {
                    return Double.PositiveInfinity;
                }
                else
                {
                    return _MonitorParm4MaxValue;
                }
            }
            set
            {
                if(value != Double.PositiveInfinity)
                    CheckLimits((Decimal)value, (Decimal)(MonitorParm4MinValue + 1), 65535);
                SetProperty(ref _MonitorParm4MaxValue, value, "MonitorParm4MaxValue");
            }
        }

        private double _MonitorParm1MinValue = 0;
        /// <summary>
        /// Mirrors MaxValue: it reads 0 in auto mode and the stored bound otherwise.
        /// </summary>
        public double MonitorParm1MinValue
        {
            get
            {
                if(MonitorParm1AutoScaleIsChecked)
                {
                    return 0;
                }
                else
                {
                    return _MonitorParm1MinValue;
                }
            }
            set
            {
                // The check runs only while MaxValue is finite, which rules out auto mode. The min
                // is then checked against 0 to MaxValue - 1, so a max of 1000 allows 0 to 999.
                if(MonitorParm1MaxValue != Double.PositiveInfinity)
                    CheckLimits((Decimal)value, 0, (Decimal)(MonitorParm1MaxValue - 1));
                SetProperty(ref _MonitorParm1MinValue, value, "MonitorParm1MinValue");
            }
        }
        private double _MonitorParm2MinValue = 0;
        public double MonitorParm2MinValue
        {
            get
            {
                if(MonitorParm2AutoScaleIsChecked)
                {
                    return 0;
                }
                else
                {
                    return _MonitorParm2MinValue;
                }
            }
            set
            {
                if(MonitorParm2MaxValue != Double.PositiveInfinity)
                    CheckLimits((Decimal)value, 0, (Decimal)(MonitorParm2MaxValue - 1));
                SetProperty(ref _MonitorParm2MinValue, value, "MonitorParm2MinValue");
            }
        }
        private double _MonitorParm3MinValue = 0;
        public double MonitorParm3MinValue
        {
            get
            {
                if(MonitorParm3AutoScaleIsChecked)
                {
                    return 0;
                }
                else
                {
                    return _MonitorParm3MinValue;
                }
            }
            set
            {
                if(MonitorParm3MaxValue != Double.PositiveInfinity)
                    CheckLimits((Decimal)value, 0, (Decimal)(MonitorParm3MaxValue - 1));
                SetProperty(ref _MonitorParm3MinValue, value, "MonitorParm3MinValue");
            }
        }
        private double _MonitorParm4MinValue = 0;
        public double MonitorParm4MinValue
        {
            get
            {
                if(MonitorParm4AutoScaleIsChecked)
                {
                    return 0;
                }
                else
                {
                    return _MonitorParm4MinValue;
                }
            }
            set
            {
                if(MonitorParm4MaxValue != Double.PositiveInfinity)
                    CheckLimits((Decimal)value, 0, (Decimal)(MonitorParm4MaxValue - 1));
                SetProperty(ref _MonitorParm4MinValue, value, "MonitorParm4MinValue");
            }
        }

        /// <summary>
        /// ChartWork loops only while this reads true. Setting every parm to 0 therefore ends a run
        /// without any cancellation request.
        /// </summary>
        public bool IsMonitorAvailable
        {
            get
            {
                return _IsMonitorAvailable;
            }
            // The assigned value is ignored. Availability is true exactly when at least one parm
            // is nonzero, and each assignment starts or stops charting to match.
            set
            {
                // For example, parms 0, 7, 0, 0 make it true and call StartCharting, while all
                // zeros make it false and call StopCharting. No change notification is raised
                // here.
                if(MonitorParm1 != 0 || MonitorParm2 != 0 || MonitorParm3 != 0 || MonitorParm4 != 0)
                {
                    _IsMonitorAvailable = true;
                    StartCharting();
                }
                else
                {
                    _IsMonitorAvailable = false;
                    StopCharting();
                }
            }
        }

        private MonitorProgressData _CurrentData;
        /// <summary>
        /// Latest sample. MonitorProgress sets it, and it is cleared to null when charting is
        /// stopped while the worker is busy or when a run ends with an error.
        /// </summary>
        public MonitorProgressData CurrentData
        {
            get { return _CurrentData; }
            set { SetProperty(ref _CurrentData, value, "CurrentData"); }
        }

        private RadObservableCollection<MonitorProgressData> _DataSeries;
        /// <summary>
        /// Points plotted on the chart. On first read it is seeded with two zero points, one
        /// TimeBase seconds after now and one at now, so an empty chart already spans a time range.
        /// StartCharting clears them before sampling begins.
        /// </summary>
        public RadObservableCollection<MonitorProgressData> DataSeries
        {
            get
            {
                if(_DataSeries == null)
                {
                    _DataSeries = new RadObservableCollection<MonitorProgressData>
                    {
                        new MonitorProgressData
                        {
                            Data1 = 0,
							Data2 = 0,
							Data3 = 0,
							Data4 = 0,
                            TimeStamp = System.DateTime.Now.AddSeconds(TimeBase)
                        },
                        new MonitorProgressData {
                            Data1 =0,
							Data2 =0,
							Data3 = 0,
							Data4 = 0,
                            TimeStamp = System.DateTime.Now}
                    };
                }
                return _DataSeries;
            }
            set { SetProperty(ref _DataSeries, value, "DataSeries"); }
        }

        private DateTime _XMin;
        /// <summary>
        /// Left X-axis bound, set by UpdateXAxis to ZoomTimeBase seconds before the newest point.
        /// </summary>
        public DateTime XMin
        {
            get { return _XMin; }
            set { SetProperty(ref _XMin, value, "XMin"); }
        }

        private DateTime _XMax;
        public DateTime XMax
        {
            get { return _XMax; }
            set { SetProperty(ref _XMax, value, "XMax"); }
        }

        private decimal _XInterval;
        /// <summary>
        /// Spacing between X-axis ticks, set to one tenth of ZoomTimeBase.
        /// </summary>
        public decimal XInterval
        {
            get { return _XInterval; }
            set { SetProperty(ref _XInterval, value, "XInterval"); }
        }

        private int _TimeBase = 10;
        /// <summary>
        /// Seconds of history kept in DataSeries; MonitorProgress drops points older than this.
        /// CheckLimits is given the range 1 to 600.
        /// </summary>
        public int TimeBase
        {
            get { return _TimeBase; }
            set
            {
                CheckLimits(value, 1, 600);
                SetProperty(ref _TimeBase, value, "TimeBase");
            }
        }

        private int _ZoomTimeBase = 10;
        /// <summary>
        /// Seconds of history shown on the X axis, checked when set against 1 up to the current
        /// TimeBase. The axis is recomputed only when SetProperty returns true.
        /// </summary>
        public int ZoomTimeBase
        {
            get { return _ZoomTimeBase; }
            set
            {
                CheckLimits(value, 1, TimeBase);
                if (SetProperty(ref _ZoomTimeBase, value, "ZoomTimeBase")) UpdateXAxis();
            }
        }

        private bool _Charting = false;
        /// <summary>
        /// True while a charting run is active. A change also refreshes ChartingCommandText.
        /// </summary>
        public bool Charting
        {
            get { return _Charting; }
            set
            {
                if (SetProperty(ref _Charting, value, "Charting")) FirePropertyChanged("ChartingCommandText");
            }
        }

        public string ChartingCommandText
        {
            get
            {
                // Reads Start only when a device is present and no run is active. With no
                // DeviceInfo it reads Stop.
                if (DeviceInfo != null && !Charting) return "Start Charting";
                return "Stop Charting";

            }
        }

        private ICommand _ChartingCommand;
        public ICommand ChartingCommand
        {
            get
            {
                // Created lazily and only once DeviceInfo is set, so it reads null before then and
                // the same instance afterwards. It can execute only while DeviceInfo.CanLogOff is
                // true.
                if (_ChartingCommand == null && DeviceInfo != null) _ChartingCommand =
                    new RelayCommand(o => ToggleCharting(), o => DeviceInfo.CanLogOff);
                return _ChartingCommand;
            }
        }

        /// <summary>
        /// Current charting worker. StartCharting replaces it when a cancelled one is still
        /// finishing.
        /// </summary>
        private BackgroundWorker _ChartWorker;
        /// <summary>
        /// Counts ChartWork loop passes between device queries. It is not reset when a run starts,
        /// so a later run's first query waits only for the remaining count up to 100.
        /// </summary>
        public UInt32 plot_Timeout = 0;

        public MonitorViewModel()
        {
            // Export needs no device, so its command has no can-execute condition.
            ExportCommand = new RelayCommand(o => Export());
        }

        private ICommand _ExportCommand;
        public ICommand ExportCommand { get => _ExportCommand; private set => _ExportCommand = value; }

        public void MonitorChartHandler(bool MonitorScreenIsVisible)
        {
            // Charting runs only when the screen is shown, the device is online and at least one
            // parm is selected; otherwise it stops.
            if(MonitorScreenIsVisible && DeviceInfo.Online && IsMonitorAvailable)
            {
                StartCharting();
            }
            else
            {
                StopCharting();
            }
        }

        public override void LoggedOn(object sender, EventArgs e)
        {
            // After logon, charting resumes only if a parm is selected.
            if(IsMonitorAvailable) StartCharting();
        }

        public override void LoggedOff(object sender, EventArgs e)
        {
            // ChartWork also calls this just before it throws on a failed read.
            StopCharting();
        }

        private void StartCharting()
        {
            // A fresh worker is built when none exists or the current one is busy with
            // cancellation pending, meaning stopped but not yet out of ChartWork. Reusing that
            // worker would leave IsBusy true and block the start below.
            if (_ChartWorker == null || (_ChartWorker.IsBusy && _ChartWorker.CancellationPending))
            {
                if (_ChartWorker != null)
                {
                    // Detaching the old worker's progress handler keeps its remaining reports out
                    // of DataSeries.
                    _ChartWorker.ProgressChanged -= MonitorProgress;
                    _ChartWorker.DoWork -= ChartWork;
                }

                _ChartWorker = new BackgroundWorker {WorkerReportsProgress = true, WorkerSupportsCancellation = true};
                _ChartWorker.ProgressChanged += MonitorProgress;
                _ChartWorker.DoWork += ChartWork;
                // Errors thrown inside ChartWork reach ChartCompleted through this handler.
                _ChartWorker.RunWorkerCompleted += ChartCompleted;
            }

            // Sampling starts only with project data loaded, the worker idle and the link
            // connected. Otherwise nothing starts and Charting is not set.
            if (ProjectData != null && !_ChartWorker.IsBusy && ModuleCommunication.IsConnected())
            {
                // Clearing drops the seed points and any earlier run, so the new trace starts
                // empty.
                DataSeries.Clear();
                _ChartWorker.RunWorkerAsync();
                Charting = true;
            }
        }

        // added code and a handler for this worker to handle a comms fault.
        void ChartCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs when ChartWork returns or throws. A cancelled or normally ended run has no
            // Error and changes nothing here. Any error clears the current sample and marks
            // charting stopped before the message is chosen.
            if (e.Error != null)
            {
                CurrentData = null;
                Charting = false;
            }
            // The CAN exception that ChartWork throws on a failed read shows a fixed message and
            // logs the device off. Any other exception is traced and its message shown.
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


        private void StopCharting()
        {
            if (_ChartWorker != null && _ChartWorker.IsBusy)
            {
                // CancelAsync only sets CancellationPending, which ChartWork checks on its next
                // pass. The worker can stay busy briefly after this returns, and StartCharting
                // handles that case by building a new worker.
                _ChartWorker.CancelAsync();
                CurrentData = null;
            }

            // Charting is cleared at once, even if the worker has not finished yet.
            Charting = false;
        }

        private void ToggleCharting()
        {
            // Toggling does nothing while the device is offline.
            if (DeviceInfo.Online)
            {
                if (Charting) StopCharting();
                else StartCharting();
            }
        }

        private void ChartWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. If the link is not connected at start, it returns at once
            // without producing samples.
            Log.Trace("Monitor screen charting background worker starting");
            BackgroundWorker worker = (BackgroundWorker)sender;

            if(ModuleCommunication.IsConnected())
            {
                // Each pass checks for cancellation, queries the device once plot_Timeout reaches
                // 100, then sleeps and counts.
                while(IsMonitorAvailable)
                {

                    if (worker.CancellationPending)
                    {
                        // Setting e.Cancel marks the run as cancelled in the arguments
                        // ChartCompleted receives.
                        e.Cancel = true;
                        break;
                    }

                    // checks for a qualified time since last query of monitor parms
                    if(plot_Timeout >= 100)
                    {
                        // Resetting to 20 rather than 0 leaves 80 more passes before the next
                        // query: the count drops from 100 to 20 here, then climbs 21 to 100 over
                        // the following passes.
                        plot_Timeout = 20; // this will allow the 100ms to include comm time.

                        // Channels that are not queried report 0 in the sample.
                        int mon1 = 0;
                        int mon2 = 0;
                        int mon3 = 0;
                        int mon4 = 0;

                        // Each line queries its channel only when the parm is nonzero, and
                        // ExternalInput writes the reading into its variable through ref; a return
                        // of -1 marks a failed read. Because && short-circuits, a failure skips
                        // the channels after it. Parms 5, 0, 0, 9 query channels 1 and 4 only.
                        if
                        (
                            (!(MonitorParm1IsChecked && MonitorParm1 != 0) || AlmeTro.Modules.Ecdr0506a.Device.OnlineData.ExternalInput(ModuleCommunication, (UInt32)MonitorParm1, ref mon1) != -1) &&
                            (!(MonitorParm2IsChecked && MonitorParm2 != 0) || AlmeTro.Modules.Ecdr0506a.Device.OnlineData.ExternalInput(ModuleCommunication, (UInt32)MonitorParm2, ref mon2) != -1) &&
                            (!(MonitorParm3IsChecked && MonitorParm3 != 0) || AlmeTro.Modules.Ecdr0506a.Device.OnlineData.ExternalInput(ModuleCommunication, (UInt32)MonitorParm3, ref mon3) != -1) &&
                            (!(MonitorParm4IsChecked && MonitorParm4 != 0) || AlmeTro.Modules.Ecdr0506a.Device.OnlineData.ExternalInput(ModuleCommunication, (UInt32)MonitorParm4, ref mon4) != -1)
                        )
                        {
                            // ReportProgress runs MonitorProgress on the synchronization context
                            // that was current when RunWorkerAsync was called. MonitorProgress
                            // reads only the sample, not the 0 percentage.
                            worker.ReportProgress
                                (
                                    0,
                                    new MonitorProgressData
                                    {
                                        Data1 = mon1,
                                        Data2 = mon2,
                                        Data3 = mon3,
                                        Data4 = mon4,
                                        TimeStamp = System.DateTime.Now
                                    }
                                );
                        }
                        else
                        {
                            // Logging off first requests cancellation and clears Charting. The
                            // exception then ends ChartWork and reaches ChartCompleted as Error,
                            // which shows the message and logs the device off.
                            LoggedOff(this, null);
                            throw new CanCommunicationFaultException();
                        }
                    }
                    // Each pass sleeps at least 1 ms, so after the first query, queries are at
                    // least 80 ms apart.
                    Thread.Sleep(1);
                    plot_Timeout++;
                }

                // Reached when cancellation breaks the loop or when every parm has been set to 0.
                Log.Trace("Monitor screen charting background worker ending");
            }

        }

        private void MonitorProgress(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            // Any report whose state is not a MonitorProgressData is ignored.
            MonitorProgressData data = progressChangedEventArgs.UserState as MonitorProgressData;

            if(data != null)
            {
                // Start of the kept window, relative to the time of the call. With TimeBase 10 and
                // a call at 12:00:30, points stamped before 12:00:20 are removed.
                var chartStart = DateTime.Now.AddSeconds(-TimeBase);

                MonitorProgressData firstPoint;
                // Each pass finds and removes the first point older than the window start,
                // repeating until none remain.
                while((firstPoint = DataSeries.FirstOrDefault(p => p.TimeStamp < chartStart)) != null)
                {
                    DataSeries.Remove(firstPoint);
                }

                // The new sample is appended only after trimming, then the axis is moved to end at
                // its time stamp.
                CurrentData = data;
                DataSeries.Add(data);
                UpdateXAxis();
            }
        }

        private void UpdateXAxis()
        {
            // When DataSeries is empty the axis is left unchanged.
            var lastData = DataSeries.LastOrDefault();
            if(lastData != null)
            {
                // The window ends at the newest point and starts ZoomTimeBase seconds earlier,
                // with ten intervals across it; ZoomTimeBase 5 gives XInterval 0.5.
                XMax = lastData.TimeStamp;
                XMin = lastData.TimeStamp.AddSeconds(-ZoomTimeBase);
                XInterval = (decimal)ZoomTimeBase / 10;
            }
        }

        #region properties for labels

        /// <summary>
        /// Names for the outputs, inputs and monitor values, each read by GetMonLabel. Setting one
        /// raises only its own notification, so Label1 to Label4 pick up the change when their parm
        /// is next set.
        /// </summary>
        private string _Output_1 =  "";
        public string Output_1
        {
            get
            {
                return _Output_1;
            }
            set
            {
                SetProperty(ref _Output_1, value, "Output_1");
            }
        }

        private string _Output_2 =  "";
        public string Output_2
        {
            get
            {
                return _Output_2;
            }
            set
            {
                SetProperty(ref _Output_2, value, "Output_2");
            }
        }

        private string _Output_3 =  "";
        public string Output_3
        {
            get
            {
                return _Output_3;
            }
            set
            {
                SetProperty(ref _Output_3, value, "Output_3");
            }
        }

        private string _Output_4 =  "";
        public string Output_4
        {
            get
            {
                return _Output_4;
            }
            set
            {
                SetProperty(ref _Output_4, value, "Output_4");
            }
        }

        /// <summary>
        /// Input names, returned by GetMonLabel for Input1 to Input6.
        /// </summary>
        private string _Input_1 =  "";
        public string Input_1
        {
            get
            {
                return _Input_1;
            }
            set
            {
                SetProperty(ref _Input_1, value, "Input_1");
            }
        }

        private string _Input_2 =  "";
        public string Input_2
        {
            get
            {
                return _Input_2;
            }
            set
            {
                SetProperty(ref _Input_2, value, "Input_2");
            }
        }

        private string _Input_3 =  "";
        public string Input_3
        {
            get
            {
                return _Input_3;
            }
            set
            {
                SetProperty(ref _Input_3, value, "Input_3");
            }
        }

        private string _Input_4 =  "";
        public string Input_4
        {
            get
            {
                return _Input_4;
            }
            set
            {
                SetProperty(ref _Input_4, value, "Input_4");
            }
        }

        private string _Input_5 =  "";
        public string Input_5
        {
            get
            {
                return _Input_5;
            }
            set
            {
                SetProperty(ref _Input_5, value, "Input_5");
            }
        }

        private string _Input_6 =  "";
        public string Input_6
        {
            get
            {
                return _Input_6;
            }
            set
            {
                SetProperty(ref _Input_6, value, "Input_6");
            }
        }

        /// <summary>
        /// Monitor value names, returned by GetMonLabel for Monitor1 to Monitor20.
        /// </summary>
        private string _Monitor_1 =  "";
        public string Monitor_1
        {
            get
            {
                return _Monitor_1;
            }
            set
            {
                SetProperty(ref _Monitor_1, value, "Monitor_1");
            }
        }

        private string _Monitor_2 =  "";
        public string Monitor_2
        {
            get
            {
                return _Monitor_2;
            }
            set
            {
                SetProperty(ref _Monitor_2, value, "Monitor_2");
            }
        }

        private string _Monitor_3 =  "";
        public string Monitor_3
        {
            get
            {
                return _Monitor_3;
            }
            set
            {
                SetProperty(ref _Monitor_3, value, "Monitor_3");
            }
        }

        private string _Monitor_4 =  "";
        public string Monitor_4
        {
            get
            {
                return _Monitor_4;
            }
            set
            {
                SetProperty(ref _Monitor_4, value, "Monitor_4");
            }
        }

        private string _Monitor_5 =  "";
        public string Monitor_5
        {
            get
            {
                return _Monitor_5;
            }
            set
            {
                SetProperty(ref _Monitor_5, value, "Monitor_5");
            }
        }

        private string _Monitor_6 =  "";
        public string Monitor_6
        {
            get
            {
                return _Monitor_6;
            }
            set
            {
                SetProperty(ref _Monitor_6, value, "Monitor_6");
            }
        }

        private string _Monitor_7 =  "";
        public string Monitor_7
        {
            get
            {
                return _Monitor_7;
            }
            set
            {
                SetProperty(ref _Monitor_7, value, "Monitor_7");
            }
        }

        private string _Monitor_8 =  "";
        public string Monitor_8
        {
            get
            {
                return _Monitor_8;
            }
            set
            {
                SetProperty(ref _Monitor_8, value, "Monitor_8");
            }
        }

        private string _Monitor_9 =  "";
        public string Monitor_9
        {
            get
            {
                return _Monitor_9;
            }
            set
            {
                SetProperty(ref _Monitor_9, value, "Monitor_9");
            }
        }

        private string _Monitor_10 =  "";
        public string Monitor_10
        {
            get
            {
                return _Monitor_10;
            }
            set
            {
                SetProperty(ref _Monitor_10, value, "Monitor_10");
            }
        }

        private string _Monitor_11 =  "";
        public string Monitor_11
        {
            get
            {
                return _Monitor_11;
            }
            set
            {
                SetProperty(ref _Monitor_11, value, "Monitor_11");
            }
        }

        private string _Monitor_12 =  "";
        public string Monitor_12
        {
            get
            {
                return _Monitor_12;
            }
            set
            {
                SetProperty(ref _Monitor_12, value, "Monitor_12");
            }
        }

        private string _Monitor_13 =  "";
        public string Monitor_13
        {
            get
            {
                return _Monitor_13;
            }
            set
            {
                SetProperty(ref _Monitor_13, value, "Monitor_13");
            }
        }

        private string _Monitor_14 =  "";
        public string Monitor_14
        {
            get
            {
                return _Monitor_14;
            }
            set
            {
                SetProperty(ref _Monitor_14, value, "Monitor_14");
            }
        }

        private string _Monitor_15 =  "";
        public string Monitor_15
        {
            get
            {
                return _Monitor_15;
            }
            set
            {
                SetProperty(ref _Monitor_15, value, "Monitor_15");
            }
        }

        private string _Monitor_16 =  "";
        public string Monitor_16
        {
            get
            {
                return _Monitor_16;
            }
            set
            {
                SetProperty(ref _Monitor_16, value, "Monitor_16");
            }
        }

        private string _Monitor_17 =  "";
        public string Monitor_17
        {
            get
            {
                return _Monitor_17;
            }
            set
            {
                SetProperty(ref _Monitor_17, value, "Monitor_17");
            }
        }

        private string _Monitor_18 =  "";
        public string Monitor_18
        {
            get
            {
                return _Monitor_18;
            }
            set
            {
                SetProperty(ref _Monitor_18, value, "Monitor_18");
            }
        }

        private string _Monitor_19 =  "";
        public string Monitor_19
        {
            get
            {
                return _Monitor_19;
            }
            set
            {
                SetProperty(ref _Monitor_19, value, "Monitor_19");
            }
        }

        private string _Monitor_20 =  "";
        public string Monitor_20
        {
            get
            {
                return _Monitor_20;
            }
            set
            {
                SetProperty(ref _Monitor_20, value, "Monitor_20");
            }
        }
        #endregion properties for labels

        #region label related functions

        /// <summary>
        /// Returns the actual manager pane label for the monitor parameter used.
        /// Used in the Label1..4 fields and in this module's code.
        /// </summary>
        private string GetMonLabel(MonitorSPN inp)
        {
            // Each Input, Output and Monitor member maps to its name string. None, Unused15 and
            // any value without a case fall through to the empty string.
            switch (inp)
            {
                case MonitorSPN.Input1:
                    return Input_1;
                case MonitorSPN.Input2:
                    return Input_2;
                case MonitorSPN.Input3:
                    return Input_3;
                case MonitorSPN.Input4:
                    return Input_4;
                case MonitorSPN.Input5:
                    return Input_5;
                case MonitorSPN.Input6:
                    return Input_6;
                case MonitorSPN.Output1:
                    return Output_1;
                case MonitorSPN.Output2:
                    return Output_2;
                case MonitorSPN.Output3:
                    return Output_3;
                case MonitorSPN.Output4:
                    return Output_4;
                case MonitorSPN.Monitor1:
                    return Monitor_1;
                case MonitorSPN.Monitor2:
                    return Monitor_2;
                case MonitorSPN.Monitor3:
                    return Monitor_3;
                case MonitorSPN.Monitor4:
                    return Monitor_4;
                case MonitorSPN.Monitor5:
                    return Monitor_5;
                case MonitorSPN.Monitor6:
                    return Monitor_6;
                case MonitorSPN.Monitor7:
                    return Monitor_7;
                case MonitorSPN.Monitor8:
                    return Monitor_8;
                case MonitorSPN.Monitor9:
                    return Monitor_9;
                case MonitorSPN.Monitor10:
                    return Monitor_10;
                case MonitorSPN.Monitor11:
                    return Monitor_11;
                case MonitorSPN.Monitor12:
                    return Monitor_12;
                case MonitorSPN.Monitor13:
                    return Monitor_13;
                case MonitorSPN.Monitor14:
                    return Monitor_14;
                case MonitorSPN.Monitor15:
                    return Monitor_15;
                case MonitorSPN.Monitor16:
                    return Monitor_16;
                case MonitorSPN.Monitor17:
                    return Monitor_17;
                case MonitorSPN.Monitor18:
                    return Monitor_18;
                case MonitorSPN.Monitor19:
                    return Monitor_19;
                case MonitorSPN.Monitor20:
                    return Monitor_20;
                case MonitorSPN.None:
                    break;
                case MonitorSPN.Unused15:
                    break;
            }
            return "";
        }
        #endregion label related functions
        private void Export()
        {
            // Writes the points now in DataSeries, in collection order, to a CSV file the user
            // picks. A cancelled dialog writes nothing.
            Log.Trace("Monitor screen exporting chart data");

            var sfd = new SaveFileDialog { Filter = "CSV (*.CSV)|*.CSV", Title = "Export chart data to CSV" };

            // ShowDialog returns a nullable bool, so only an explicit true goes on to write.
            if (sfd.ShowDialog() == true)
            {
                try
                {
                    using (var sw = new StreamWriter(sfd.FileName))
                    {
                        sw.WriteLine(
                            "\"Time\", \"Data 1\", \"Data 2\", \"Data 3\", \"Data 4\"");
                        foreach (var data in DataSeries)
                        {
                            // hh is the 12-hour clock with no AM/PM marker, and milliseconds
                            // follow a colon, so 14:05:03.250 is written as 02:05:03:250.
                            sw.WriteLine("{0:hh:mm:ss:fff}, {1}, {2}, {3}, {4}", data.TimeStamp, data.Data1, data.Data2, data.Data3, data.Data4);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception while opening or writing the file, whatever its cause, shows
                    // this same message.
                    MessageBox.Show("File cannot be saved, it is in use by another program", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

    }
}
