/*
 * Connects the ECU-xxxx module to the host's open and save workflow; MEF exports the class both as
 * IOpenViewModel and as itself, tagged with the module and hardware name. Its overrides give the
 * OpenBaseViewModel base this module's navigation pane, ribbon tab, status bar and startup screen.
 * Loading, creating, saving and closing are passed on to the imported Project. Closing clears the
 * project's sections and file path, so IsModuleAlreadySaved then reports false.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Controls;
using DmcLib.Logging;
using DmcLib.Wpf;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure.ProjectManagement;
using AlmeTro.Modules.Ecuxxxx.Screens;
using AlmeTro.Modules.Ecuxxxx.Screens.Workspace;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Infrastructure.ModuleRequirements
{
    [Export(typeof(IOpenViewModel))]
    [HfModuleName(HfModuleName = "ECU-xxxx", HfHardwareType = "ECU-xxxx")]
    [Export]
    public class OpenViewModel : OpenBaseViewModel
    {
        #region Private fields
        private NavigationPaneViewModel _NavigationPane;
        private Project _Project;
        #endregion

        #region Public properties
        /// <summary>
        /// Imported project model; the load, create, save and close methods below all act on this
        /// one instance.
        /// </summary>
        [Import]
        public Project ProjectData
        {
            get { return _Project; }
            set { _Project = value; }
        }

        /// <summary>
        /// Imported navigation pane view model; GetStartupScreenType reads its ConfigurationEnabled
        /// flag when an existing file is opened.
        /// </summary>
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
        #endregion

        #region Constructors
        [ImportingConstructor]
        public OpenViewModel(IRegionManager regionManager) : base(regionManager)
        {
       }

       public OpenViewModel()
           : base(null)
       {
       }
        #endregion 

        #region Public methods
        /// <summary>
        /// Nulls the listed sections, their _OC counterparts and ProjectFile, so none of the closed
        /// project's data stays reachable through ProjectData.
        /// </summary>
        public override void CloseModule()
        {
            ProjectData.General = null;
            ProjectData.Control = null;
            ProjectData.J1939Data = null;
            ProjectData.Monitor = null;
            ProjectData.ProprietaryFaults = null;
            ProjectData.Security = null;
            ProjectData.ProjectFile = null;
            ProjectData.Control_OC = null;
            ProjectData.Monitor_OC = null;
            ProjectData.Security_OC = null;
            ProjectData.ProprietaryFaults_OC = null;

            Log.Trace("ECU-xxxx Project successfully closed");
        }

        public override void SaveModule(object filePath)
        {
            // A null or non-string argument fails the is test and goes to the warning branch, so
            // nothing is saved.
            if(filePath is string)
            {
                // An empty path means save over the current ProjectFile.
                if (string.IsNullOrEmpty(filePath as string))
                {
                    ProjectData.SerializeToFile(ProjectData.ProjectFile);
                }
                else
                {
                    // For a new path the project name follows the file name before the file is
                    // written: C:\Data\Pump.xml gives ProjectName Pump.
                    ProjectData.General.Info.ProjectName = Path.GetFileNameWithoutExtension(filePath as string);
                    ProjectData.SerializeToFile(filePath.ToString());
                }
            }
            else
            {
                Log.Warn("Invalid file path type, path specified is not a valid string: {0}", filePath);
            }
        }

        public override bool IsModuleAlreadySaved()
        {
            // True while ProjectData holds a file path; CloseModule clears it, so a closed module
            // reads as unsaved.
            return !string.IsNullOrEmpty(ProjectData.ProjectFile);
        }

        public override bool ProjectChanged()
        {
            return ProjectData.ProjectChanged;
        }

        public override string CommunicationType()
        {
            return "CAN Communication";
        }
        #endregion 

        #region Protected methods
        protected override Type GetNavPaneType()
        {
            return typeof(NavigationPane);
        }

        protected override Type GetRibbonTabType()
        {
            return typeof(RibbonTab);
        }

        protected override Type GetStatusBarType()
        {
            return typeof(StatusBar);
        }

        /// <summary>
        /// With no config path the new-project screen opens. Otherwise the information screen
        /// opens, after WorkspaceNavigationPaneViewModel is called on the pane if
        /// ConfigurationEnabled is set.
        /// </summary>
        protected override Type GetStartupScreenType(string configPath)
        {
            if (string.IsNullOrEmpty(configPath))
            {
                return typeof(NewEcuxxxxScreen);
            }
            else
            {
                if(NavigationPane.ConfigurationEnabled)
                    NavigationPane.WorkspaceNavigationPaneViewModel();
                return typeof(InformationScreen);
            }
        }

        protected override UserControl GetNavigationPaneInstance()
        {
            // The generic argument is the NavigationPane view type, not the property of the same
            // name; it matches the type returned by GetNavPaneType.
            return ServiceLocator.Current.GetInstance<NavigationPane>();
        }

        protected override Microsoft.Windows.Controls.Ribbon.RibbonTab GetRibbonTabInstance()
        {
            return ServiceLocator.Current.GetInstance<RibbonTab>();
        }

        protected override void LoadConfigFile(string configFilePath)
        {
            ProjectData.DeserializeFromFile(configFilePath);
        }

        protected override void CreateNewProject()
        {
            ProjectData.CreateNewProject();
        }
        #endregion 
    }
}
