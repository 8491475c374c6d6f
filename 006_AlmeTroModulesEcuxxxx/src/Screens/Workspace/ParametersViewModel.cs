/*
 * Keeps the ECU values on the parameters screen up to date while that screen is visible and the
 * device is online. ParametersScreenHandler is called from the screen's visibility and
 * group-expansion handlers and from LoggedOn and LoggedOff. It reads the control parameters once
 * per logon and shows the ECU value column only when a control value differs from its default. It
 * then starts a BackgroundWorker that reads monitor parameters again and again. The worker reads
 * either the scrolled index window (StartIndex to EndIndex) or the expanded groups, and it stops
 * when the screen hides or the device goes offline.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Threading;

using AlmeTro.Modules.Ecuxxxx.Device;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;

using AlmeTro.Infrastructure;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    /// <summary>
    /// ParametersView ViewModel
    /// </summary>
    [Export]
    public class ParametersViewModel : EcuxxxxWorkspaceBaseViewModel
    {
        #region Declaration
        #region FIELD
        private IModuleCommunicationInfo _ModuleCommunication;
        private ParametersScreen _ParameterScreen;
        private bool _ParametersScreenIsVisible;
        private BackgroundWorker _UpdateMonitorParameters;
        /// <summary>
        /// Ensures control parameters are read once per logon; LoggedOff resets it so the next
        /// logon reads them again.
        /// </summary>
        bool ControlParmsRead=false;

        bool differenceControlParameters =false;
        /// <summary>
        /// Group keys of expanded grid groups, added and removed by the screen; used to pick
        /// monitor parameters only while MonitorGrouped is true.
        /// </summary>
        public List<string> MonitorGroupedParms = new List<string>();
        #endregion
        #region Variables
        /// <summary>
        /// Set by the screen's Monitor_Grouped handler, true only when the grid action is "Place".
        /// </summary>
        public bool MonitorGrouped = false;
        public int MinLimit = 0;
        public int MaxLimit = 65535;
        /// <summary>
        /// StartIndex and EndIndex are an inclusive range of Monitor_OC positions set by the scroll
        /// handler; for example, a viewport 480 high at offset 0 gives StartIndex 0 and EndIndex 0
        /// + 480/24 + 4 = 24. Until the first scroll, only position 0 is read.
        /// </summary>
        public int StartIndex = 0;
        public int EndIndex = 0;
        #endregion
        #endregion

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
        /// Gets or sets the parameter screen.
        /// </summary>
        /// <value>The parameter screen.</value>
        [Import]
        public ParametersScreen ParameterScreen
        {
            get { return this._ParameterScreen; }
            set { this.SetProperty(ref this._ParameterScreen, value, "ParameterScreen"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [parameters screen is visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [parameters screen is visible]; otherwise, <c>false</c>.
        /// </value>
        public bool ParametersScreenIsVisible {
            get { return _ParametersScreenIsVisible; }
            set { this.SetProperty(ref _ParametersScreenIsVisible, value, "ParametersScreenIsVisible"); }
        }

        /// <summary>
        /// Parameterses the screen handler.
        /// </summary>
        /// <param name="Online">if set to <c>true</c> [online].</param>
        public void ParametersScreenHandler(bool Online)
        {
            // The else branch runs when the screen is hidden, the device is offline, or both.
            if (ParametersScreenIsVisible == true && Online == true)
            {
                //  En Ligne + Fenêtre nde Paramètres visible
                if(ControlParmsRead == false)
                {
                    ControlParmsRead = true;
                    // Runs before the worker starts, so the difference check below sees values
                    // just read.
                    OnlineData.Read(ProjectData.Control_OC, ModuleCommunication);
                }

                differenceControlParameters = false;

                // Values are compared as strings, so one mismatch is enough to show the column,
                // and text like "1.0" against "1" counts as a difference.
                foreach (Parm item in ProjectData.Control_OC)
                {
                    if (item.DefaultValue != item.ECUValue)
                    {
                        differenceControlParameters = true;
                        break;
                    }
                }

                if (differenceControlParameters)
                {
                    ParameterScreen.VisibleColumn(true);
                }
                else
                {
                    ParameterScreen.VisibleColumn(false);
                }

                this.StartUpdateParameters(); 
            }
            else
            {
                //  Hors Ligne
                this.StopUpdateParameters();

                if(ProjectData != null)
                {
                    // Hiding the screen while online keeps the control values; they are cleared
                    // only after logoff or before the first read.
                    if (ControlParmsRead == false)
                    {
                        OnlineData.ClearECUValues(ProjectData.Control_OC);
                    }

                    OnlineData.ClearECUValues(this.ProjectData.Monitor_OC);
                }
            }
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
            ParametersScreenHandler(true);
        }

        /// <summary>
        /// Device logged off event handler.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public override void LoggedOff(object sender, EventArgs e)
        {
            // Reset before the handler runs so its offline branch also clears the control values.
            ControlParmsRead = false;
            ParametersScreenHandler(false);
            ParameterScreen.VisibleColumn(false);
        }
        #endregion

        #region methods
        /// <summary>
        /// Starts updating parameters.
        /// </summary>
        public void StartUpdateParameters()
        {
            // No worker is started while disconnected, so the handler's online branch can end with
            // nothing polling.
            if (ModuleCommunication.IsConnected())
            {
                // A busy BackgroundWorker throws on RunWorkerAsync, so a running one is unhooked
                // and cancelled and a new worker replaces it; an idle worker is reused.
                if (_UpdateMonitorParameters == null || _UpdateMonitorParameters.IsBusy)
                {
                    if (_UpdateMonitorParameters != null)
                    {
                        _UpdateMonitorParameters.DoWork -= new DoWorkEventHandler(MonitorDoWork);
                        _UpdateMonitorParameters.CancelAsync();
                    }
                    _UpdateMonitorParameters = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                    _UpdateMonitorParameters.DoWork += new DoWorkEventHandler(MonitorDoWork);
                }
                _UpdateMonitorParameters.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Stops the update parameters.
        /// </summary>
        public void StopUpdateParameters()
        {
            if (_UpdateMonitorParameters != null && _UpdateMonitorParameters.IsBusy)
            {
                _UpdateMonitorParameters.CancelAsync();
            }
        }


        /// <summary>
        /// Monitor Do work
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="doWorkEventArgs"></param>
        private void MonitorDoWork(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            int i = 0;

            // Each pass walks the whole Monitor_OC list, using i as the position to test against
            // the index window.
            while (ParametersScreenIsVisible)
            {
                i = 0;

                // A parameter is read when ungrouped and inside StartIndex..EndIndex, or when
                // grouped and its Group is expanded.
                foreach (Parm parm in ProjectData.Monitor_OC)
                {
                    if (worker.CancellationPending)
                    {     
                        doWorkEventArgs.Cancel = true;
                        // This break only leaves the foreach; the check below then ends the outer
                        // loop.
                        break;
                    }

                    // Grouped: All !
                    if (((MonitorGrouped == false)  &&  (i >= StartIndex) && (i <= EndIndex))  ||  ((MonitorGrouped == true)  &&  MonitorGroupedParms.Contains(parm.Group)))
                    {
                        // Pauses 30 ms before each read to space out requests to the module.
                        Thread.Sleep(30);
                        
                        // Checked again after the sleep so a cancel that arrives during the pause
                        // skips the read.
                        if (worker.CancellationPending)
                        {
                            doWorkEventArgs.Cancel = true;
                            break;
                        }
                        
                        OnlineData.Read(parm, ModuleCommunication);
                    }

                    i++;
                }

                if (worker.CancellationPending)
                {
                    doWorkEventArgs.Cancel = true;
                    break;
                }

            }
        }
        #endregion
    }
}
