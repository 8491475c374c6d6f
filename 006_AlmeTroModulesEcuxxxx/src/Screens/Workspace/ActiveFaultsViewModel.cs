using System;
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecuxxxx.Device;
using AlmeTro.Modules.Ecuxxxx.Resources.Can;
using System.Collections.ObjectModel;
using System.Resources;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
using System.Threading;

using AlmeTro.Modules.Ecuxxxx.Resources.Strings;


namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    /// <summary>
    /// ActiveFaultsView ViewModel
    /// </summary>
    [Export]
    public class ActiveFaultsViewModel : EcuxxxxWorkspaceBaseViewModel
    {
        private IModuleCommunicationInfo _ModuleCommunication;
        private bool _ActiveFaultsScreenIsVisible;
        private ObservableCollection<ActiveFaultsInfo> _ActiveFaults;
        private BackgroundWorker _ActiveFaultsListenerWorker;
        // The fault list is bound to the screen, so the listener changes it on the thread that made this view model.
        private readonly SynchronizationContext _UiContext = SynchronizationContext.Current ?? new SynchronizationContext();

        #region properties
        #region communication
        /// <summary>
        /// Gets or sets the module communication.
        /// </summary>
        /// <value>The module communication.</value>
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return this._ModuleCommunication; }
            set { this.SetProperty(ref this._ModuleCommunication, value, "ModuleCommunication"); }
        }
        #endregion

        #region Screen
        /// <summary>
        /// Gets or sets a value indicating whether [active faults screen is visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [active faults screen is visible]; otherwise, <c>false</c>.
        /// </value>
        public bool ActiveFaultsScreenIsVisible {
            get { return _ActiveFaultsScreenIsVisible; }
            set { this.SetProperty(ref _ActiveFaultsScreenIsVisible, value, "ActiveFaultsScreenIsVisible"); }
        }

        /// <summary>
        /// Active faults screen handler.
        /// </summary>
        /// <param name="Online">if set to <c>true</c> [online].</param>
        public void ActiveFaultsScreenHandler(bool Online)
        {
            if (ActiveFaultsScreenIsVisible == true && Online == true)
            {
                //  En Ligne + Fenêtre des Défauts actifs visible
                this.StartActiveFaultsListener(); 
            }
            else
            {
                //  Hors Ligne
                this.StopActiveFaultsListener();

                if (ActiveFaults != null)
                {
                    ActiveFaults.Clear();
                }
            }
        }
      
        /// <summary>
        /// Gets or sets the active faults.
        /// </summary>
        /// <value>The active faults.</value>
        public ObservableCollection<ActiveFaultsInfo> ActiveFaults
        {
            get { return _ActiveFaults; }
            set { this.SetProperty(ref _ActiveFaults, value, "ActiveFaults"); }
        }
        #endregion


        #endregion

        #region Communication



        /// <summary>
        /// Device logged on event handler.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public override void LoggedOn(object sender, EventArgs e)
        {
            ActiveFaultsScreenHandler(true);
        }

        /// <summary>
        /// Device logged off event handler.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public override void LoggedOff(object sender, EventArgs e)
        {
            ActiveFaultsScreenHandler(false);
        }
        #endregion

        #region methods
        /// <summary>
        /// Starts the active faults listener.
        /// </summary>
        private void StartActiveFaultsListener()
        {
            if (_ActiveFaultsListenerWorker == null || _ActiveFaultsListenerWorker.IsBusy)
            {
                if (_ActiveFaultsListenerWorker != null)
                {
                    _ActiveFaultsListenerWorker.DoWork -= ActiveFaultsListenerDoWork;
                    _ActiveFaultsListenerWorker.CancelAsync();
                }

                _ActiveFaultsListenerWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                _ActiveFaultsListenerWorker.DoWork += ActiveFaultsListenerDoWork;
            }
            _ActiveFaultsListenerWorker.RunWorkerAsync();
        }


        /// <summary>
        /// Stops the active faults listener.
        /// </summary>
        private void StopActiveFaultsListener()
        {
            if (_ActiveFaultsListenerWorker != null && _ActiveFaultsListenerWorker.IsBusy)
                _ActiveFaultsListenerWorker.CancelAsync();
        }


        /// <summary>
        /// Handles the DoWork event of the ActiveFaultsListenerWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="doWorkEventArgs">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void ActiveFaultsListenerDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;

            while (ActiveFaultsScreenIsVisible)
            {
                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    break;
                }

                _UiContext.Send(o => DM1_Load(), null);


                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    break;
                }

                Thread.Sleep(50);
            }

            StopActiveFaultsListener();
            _UiContext.Send(o => { if (ActiveFaults != null)
            {
                ActiveFaults.Clear();
                ActiveFaults = null;
            } }, null);
        }


        #region Active Faults handling

        public ObservableCollection<ActiveFaultsInfo> DM1_Data = new ObservableCollection<ActiveFaultsInfo>();
        public byte[] DM1_inData = new byte[1785];
        public int DM1_Response;
        public int DM1_Count;



        /// <summary>
        /// loads DTC
        /// </summary>
        private void DM1_Load()
        {
            if (DM1_Response < 0)
            {
                if (DM1_Data.Count > 0)
                    DM1_Data.Clear();

                DM1_Data.Add(
                    new ActiveFaultsInfo()
                    {
                        SPN = 0,
                        SpnDescription = "Communication Fault",
                        FMI = 0,
                        FmiDescription = "",
                        Occ = 0
                    }
                    );

                ActiveFaultsManager();
            }


            if (DM1_Response > 0)
            {
                ByteToDTC();

                if (DM1_Data[0].Occ == 0)
                {
                    DM1_Data[0].SPN = 0;
                    DM1_Data[0].SpnDescription = "No Faults";
                    DM1_Data[0].FmiDescription = "";
                    DM1_Data[0].FMI = 0;
                }

                ActiveFaultsManager();
            }
        }
 

        /// <summary>
        /// Translates consold output into a readable DTC Table
        /// </summary>
        private void ByteToDTC()
        {
            int DTC_Index = 0;
            uint DTC_SPN = 0;
            byte DTC_FMI = 0;
            byte DTC_Occ = 0;
            int faultCount = 0;

            for (int i = 2; i + 3 < DM1_inData.Length; i += 4)    // DM1 Buffer goes up to 1785
            {
                if (i > 2)
                {
                    if (DM1_inData[i] == 0x00 || DM1_inData[i] == 0xff)
                    {
                        if (DM1_inData[i + 1] == 0x00 || DM1_inData[i + 1] == 0xff)
                        {
                            if (DM1_inData[i + 2] == 0x00 || DM1_inData[i + 2] == 0xff)
                            {
                                if (DM1_inData[i + 3] == 0x00 || DM1_inData[i + 3] == 0xff)
                                {
                                    // Clear 
                                    while (faultCount < DM1_Data.Count)
                                        DM1_Data.RemoveAt(faultCount);
                                    return;
                                }
                            }
                        }
                    }
                }
                // Increment fault count
                faultCount++;

                // Calculate DTC Index (using original byte location 2 as starting point)
                DTC_Index = (i - 2) / 4;

                // Convert DM1 byte matrix into a SPN code
                DTC_SPN = Convert.ToUInt32((((DM1_inData[i + 2] & 0xE0) >> 5) * 65536) + (DM1_inData[i + 1] * 256) + DM1_inData[i]);

                // Convert DM1 byte matrix into a FMI code
                DTC_FMI = Convert.ToByte(DM1_inData[i + 2] & 0x1F);
                DTC_Occ = Convert.ToByte(DM1_inData[i + 3] & 0x7F);    // Unsigned conversion of Occurr

                string SpnDescr = GetSPNDescriptionFromXml(DTC_SPN);
                if (SpnDescr != "-")
                {
                    // Capture the associated FMI descriptions - FMI descriptions from J1939
                    string Fmi_Descr = GetFMIDescriptionFromXml(DTC_FMI);
                    // Load the fault arrays with the description and code values
                    DM1_Data.Insert(DTC_Index, new ActiveFaultsInfo()
                    {
                        SPN = DTC_SPN,
                        SpnDescription = SpnDescr,
                        FMI = DTC_FMI,
                        FmiDescription = Fmi_Descr,
                        Occ = DTC_Occ
                    }
                    );
                }
                else
                {                   
                    // Find the first proprietary fault whose Spn equals the SPN code
                    var GetSpn = ProjectData.ProprietaryFaults.FirstOrDefault(p => p.Spn == Convert.ToString(DTC_SPN));

                    // Load the fault arrays with the description and code values
                    if (GetSpn != null)
                    {
                        DM1_Data.Insert(DTC_Index, new ActiveFaultsInfo()
                        {
                            SPN = DTC_SPN,
                            SpnDescription = GetSpn.Description,
                            FMI = DTC_FMI,
                            FmiDescription = FaultStrings.GetFmiString(DTC_FMI),
                            Occ = DTC_Occ
                        }
                        );
                    }
                    else
                    {
                        DM1_Data.Insert(DTC_Index, new ActiveFaultsInfo()
                        {
                            SPN = DTC_SPN,
                            SpnDescription = FaultStrings.GetSpnString((int)DTC_SPN),
                            FMI = DTC_FMI,
                            FmiDescription = FaultStrings.GetFmiString(DTC_FMI),
                            Occ = DTC_Occ
                        }
                        );
                    }
                }
            }
        }

        private void ActiveFaultsManager()
        {
            int DM1IndexDisplay = 0;

            foreach (ActiveFaultsInfo Data in DM1_Data)
            {
                if (ActiveFaults == null)
                {
                    ActiveFaults = new ObservableCollection<ActiveFaultsInfo>();
                    ActiveFaults.Add(Data);
                    DM1IndexDisplay++;
                }
                else if (Data.SpnDescription == "No Faults")
                {
                    ActiveFaults.Clear();
                    ActiveFaults.Add(Data);
                }
                else
                {
                    ActiveFaults.Insert(DM1IndexDisplay, Data);
                    DM1IndexDisplay++;
                }
            }

            while (ActiveFaults.Count > DM1IndexDisplay && ActiveFaults.Count > 1)
            {
                ActiveFaults.RemoveAt(DM1IndexDisplay);
            }
        }


        private string GetSPNDescriptionFromXml(uint spn)
        {
            // Description returned when the SPN code is not found
            string sendDescrp = "-";

            // Convert the embedded J1939 data to an IO stream
            Encoding encoding = Encoding.ASCII;
            using (XmlTextReader xmlGridData = new XmlTextReader(new MemoryStream(encoding.GetBytes(J1939_Info.J1939Data))))
            {
                xmlGridData.XmlResolver = null;
                xmlGridData.WhitespaceHandling = WhitespaceHandling.None;

                xmlGridData.ReadToFollowing("SPNCodes");
                xmlGridData.Read();

                while (xmlGridData.Name == "SPN")
                {
                    // Convert the SPN code attribute to an integer value.        
                    int xmlCode = Convert.ToInt32(xmlGridData.GetAttribute("Code"));

                    // Compare the requested SPN with the SPN code
                    if (xmlCode == spn)
                    {
                        // Read the corresponding SPN description into the scope.
                        sendDescrp = xmlGridData.GetAttribute("Description");
                        break;
                    }
                    else
                    {
                        // Move to the next record
                        xmlGridData.Read();
                    }
                }
            }

            return sendDescrp;
        }



        private string GetFMIDescriptionFromXml(uint fmi)
        {
            // Description returned when the FMI code is not found
            string sendDescrp = "-";

            // Convert the embedded J1939 data to an IO stream
            Encoding encoding = Encoding.ASCII;
            using (XmlTextReader xmlGridData = new XmlTextReader(new MemoryStream(encoding.GetBytes(J1939_Info.J1939Data))))
            {
                xmlGridData.XmlResolver = null;
                xmlGridData.WhitespaceHandling = WhitespaceHandling.None;

                xmlGridData.ReadToFollowing("FMICodes");
                xmlGridData.Read();

                while (xmlGridData.Name == "FMI")
                {
                    // Convert the FMI code attribute to an integer value.        
                    int xmlCode = Convert.ToInt32(xmlGridData.GetAttribute("Code"));

                    // Compare the requested FMI with the FMI code
                    if (xmlCode == fmi)
                    {
                        // Read the corresponding FMI description into the scope.
                        sendDescrp = xmlGridData.GetAttribute("Description");
                        break;
                    }
                    else
                    {
                        // Move to the next record
                        xmlGridData.Read();
                    }
                }
            }

            return sendDescrp;
        }
        #endregion


        #endregion
    }
}
