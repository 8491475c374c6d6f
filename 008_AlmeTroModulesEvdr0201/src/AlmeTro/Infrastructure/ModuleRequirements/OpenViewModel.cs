namespace AlmeTro.Infrastructure.ModuleRequirements
{
    // Namespaces
    #region Namespace References
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Windows.Controls;
    using AlmeTro.Infrastructure;
    using AlmeTro.Infrastructure.ProjectManagement;
    using AlmeTro.Modules.Evdr0201.Resources.Strings;
    using AlmeTro.Modules.Evdr0201.Screens;
    using AlmeTro.Modules.Evdr0201.Screens.Workspace;
    using AlmeTro.Modules.Evdr0201.XmlSerializer;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.ServiceLocation;
    using Microsoft.Windows.Controls.Ribbon;
    using DmcLib.Logging;
    #endregion

    /// <summary>
    /// Module's main model. This class is the heart of the module's logic
    /// </summary>
    [Export, Export(typeof(IOpenViewModel))]
    [HfModuleName(
        HfModuleName = "EVDR-0201",
        HfHardwareType = "ExDR-0201"
        )]
    public class OpenViewModel : OpenBaseViewModel
    {
        private Evdr0201Project _ProjectData;
        [Import]
        public Evdr0201Project ProjectData
        {
            get { return _ProjectData; }
            set { _ProjectData = value; }
        }

        /// <summary>
        /// ViewModel constructor
        /// </summary>
        [ImportingConstructor]
        public OpenViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
        }

        /// <summary>
        /// ViewModel constructor for design-time data binding
        /// </summary>
        public OpenViewModel()
            : base(null)
        { }


        #region Module Events-related Methods

        /// <summary>
        /// Used to release the module and all subscriptions/events
        /// This is required so that all memory used by the module can be released
        /// when the user unloads the module.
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

            Log.Trace("EVDR-0201 Project successfully closed");
        }
        
        /// <summary>
        /// Calls the module logic that knows how to save the figs file
        /// </summary>
        /// <param name="filePath">The full path to save to.  If empty the project is saved to its current file</param>
        public override void SaveModule(object filePath)
        {
            if (filePath is string)
            {
                if (string.IsNullOrEmpty(filePath as string))
                {
                    ProjectData.SerializeToFile(ProjectData.ProjectFile);
                }
                else
                {
                    ProjectData.General.Info.ProjectName = Path.GetFileNameWithoutExtension(filePath as string);
                    ProjectData.SerializeToFile(filePath.ToString());
                }
            }
            else
            {
                Log.Warn("Invalid file path type, path specified is not a valid string: {0}", filePath);
            }
        }

        #endregion

        #region Shell-related Methods

        /// <summary>
        /// Get if this module is already saved
        /// </summary>
        /// <returns></returns>
        public override bool IsModuleAlreadySaved()
        {
            return !String.IsNullOrEmpty(ProjectData.ProjectFile);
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

        #region Module Initialize Methods

        protected override Type GetNavPaneType()
        {
            return typeof(NavigationPane);
        }

        protected override Type GetRibbonTabType()
        {
            return typeof(AlmeTro.Modules.Evdr0201.Screens.RibbonTab);
        }

        protected override Type GetStatusBarType()
        {
            return typeof(StatusBar);
        }

        protected override Type GetStartupScreenType(string configPath)
        {
            return string.IsNullOrEmpty(configPath) ? typeof(NewEvdr0201Screen) : typeof(InformationScreen);
        }

        protected override UserControl GetNavigationPaneInstance()
        {
            return ServiceLocator.Current.GetInstance<NavigationPane>();
        }

        protected override Microsoft.Windows.Controls.Ribbon.RibbonTab GetRibbonTabInstance()
        {
            return ServiceLocator.Current.GetInstance<AlmeTro.Modules.Evdr0201.Screens.RibbonTab>();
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
