/*
 * Backs a chart screen that polls four selectable parameters from a connected device and plots
 * them against time. The four selection indices pick entries from a list built from the project's
 * monitor parameters. Setting any of them recomputes IsMonitorAvailable, which starts or stops a
 * BackgroundWorker. ChartWork reads the four values on the worker thread and passes each sample
 * through ReportProgress. MonitorProgress then adds it to DataSeries, trims points older than
 * TimeBase seconds and moves the X axis window through UpdateXAxis. Logon, logoff, screen
 * visibility and the charting command all go through StartCharting and StopCharting, and
 * ChartCompleted handles a run that ends with an error.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using DmcLib.Logging;
using DmcLib.Wpf.Commands;

using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
using Telerik.Windows.Data;
using AlmeTro.Modules.Ecuxxxx.Device;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace {
    [Export]
    public class MonitorViewModel : EcuxxxxWorkspaceBaseViewModel {
      private IModuleCommunicationInfo _ModuleCommunication;
      /// <summary>
      /// Supplied by MEF import. It gives the IsConnected checks that gate charting and is passed
      /// to every OnlineData.Read.
      /// </summary>
      [Import]
      public IModuleCommunicationInfo ModuleCommunication
      {
        get { return this._ModuleCommunication; }
        set { this.SetProperty(ref this._ModuleCommunication, value, "ModuleCommunication"); }

      }


      /// <summary>
      /// Advanced by ChartWork: by one on each loop pass and by 20 on each sample read.
      /// </summary>
      public uint A_TimeCount;
      public uint B_TimeCount;
      /// <summary>
      /// Pass counter that paces sampling in ChartWork. It rises by one per loop pass, and each
      /// pass sleeps at least 1 ms. A sample is taken once it reaches 100, after which it restarts
      /// at 20. From 0 the first sample comes after 100 passes and later ones every 80 passes. It
      /// is not reset between runs, so a restarted worker continues from the previous count.
      /// </summary>
      public uint plot_Timeout;            
        #region Construction / Destruction

        /// <summary>
        /// Only the export command is created up front; ChartingCommand is built lazily once
        /// DeviceInfo exists.
        /// </summary>
        public MonitorViewModel() {
            ExportCommand = new RelayCommand(o => Export());
        }

        #endregion Construction / Destruction

        /// <summary>
        /// Each access builds a new collection from ProjectData. ChartWork indexes it four times
        /// per sample, so selection indices always refer to positions in a freshly built list.
        /// </summary>
        public RadObservableCollection<XmlSerializer.Parm> MonitorParms {
            get
            {
                return MonitorParmsData();
            }
        }

        private RadObservableCollection<XmlSerializer.Parm> MonitorParmsData()
        {
            RadObservableCollection<XmlSerializer.Parm> parms = new RadObservableCollection<XmlSerializer.Parm>();
            // With no project data or no monitor list the result is empty, without even the
            // placeholder.
            if(ProjectData != null && ProjectData.Monitor_OC != null)
            {
                // Placeholder at index 0, so a selection of 0 means no parameter, and
                // IsMonitorAvailable treats it that way. Real parameters start at index 1: index 3
                // is the third Monitor_OC entry.
                parms.Add(new XmlSerializer.Parm { Name = "-------", Hidden = "True" });
                foreach (var parm in ProjectData.Monitor_OC)
                {
                    parms.Add(parm);
                }
            }

            return parms;
        }

        #region Monitor Parm Selection and Enable

        private int _MonitorParm1 = 0;

        public int MonitorParm1 {
            get { return this._MonitorParm1; }
            set {
                // Negative indices are stored as 0, which is the placeholder entry.
                if(value < 0)
                    this.SetProperty(ref this._MonitorParm1, 0, "MonitorParm1");
                else
                    this.SetProperty(ref this._MonitorParm1, value, "MonitorParm1");

                // The IsMonitorAvailable setter ignores the assigned value. Assigning it
                // recomputes availability from all four selections and starts or stops charting.
                IsMonitorAvailable = true;
            }
        }

        private int _MonitorParm2 = 0;

        /// <summary>
        /// Same clamp to 0 and availability recompute as MonitorParm1.
        /// </summary>
        public int MonitorParm2 {
            get { return this._MonitorParm2; }
            set {
                if (value < 0)
                    this.SetProperty(ref this._MonitorParm2, 0, "MonitorParm2");
                else
                    this.SetProperty(ref this._MonitorParm2, value, "MonitorParm2");

                IsMonitorAvailable = true;
            }
        }

        private int _MonitorParm3 = 0;

        public int MonitorParm3 {
            get { return this._MonitorParm3; }
            set {
                if (value < 0)
                    this.SetProperty(ref this._MonitorParm3, 0, "MonitorParm3");
                else
                    this.SetProperty(ref this._MonitorParm3, value, "MonitorParm3");

                IsMonitorAvailable = true;
            }
        }

        private int _MonitorParm4 = 0;

        public int MonitorParm4 {
            get { return this._MonitorParm4; }
            set {
                if (value < 0)
                    this.SetProperty(ref this._MonitorParm4, 0, "MonitorParm4");
                else
                    this.SetProperty(ref this._MonitorParm4, value, "MonitorParm4");

                IsMonitorAvailable = true;
            }
        }

        private bool _MonitorParm1IsChecked = true;

        /// <summary>
        /// Unchecking collapses the matching series and checking shows it again. Sampling of that
        /// parameter continues either way.
        /// </summary>
        public bool MonitorParm1IsChecked {
            get { return this._MonitorParm1IsChecked; }
            set {
              this.SetProperty(ref this._MonitorParm1IsChecked, value, "MonitorParm1IsChecked");
              if (value) {
                MonitorParm1IsVisible = Visibility.Visible;
              }
              else {
                MonitorParm1IsVisible = Visibility.Collapsed;
              }
            }
        }

        private bool _MonitorParm2IsChecked = true;

        public bool MonitorParm2IsChecked {
            get { return this._MonitorParm2IsChecked; }
            set {
              this.SetProperty(ref this._MonitorParm2IsChecked, value, "MonitorParm2IsChecked");
              if (value) {
                MonitorParm2IsVisible = Visibility.Visible;
              }
              else {
                MonitorParm2IsVisible = Visibility.Collapsed;
              }
            }
        }

        private bool _MonitorParm3IsChecked = true;

        public bool MonitorParm3IsChecked {
            get { return this._MonitorParm3IsChecked; }
            set {
              this.SetProperty(ref this._MonitorParm3IsChecked, value, "MonitorParm3IsChecked");
              if (value) {
                MonitorParm3IsVisible = Visibility.Visible;
              }
              else {
                MonitorParm3IsVisible = Visibility.Collapsed;
              }
            }
        }

        private bool _MonitorParm4IsChecked = true;
        public bool MonitorParm4IsChecked {
            get { return this._MonitorParm4IsChecked; }
            set {
              this.SetProperty(ref this._MonitorParm4IsChecked, value, "MonitorParm4IsChecked");
              if (value) {
                MonitorParm4IsVisible = Visibility.Visible;
              }
              else {
                MonitorParm4IsVisible = Visibility.Collapsed;
              }
            }
        }

        private bool _MonitorParm1AutoScaleIsChecked = true;

        /// <summary>
        /// Turning auto-scale on writes infinite bounds into the stored limits, so a manual range
        /// set earlier is lost. While it stays on, the Max and Min getters also report infinities
        /// whatever is stored.
        /// </summary>
        public bool MonitorParm1AutoScaleIsChecked {
            get { return this._MonitorParm1AutoScaleIsChecked; }
            set {
              this.SetProperty(ref this._MonitorParm1AutoScaleIsChecked, value, "MonitorParm1AutoScaleIsChecked");
              if (value) {
                MonitorParm1MaxValue = double.PositiveInfinity;
                MonitorParm1MinValue = double.NegativeInfinity;
              }
              else {
                MonitorParm1MaxValue = MonitorParm1MaxValue;
                MonitorParm1MinValue = MonitorParm1MinValue;
              }
            }
        }

        private bool _MonitorParm2AutoScaleIsChecked = true;
        public bool MonitorParm2AutoScaleIsChecked {
            get { return this._MonitorParm2AutoScaleIsChecked; }
            set {
              this.SetProperty(ref this._MonitorParm2AutoScaleIsChecked, value, "MonitorParm2AutoScaleIsChecked");
              if (value) {
                MonitorParm2MaxValue = double.PositiveInfinity;
                MonitorParm2MinValue = double.NegativeInfinity;
              }
              else {
                MonitorParm2MaxValue = MonitorParm2MaxValue;
                MonitorParm2MinValue = MonitorParm2MinValue;
              }
            }
        }

        private bool _MonitorParm3AutoScaleIsChecked = true;
        public bool MonitorParm3AutoScaleIsChecked {
            get { return this._MonitorParm3AutoScaleIsChecked; }
            set {
              this.SetProperty(ref this._MonitorParm3AutoScaleIsChecked, value, "MonitorParm3AutoScaleIsChecked");
              if (value) {
                MonitorParm3MaxValue = double.PositiveInfinity;
                MonitorParm3MinValue = double.NegativeInfinity;
              }
              else {
                MonitorParm3MaxValue = MonitorParm3MaxValue;
                MonitorParm3MinValue = MonitorParm3MinValue;
              }
            }
        }

        private bool _MonitorParm4AutoScaleIsChecked = true;

        public bool MonitorParm4AutoScaleIsChecked {
            get { return this._MonitorParm4AutoScaleIsChecked; }
            set {
              this.SetProperty(ref this._MonitorParm4AutoScaleIsChecked, value, "MonitorParm4AutoScaleIsChecked");
              if (value) {
                MonitorParm4MaxValue = double.PositiveInfinity;
                MonitorParm4MinValue = double.NegativeInfinity;
              }
              else {
                MonitorParm4MaxValue = MonitorParm4MaxValue;
                MonitorParm4MinValue = MonitorParm4MinValue;
              }
            }
        }
        
        private Visibility _MonitorParm1IsVisible = Visibility.Visible;
        public Visibility MonitorParm1IsVisible
        {
          get { return this._MonitorParm1IsVisible; }
          set
          {
            this.SetProperty(ref this._MonitorParm1IsVisible, value, "MonitorParm1IsVisible");
          }
        }

        private Visibility _MonitorParm2IsVisible = Visibility.Visible;
        public Visibility MonitorParm2IsVisible
        {
          get { return this._MonitorParm2IsVisible; }
          set
          {
            this.SetProperty(ref this._MonitorParm2IsVisible, value, "MonitorParm2IsVisible");
          }
        }

        private Visibility _MonitorParm3IsVisible = Visibility.Visible;
        public Visibility MonitorParm3IsVisible
        {
          get { return this._MonitorParm3IsVisible; }
          set
          {
            this.SetProperty(ref this._MonitorParm3IsVisible, value, "MonitorParm3IsVisible");
          }
        }

        private Visibility _MonitorParm4IsVisible = Visibility.Visible;
        public Visibility MonitorParm4IsVisible
        {
          get { return this._MonitorParm4IsVisible; }
          set
          {
            this.SetProperty(ref this._MonitorParm4IsVisible, value, "MonitorParm4IsVisible");
          }
        }

        private double _MonitorParm1MaxValue = double.PositiveInfinity;
        /// <summary>
        /// While auto-scale is on this returns positive infinity; the stored field shows through
        /// only when it is off.
        /// </summary>
        public double MonitorParm1MaxValue {
            get {
                if (MonitorParm1AutoScaleIsChecked)
                    return double.PositiveInfinity;
                return _MonitorParm1MaxValue;
            }
            set {
                this.SetProperty(ref this._MonitorParm1MaxValue, value, "MonitorParm1MaxValue");
            }
        }

        private double _MonitorParm2MaxValue = double.PositiveInfinity;
        public double MonitorParm2MaxValue {
            get {
                if (MonitorParm2AutoScaleIsChecked)
                    return double.PositiveInfinity;
                return _MonitorParm2MaxValue;
            }
            set {
                this.SetProperty(ref this._MonitorParm2MaxValue, value, "MonitorParm2MaxValue");
            }
        }

        private double _MonitorParm3MaxValue = double.PositiveInfinity;
        public double MonitorParm3MaxValue {
            get {
                if (MonitorParm3AutoScaleIsChecked)
                    return double.PositiveInfinity;
                return _MonitorParm3MaxValue;
            }
            set {
                this.SetProperty(ref this._MonitorParm3MaxValue, value, "MonitorParm3MaxValue");
            }
        }

        private double _MonitorParm4MaxValue = double.PositiveInfinity;
        public double MonitorParm4MaxValue {
            get {
                if (MonitorParm4AutoScaleIsChecked)
                    return double.PositiveInfinity;
                return _MonitorParm4MaxValue;
            }
            set {
                this.SetProperty(ref this._MonitorParm4MaxValue, value, "MonitorParm4MaxValue");
            }
        }

        private double _MonitorParm1MinValue = double.NegativeInfinity;

        /// <summary>
        /// While auto-scale is on this returns negative infinity; the stored field shows through
        /// only when it is off.
        /// </summary>
        public double MonitorParm1MinValue {
            get {
                if (MonitorParm1AutoScaleIsChecked)
                    return double.NegativeInfinity;
                return _MonitorParm1MinValue;
            }
            set {
                this.SetProperty(ref this._MonitorParm1MinValue, value, "MonitorParm1MinValue");
            }
        }

        private double _MonitorParm2MinValue = double.NegativeInfinity;

        public double MonitorParm2MinValue {
            get {
                if (MonitorParm2AutoScaleIsChecked)
                    return double.NegativeInfinity;
                return _MonitorParm2MinValue;
            }
            set {
                this.SetProperty(ref this._MonitorParm2MinValue, value, "MonitorParm2MinValue");
            }
        }

        private double _MonitorParm3MinValue = double.NegativeInfinity;

        public double MonitorParm3MinValue {
            get {
                if (MonitorParm3AutoScaleIsChecked)
                    return double.NegativeInfinity;
                return _MonitorParm3MinValue;
            }
            set {
                this.SetProperty(ref this._MonitorParm3MinValue, value, "MonitorParm3MinValue");
            }
        }

        private double _MonitorParm4MinValue = double.NegativeInfinity;

        public double MonitorParm4MinValue {
            get {
                if (MonitorParm4AutoScaleIsChecked)
                    return double.NegativeInfinity;
                return _MonitorParm4MinValue;
            }
            set {
                this.SetProperty(ref this._MonitorParm4MinValue, value, "MonitorParm4MinValue");
            }
        }

        private bool _IsMonitorAvailable = false;

        /// <summary>
        /// The getter returns the last computed flag. The setter discards its value: it sets the
        /// flag true and starts charting when any selection is non-zero, otherwise false and stops
        /// charting. For example, selections 0,2,0,0 give true. ChartWork checks this flag on every
        /// pass, so clearing all four selections also ends the worker loop.
        /// </summary>
        public bool IsMonitorAvailable {
            get {
                return _IsMonitorAvailable;
            }
            set {
                if (MonitorParm1 != 0 || MonitorParm2 != 0 || MonitorParm3 != 0 || MonitorParm4 != 0) {
                    _IsMonitorAvailable = true;
                    StartCharting();
                }
                else {
                    _IsMonitorAvailable = false;
                    StopCharting();
                }
            }
        }

        #endregion

        /// <summary>
        /// Charting starts only when the screen is visible, the device is online and at least one
        /// parameter is selected. Any other combination stops the worker.
        /// </summary>
        public void MonitorChartHandler(bool MonitorScreenIsVisible)
        {
            if (MonitorScreenIsVisible && DeviceInfo.Online && IsMonitorAvailable)
            {
                StartCharting();
            }
            else
            {
                StopCharting();
            }
        }


        /// <summary>
        /// After logon, charting resumes only if a parameter is selected.
        /// </summary>
        public override void LoggedOn(object sender, EventArgs e) {
            if (IsMonitorAvailable)
                StartCharting();
        }

        /// <summary>
        /// Logoff always stops charting. ChartWork also calls this after a failed read.
        /// </summary>
        public override void LoggedOff(object sender, EventArgs e) {
            StopCharting();
        }

        #region Child Charts View Model

        private MonitorProgressData _CurrentData;
        /// <summary>
        /// Latest sample, set by MonitorProgress. It becomes null when charting stops with a busy
        /// worker or when a run fails.
        /// </summary>
        public MonitorProgressData CurrentData {
            get { return _CurrentData; }
            set { this.SetProperty(ref this._CurrentData, value, "CurrentData"); }
        }

        private RadObservableCollection<MonitorProgressData> _DataSeries;
        public RadObservableCollection<MonitorProgressData> DataSeries {
            get {
                // Seeded with two zero points TimeBase seconds apart, the later one in the future.
                // With TimeBase 10 the points are at now and now + 10 s. StartCharting clears the
                // series before each run.
                if (_DataSeries == null) {
                    _DataSeries = new RadObservableCollection<MonitorProgressData> {
                        new MonitorProgressData { Data1 = 0, Data2 = 0, Data3 = 0, Data4 = 0, TimeStamp = DateTime.Now.AddSeconds(TimeBase) },
                        new MonitorProgressData { Data1 = 0, Data2 = 0, Data3 = 0, Data4 = 0, TimeStamp = DateTime.Now }
                    };
                }
                return _DataSeries;
            }
            set { this.SetProperty(ref this._DataSeries, value, "DataSeries"); }
        }

        private DateTime _XMin;
        /// <summary>
        /// The visible X range is written only by UpdateXAxis.
        /// </summary>
        public DateTime XMin {
            get { return this._XMin; }
            set { this.SetProperty(ref this._XMin, value, "XMin"); }
        }

        private DateTime _XMax;
        public DateTime XMax {
            get { return this._XMax; }
            set { this.SetProperty(ref this._XMax, value, "XMax"); }
        }

        private decimal _XInterval;
        public decimal XInterval {
            get { return this._XInterval; }
            set { this.SetProperty(ref this._XInterval, value, "XInterval"); }
        }

       
        
        private int _TimeBase = 10;
        public int TimeBase {
            get {
              return _TimeBase;
            }
            set {
                // CheckLimits receives the range 1 to 600 seconds before the value is stored.
                // MonitorProgress keeps points back this many seconds.
                CheckLimits(value, 1m, 600);
                this.SetProperty(ref this._TimeBase, value, "TimeBase");
            }
        }

        private int _ZoomTimeBase = 10;
        public int ZoomTimeBase {
            get {
                return _ZoomTimeBase;
            }
            set {
                // The zoom window is bounded by the current TimeBase, so it cannot exceed the span
                // of points kept. A changed value moves the axis at once.
                CheckLimits(value, 1m, TimeBase);
                if (this.SetProperty(ref this._ZoomTimeBase, value, "ZoomTimeBase"))
                    UpdateXAxis();
            }
        }

        #endregion

        #region Import / Export

        public ICommand ExportCommand { get; private set; }

        /// <summary>
        /// Writes a header and one line per point in DataSeries, in its current order. The time
        /// uses hh, a 12-hour hour field, and no date is written.
        /// </summary>
        private void Export() {
            Log.Trace("Monitor screen exporting chart data");
            var dialog = new Microsoft.Win32.SaveFileDialog {
                Filter = "CSV (*.CSV)|*.CSV",
                Title = "Export chart data to CSV"
            };

            if (dialog.ShowDialog() == true) {
                try
                {
                    using (var writer = new StreamWriter(dialog.FileName))
                    {
                        writer.WriteLine("\"Time\", \"Data 1\", \"Data 2\", \"Data 3\", \"Data 4\"");
                        foreach (var data in DataSeries)
                        {
                            writer.WriteLine("{0:hh:mm:ss:fff}, {1}, {2}, {3}, {4}", data.TimeStamp, data.Data1, data.Data2, data.Data3, data.Data4);
                        }
                    }

                }
                catch
                {
                    // Any exception from opening or writing the file reaches this handler and
                    // shows the same message.
                    MessageBox.Show("File cannot be saved, it is in use by another program", "", MessageBoxButton.OK, MessageBoxImage.Error);           
                }
            }
        }

        #endregion

        #region Monitor Control

        private bool _Charting;
        public bool Charting {
            get { return _Charting; }
            set {
                // ChartingCommandText depends on Charting, so its change is raised only when
                // Charting actually changed.
                if(this.SetProperty(ref this._Charting, value, "Charting"))
                    FirePropertyChanged("ChartingCommandText");
            }
        }

        /// <summary>
        /// Shows Start Charting when a device is present and charting is off.
        /// </summary>
        public string ChartingCommandText {
            get {
                if (DeviceInfo != null && !Charting)
                    return "Start Charting";
                return "Stop Charting";
            }
        }

        private ICommand _ChartingCommand;
        public ICommand ChartingCommand {
            get {
                // Built on the first read after DeviceInfo is set, and null before that. It can
                // run only while DeviceInfo.CanLogOff is true, and ToggleCharting also requires
                // the device to be online.
                if(_ChartingCommand == null && DeviceInfo != null)
                    _ChartingCommand = new RelayCommand(o => ToggleCharting(), o => DeviceInfo.CanLogOff);
                return _ChartingCommand;
            }
        }

        private BackgroundWorker _ChartWorker;

        private void StartCharting() {
            // A new worker replaces the old one when there is none, or when the old one is still
            // running but has been asked to cancel, so charting can restart without waiting. The
            // old worker's ProgressChanged and DoWork handlers are detached. Its
            // RunWorkerCompleted handler stays, so its end still reaches ChartCompleted.
            if (_ChartWorker == null || (_ChartWorker.IsBusy && _ChartWorker.CancellationPending)) {
                if (_ChartWorker != null)
                {
                    _ChartWorker.ProgressChanged -= MonitorProgress;
                    _ChartWorker.DoWork -= ChartWork;

                }
                _ChartWorker = new BackgroundWorker {
                    WorkerReportsProgress = true,
                    WorkerSupportsCancellation = true
                };
                _ChartWorker.ProgressChanged += MonitorProgress;
                _ChartWorker.DoWork += ChartWork;
                _ChartWorker.RunWorkerCompleted += ChartCompleted;
            }

            
            // A run starts only with project data, an idle worker and a live connection; otherwise
            // nothing happens and Charting keeps its value. Clearing the series first means each
            // run begins with an empty chart instead of the seeded points.
            if (ProjectData !=null && !_ChartWorker.IsBusy && ModuleCommunication.IsConnected())
            {
                DataSeries.Clear();
                _ChartWorker.RunWorkerAsync();
                Charting = true;
            }
        }

        private void ChartCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
          // On any error the current sample and the Charting flag are reset. A cancelled or normal
          // end leaves them to StopCharting.
          if (e.Error != null)
          {
            CurrentData = null;
            Charting = false;
          }
          // A CanCommunicationFaultException, thrown by ChartWork after a failed read, shows a
          // fault message and logs the device off. Other errors are logged and their message is
          // shown.
          if ((e.Error as Etdr0201a.Device.CanCommunicationFaultException) != null)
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

        private void StopCharting() {
            if (_ChartWorker != null && _ChartWorker.IsBusy) {
                // CancelAsync only sets CancellationPending, which ChartWork sees on its next
                // pass, so the worker may still be busy when this returns. Charting is cleared at
                // once either way.
                _ChartWorker.CancelAsync();
                CurrentData = null;
            }
            Charting = false;
        }

        private void ToggleCharting() {
            // The toggle does nothing while the device is offline.
            if (DeviceInfo.Online) {
                if (Charting)
                    StopCharting();
                else
                    StartCharting();
            }
        }

        /// <summary>
        /// Runs on the worker thread. The loop ends on a cancellation request (marking the result
        /// cancelled), when IsMonitorAvailable turns false, or when a read fails. If the device is
        /// not connected at start, the worker ends at once with no samples.
        /// </summary>
        private void ChartWork(object sender, DoWorkEventArgs e) {
            Log.Trace("Monitor screen charting background worker starting");

                // Capture a reference to the _ChartWorker BackgroundWorker in case a new worker is generated meanwhile
                var worker = (BackgroundWorker)sender;
                if (ModuleCommunication.IsConnected())
                {

                  while (IsMonitorAvailable) {
                    if (worker.CancellationPending) {
                        e.Cancel = true;
                        break;
                    }
                    
                    // A sample is taken on the pass where plot_Timeout reaches 100.
                    if (plot_Timeout >= 100)
                    {                            
                        plot_Timeout = 20;
                        A_TimeCount += 20;
                        B_TimeCount += 20;
                                    
                        decimal Data1 = 0;
                        decimal Data2 = 0;
                        decimal Data3 = 0;
                        decimal Data4 = 0;

                        // Reads run in order 1 to 4 and stop at the first result of 0 or less, so
                        // a failed read of parameter 2 skips 3 and 4. Selection 0 reads the
                        // placeholder entry.
                        if (OnlineData.Read(MonitorParms[MonitorParm1], ref Data1, ModuleCommunication) <= 0 ||
                          OnlineData.Read(MonitorParms[MonitorParm2], ref Data2, ModuleCommunication) <= 0 ||
                          OnlineData.Read(MonitorParms[MonitorParm3], ref Data3, ModuleCommunication) <= 0 ||
                          OnlineData.Read(MonitorParms[MonitorParm4], ref Data4, ModuleCommunication) <= 0)
                        {
                            // A failed read stops charting through LoggedOff and then throws. The
                            // worker ends with an error, and ChartCompleted shows the CAN fault.
                            LoggedOff(this, null);
                            throw new Etdr0201a.Device.CanCommunicationFaultException();
                          }
                          else
                          {
                            // MonitorProgress uses only the UserState sample, so the percentage
                            // stays 0.
                            worker.ReportProgress(0, new MonitorProgressData
                                {
                                    Data1 = Data1,
                                    Data2 = Data2,
                                    Data3 = Data3,
                                    Data4 = Data4,
                                    TimeStamp = System.DateTime.Now
                                });

                          }
                          }
                          // Each pass sleeps at least 1 ms and advances the counters, which gives
                          // the timing base for plot_Timeout.
                          System.Threading.Thread.Sleep(1);
                          A_TimeCount++;
                          B_TimeCount++;
                          plot_Timeout++;

                    }

                  Log.Trace("Monitor screen charting background worker ending");
                }
            }

        private void MonitorProgress(object sender, ProgressChangedEventArgs progressChangedEventArgs) {
            var data = progressChangedEventArgs.UserState as MonitorProgressData;
            if (data != null) {
                // Drops points older than TimeBase seconds before now, one at a time, and then
                // appends the new sample. With TimeBase 10 at time T, every point stamped before T
                // − 10 s is removed.
                DateTime chartStart = DateTime.Now.AddSeconds(-TimeBase);
                MonitorProgressData firstData;
                while ((firstData = DataSeries.FirstOrDefault(p => p.TimeStamp < chartStart)) != null) {
                    DataSeries.Remove(firstData);
                }

                CurrentData = data;

                // Added after trimming, so UpdateXAxis sees this sample as the newest point.
                DataSeries.Add(data);

                UpdateXAxis();
            }
        }

        /// <summary>
        /// Places the window so it ends at the newest point and spans ZoomTimeBase seconds in ten
        /// steps; ZoomTimeBase 25 gives XInterval 2.5. An empty series leaves the axis unchanged.
        /// </summary>
        private void UpdateXAxis() {
            var lastData = DataSeries.LastOrDefault();

            if (lastData != null) {
                XMax = lastData.TimeStamp;
                XMin = lastData.TimeStamp.AddSeconds(-ZoomTimeBase);
                XInterval = ZoomTimeBase / 10m;
            }
        }

        #endregion
    }
}
