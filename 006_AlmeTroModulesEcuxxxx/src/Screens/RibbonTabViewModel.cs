/*
 * Gives the module's ribbon its commands for connecting, flashing, opening a .mod, and importing
 * or exporting an .icf configuration. The container supplies the link, device info, shared Project
 * and screen view models. Logging on copies the node ids from the communication screen, logs on,
 * and, if the link is up, starts a background heartbeat worker; a lost heartbeat comes back as
 * progress and logs off. Each file command reads or writes the shared Project and then rebuilds
 * the screens' grids from its bus id and Hidden flag. Export writes only the current bus's CANopen
 * entry and then restores the full array.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using DmcLib.Events;
using DmcLib.Logging;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Modules.Ecuxxxx.Device;
using AlmeTro.Modules.Ecuxxxx.Screens.Configuration;
using AlmeTro.Modules.Ecuxxxx.Screens.Workspace;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
using Microsoft.Win32;

namespace AlmeTro.Modules.Ecuxxxx.Screens
{
    /// <summary>
    /// Exported for composition; the imported properties are set by the container after
    /// construction, so the constructor may only build commands and must not touch them.
    /// </summary>
    [Export]
    public class RibbonTabViewModel : RibbonTabBaseViewModel
    {
        #region Properties
        #region ImportedTypes

        /// <summary>
        /// Declared with new, so code that holds this object as the base type reads the base
        /// member, not this import.
        /// </summary>
        [Import]
        public new IModuleCommunicationInfo ModuleCommunication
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
        private IModuleCommunicationInfo _ModuleCommunication;

        [Import]
        public EcuxxxxDeviceInfo DeviceInfo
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
        private EcuxxxxDeviceInfo _DeviceInfo;
        /// <summary>
        /// The project that Flash, Import, Export and OpenModFile read from and change.
        /// </summary>
        [Import]
        public Project ProjectData
        {
            get { return _ProjectData; }
            set
            {
                SetProperty(ref _ProjectData, value);
            }
        }
        private Project _ProjectData;
        [Import]
        public NavigationPaneViewModel NavigationPane
        {
            get
            {
                return _NavigationPane;
            }

            set
            {
                SetProperty(ref _NavigationPane, value);
            }
        }
        private NavigationPaneViewModel _NavigationPane;

        [Import]
        public CommunicationViewModel CommunicationView
        {
            get
            {
                return _CommunicationView;
            }

            set
            {
                SetProperty(ref _CommunicationView, value);
            }
        }
        private CommunicationViewModel _CommunicationView;

        [Import]
        public MonitorParametersViewModel MonitorParametersView
        {
            get
            {
                return _MonitorParametersView;
            }

            set
            {
                SetProperty(ref _MonitorParametersView, value);
            }
        }
        private MonitorParametersViewModel _MonitorParametersView;

        [Import]
        public ControlParametersViewModel ControlParametersView
        {
            get
            {
                return _ControlParametersView;
            }

            set
            {
                SetProperty(ref _ControlParametersView, value);
            }
        }
        private ControlParametersViewModel _ControlParametersView;

        [Import]
        public ProprietaryFaultsViewModel ProprietaryFaultsView
        {
            get
            {
                return _ProprietaryFaultsView;
            }

            set
            {
                SetProperty(ref _ProprietaryFaultsView, value);
            }
        }
        private ProprietaryFaultsViewModel _ProprietaryFaultsView;

        [Import]
        public SecurityViewModel SecurityView
        {
            get
            {
                return _SecurityView;
            }

            set
            {
                SetProperty(ref _SecurityView, value);
            }
        }
        private SecurityViewModel _SecurityView;
        #endregion

        // Heartbeat [monitor while connected]
        private BackgroundWorker _HeartbeatCheck;

        #region Commands

        // Flash
        public ICommand FlashCommand { get; private set; }

        // Connect
        public ICommand LogOnCommand { get; private set; }

        // Disconnect
        public ICommand LogOffCommand { get; private set; }

        // Open
        public ICommand OpenMODCommand { get; private set; }

        // Import
        public ICommand ImportCommand { get; private set; }

        // Save
        public ICommand ExportCommand { get; private set; }
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Only wires each ribbon command to its private handler; the imports are not set yet at
        /// this point.
        /// </summary>
        public RibbonTabViewModel()
        {
            // Flash
            FlashCommand = new RelayCommand(Flash);

            // Connect
            LogOnCommand = new RelayCommand(LogOn);

            // Disconnect
            LogOffCommand = new RelayCommand(LogOff);

            // Open
            OpenMODCommand = new RelayCommand(OpenMOD);

            // Import
            ImportCommand = new RelayCommand(Import);

            // Export
            ExportCommand = new RelayCommand(Export);
        }
        #endregion

        #region Command Methods
        #region Flash
        /// <summary>
        /// Does nothing without a project. After a Yes answer it writes only when the link enables
        /// and reports connected, and it shows nothing if the link is down. A result above zero
        /// counts as success: cached ECU values are cleared and reread from the device so the
        /// control grid shows what the device now holds.
        /// </summary>
        private void Flash(object o) // For Download Config Button on Command Ribbon
        {
            if (ProjectData != null)
            {
                Log.Trace("Write to device");
                if (MessageBox.Show("Download configuration?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                    MessageBoxResult.Yes)
                {
                    // With && short-circuiting, IsConnected is asked only after Enable returns
                    // true.
                    if ((ModuleCommunication.Enable()) && (ModuleCommunication.IsConnected()))
                    {
                        if (OnlineData.FlashParameters(ModuleCommunication) > 0)
                        {
                            OnlineData.ClearECUValues(ProjectData.Control_OC);
                            MessageBox.Show(" Flash succeeded.", "", MessageBoxButton.OK, MessageBoxImage.None);
                            OnlineData.Read(ProjectData.Control_OC, ModuleCommunication);
                        }
                        else
                        {
                            MessageBox.Show(" Flash failed.", "", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                else
                {
                    Log.Trace("Write cancelled by user");
                }
            }
        }
        #endregion //Flash

        #region Log On
        /// <summary>
        /// Copies the node and CoDeSys ids from the communication screen into the link before the
        /// log on uses it.
        /// </summary>
        private void LogOn(object o)
        {
            // Pull node/id from UI before logon
            ModuleCommunication.CanNodeId = CommunicationView.NodeIDentry;
            ModuleCommunication.CoDeSysId = CommunicationView.CoDeSysIDentry;

            // Handle log on
            string msg = String.Empty;
            // LogOnMonitor fills msg through ref, and that text goes in front of the failure
            // notice.
            if (DeviceInfo.LogOnMonitor(true, ref msg) == false) MessageBox.Show(msg + " Connection failed.", "", MessageBoxButton.OK, MessageBoxImage.Error);

            // Heartbeat check after successful logon
            if (ModuleCommunication.Enable())
            {
                if (ModuleCommunication.IsConnected())
                {
                    //Only start heartbeat if connected
                    StartHeartbeatCheck();
                }
            }
        }
        #endregion

        #region Log Off
        /// <summary>
        /// Cancels the heartbeat before logging off. Cancellation is only a request, which the
        /// worker sees at its next check of CancellationPending.
        /// </summary>
        private void LogOff(object o)
        {
            //End Background Worker
            StopHeartbeatCheck();

            //Clean up and disable communication
            DeviceInfo.LogOff();
        }
        #endregion //LogOff

        #region Open Mod
        /// <summary>
        /// The dialog result is ignored, and an empty FileName is taken as cancel. The extension
        /// test ignores case, so UNIT.MOD is accepted.
        /// </summary>
        private void OpenMOD(object o)
        {
            OpenFileDialog openIcfFile = new OpenFileDialog();
            openIcfFile.Filter = "GarsaLix Backbone Module(*.mod)|*.mod";
            openIcfFile.ShowDialog();
            if (string.IsNullOrEmpty(openIcfFile.FileName))
            {
                Log.Trace("Import canceled, no file selected");
                return;
            }
            if (!openIcfFile.FileName.EndsWith(".mod", StringComparison.CurrentCultureIgnoreCase))
            {
                Log.Trace("Import canceled, incorrect file extension");
                MessageBox.Show("Invalid file selected.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                OpenModFile(openIcfFile.FileName);
            }
        }
        #endregion

        #region Import
        /// <summary>
        /// Same dialog pattern as OpenMOD. After the file is loaded, the faults, security entries
        /// and both parameter grids are rebuilt. Hidden is a string compared exactly with "true",
        /// so a stored "True" shows the grids as not hidden.
        /// </summary>
        private void Import(object o)
        {
            Log.Trace("Beginning Open process");
            OpenFileDialog openIcfFile = new OpenFileDialog();
            openIcfFile.Filter = "GarsaLix Impulse Configuration File(*.icf)|*.icf";
            openIcfFile.ShowDialog();

            if (string.IsNullOrEmpty(openIcfFile.FileName))
            {
                Log.Trace("Open canceled, no file selected");
                return;
            }

            if (!openIcfFile.FileName.EndsWith(".icf", StringComparison.CurrentCultureIgnoreCase))
            {
                Log.Trace("Open canceled, incorrect file extension");
                MessageBox.Show("Invalid file selected.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // Open the icf file/read the node from the file
                ProjectData.OpenIcfFile(openIcfFile.FileName);

                //Update grid views
                ProprietaryFaultsView.UpdateFaults();
                SecurityView.UpdateEntrys();
                MonitorParametersView.UpdateGridViewMonitorParms(ProjectData.General.Info.BusId, ProjectData.General.Info.Hidden == "true");
                ControlParametersView.UpdateGridViewControlParms(ProjectData.General.Info.BusId, ProjectData.General.Info.Hidden == "true");
            }
        }
        #endregion //Import

        #region Export
        /// <summary>
        /// Asks for a target .icf path and leaves the writing and the grid refresh to SaveModule.
        /// </summary>
        private void Export(object o)
        {
            SaveFileDialog saveIcfFile = new SaveFileDialog();
            saveIcfFile.Filter = "GarsaLix Impulse Configuration File(*.icf)|*.icf";
            saveIcfFile.ShowDialog();

            if (string.IsNullOrEmpty(saveIcfFile.FileName))
            {
                Log.Trace("Save canceled, cannot save to _.icf");
                return;
            }

            if (!saveIcfFile.FileName.EndsWith(".icf", StringComparison.CurrentCultureIgnoreCase))
            {
                Log.Trace("Save canceled, incorrect file extension");
                MessageBox.Show("Invalid file selected.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                SaveModule(saveIcfFile.FileName);
                Log.Trace("ECU Project saved as {0}", saveIcfFile.FileName);
            }
        }
        /// <summary>
        /// Accepts any object but goes on only for a string. An empty string writes to the
        /// project's own ProjectFile and keeps its name. A path renames the project to the file
        /// name: C:\cfg\pump.icf sets ProjectName to pump.
        /// </summary>
        public void SaveModule(object filePath)
        {
            if (!(filePath is string))
            {
                Log.Warn("Invalid file path type, path specified is not a valid string: {0}", filePath);
                return;
            }
            // Temporary store for CANopen_OC array
            CANopen[] canOpen_OCBackup = ProjectData.CANOpenData;
            // With several CANopen entries, only the one at index BusId is written. For example,
            // with three entries and BusId 2 the file gets a one-element array holding the third
            // entry.
            if (ProjectData.CANOpenData.Length > 1)
            {
                ProjectData.CANOpenData = null;
                ProjectData.CANOpenData = new CANopen[1];
                ProjectData.CANOpenData[0] = canOpen_OCBackup[ProjectData.General.Info.BusId];
            }
            if (String.IsNullOrEmpty(filePath as string))
            {
                ProjectData.SerializeToFile(ProjectData.ProjectFile);
            }
            else
            {
                ProjectData.General.Info.ProjectName = System.IO.Path.GetFileNameWithoutExtension(filePath as string);
                // If serialization throws, the restore of the full array below is not reached.
                ProjectData.SerializeToFile(filePath.ToString());
            }
            // UI BusInfo depends on CANOpenData busindex, update here
            if (canOpen_OCBackup.Length > 1)
            {
                ProjectData.CANOpenData = canOpen_OCBackup;
            }
            ProprietaryFaultsView.UpdateFaults();
            SecurityView.UpdateEntrys();
            MonitorParametersView.UpdateGridViewMonitorParms(ProjectData.General.Info.BusId, ProjectData.General.Info.Hidden == "true");
            ControlParametersView.UpdateGridViewControlParms(ProjectData.General.Info.BusId, ProjectData.General.Info.Hidden == "true");
        }
        #endregion //Export


        #endregion

        #region Background Methods

        /// <summary>
        /// Builds a new worker when none exists or the current one is still busy, since
        /// RunWorkerAsync throws on a busy worker. The old one loses its DoWork handler and is
        /// asked to cancel, while an idle existing worker is reused as is.
        /// </summary>
        private void StartHeartbeatCheck()
        {
            if (ModuleCommunication.IsConnected())
            {
                if ((_HeartbeatCheck == null) || (_HeartbeatCheck.IsBusy))
                {
                    if (_HeartbeatCheck != null)
                    {
                        _HeartbeatCheck.DoWork -= new DoWorkEventHandler(HeartbeatWork);
                        _HeartbeatCheck.CancelAsync();
                    }

                    _HeartbeatCheck = new BackgroundWorker()
                    {
                        WorkerReportsProgress = true,
                        WorkerSupportsCancellation = true
                    };

                    _HeartbeatCheck.DoWork += new DoWorkEventHandler(HeartbeatWork);
                    _HeartbeatCheck.ProgressChanged += HeartbeatLost;
                }
                _HeartbeatCheck.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Only sets the cancel flag. It is also called from inside HeartbeatWork on the worker
        /// thread, where it flags the loop that is currently running.
        /// </summary>
        private void StopHeartbeatCheck()
        {
            if (_HeartbeatCheck != null)
            {
                if (_HeartbeatCheck.IsBusy)
                {
                    _HeartbeatCheck.CancelAsync();
                }
            }
        }
        #endregion

        #region Background Work Methods
        /// <summary>
        /// Sleeps 30 ms, then probes the device in a loop until cancelled. A negative probe result
        /// means the heartbeat is lost. For example, a result of -1 flags cancel, queues
        /// HeartbeatLost through ReportProgress, and the second check then ends the loop.
        /// </summary>
        private void HeartbeatWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            int result = 0;
            BackgroundWorker worker = (BackgroundWorker)sender;

            while (true)
            {
                System.Threading.Thread.Sleep(30);
                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    break;
                }
                // Reads CanNodeId and the connection state again on every pass, so a changed node
                // id is used on the next probe.
                result = ModuleCommunication.HeartbeatCheck(ModuleCommunication.CanNodeId, ModuleCommunication.IsConnected());
                if (result < 0)
                {
                    StopHeartbeatCheck();
                    worker.ReportProgress(0);
                }

                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    break;
                }
            }
        }

        // Reported from the heartbeat worker; runs on the thread that started it, where the screens' lists may be changed.
        private void HeartbeatLost(object sender, ProgressChangedEventArgs e)
        {
            // The worker has already stopped itself, so only the device log off and the message
            // remain.
            DeviceInfo.LogOff();
            MessageBox.Show(" CAN Communication Fault.", "", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        #endregion

        #region Extended Methods
        /// <summary>
        /// Checks the file before touching the project. It reads the moduleType attribute of the
        /// first general element and then reads to the end, so malformed XML anywhere in the file
        /// falls into the outer catch. Only the presence of moduleType is checked, not its value.
        /// </summary>
        private void OpenModFile(string fileName)
        {

            if (fileName == string.Empty)
            {
                Log.Warn("Cannot open a null filepath");
                return;
            }

            // Check if valid module type
            string moduleType = string.Empty;
            try
            {
                using (XmlReader reader = XmlReader.Create(fileName))
                {
                    reader.ReadToFollowing("general");
                    try
                    {
                        moduleType = reader.GetAttribute("moduleType");
                    }
                    catch (Exception e)
                    {
                        Log.Warn("Xml reader exception: {0}", e.ToString());
                        MessageBox.Show("Unable to determine module type from the selected module file.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (string.IsNullOrEmpty(moduleType))
                    {
                        Log.Warn("No module type specified in the selected configuration file.");
                        MessageBox.Show("No module type specified in the selected configuration file.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    while (reader.Read()) { }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Xml reader exception: {0}", e.ToString());
                MessageBox.Show("Unable to read the selected module file.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Starts from bus 0, Hidden off and no proprietary faults before the read. The grids
            // then use whatever BusId and Hidden hold after ReadModToProject.
            ProjectData.General.Info.BusId = 0;
            ProjectData.General.Info.Hidden = "false";
            ProjectData.ProprietaryFaults_OC = null;
            ProjectData.ReadModToProject(fileName);
            MonitorParametersView.UpdateGridViewMonitorParms(ProjectData.General.Info.BusId, ProjectData.General.Info.Hidden == "true");
            ControlParametersView.UpdateGridViewControlParms(ProjectData.General.Info.BusId, ProjectData.General.Info.Hidden == "true");
            ProprietaryFaultsView.UpdateFaults();
        }
        #endregion

    }

    /// <summary>
    /// One fault history row: an SPN and an FMI code, each with its text, and an occurrence count
    /// kept in a byte (0 to 255).
    /// </summary>
    public class FaultHistoryInfo : NotifyPropertyChanged
    {
        #region Properties
        public uint SPN { get; set; }
        public string SpnDescription { get; set; }
        public byte FMI { get; set; }
        public string FmiDescription { get; set; }
        public byte Occ { get; set; }
        #endregion
    }
}
