/*
 * Connects the MITEZA-x hardware module to the shared open, save and close workflow of its base
 * view model. It exposes the project data that MEF imports, resolves the transmit and receive
 * configurations from the service locator on each access, and gives the base class the screen
 * types and instances it needs for the navigation pane, ribbon tab, status bar and startup screen.
 * Loading a config file or creating a new project fills ProjectData first, then rebuilds the
 * transmit and receive bits, in that order. Saving writes ProjectData to its current file or to a
 * new path, and closing clears every section of it.
 */
using AlmeTro.Modules.MITEZA.XmlSerializer;
using System.ComponentModel.Composition;
using DmcLib.Logging;
using AlmeTro.Infrastructure.ProjectManagement;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using System;
using Microsoft.Windows.Controls.Ribbon;

namespace AlmeTro.Infrastructure.ModuleRequirements {
    [HfModuleName(HfModuleName = "MITEZA-x", HfHardwareType = "MITEZA-x")]
    [Export(typeof(IOpenViewModel))]
    [Export]
    public class OpenViewModel : OpenBaseViewModel {

        /// <summary>
        /// Set by the MEF import after construction, and every module method reads it without a
        /// check, so the import must be done before any of them runs.
        /// </summary>
        private MITEZAProject _projectData;                
        [Import()]
        public MITEZAProject ProjectData { get { return _projectData; } set { _projectData = value; } }

        [ImportingConstructor]
        public OpenViewModel(IRegionManager regionManager)
            : base(regionManager) {
        }
        /// <summary>
        /// Gets the transmit properties.
        /// </summary>
        /// <value>
        /// The transmit properties.
        /// </value>
        public Modules.MITEZA.Screens.Workspace.TransmitConfiguration TransmitProperties {
            // A new lookup runs on every get, so whether the caller receives the same object each
            // time depends on how the container registers it.
            get {
                return ServiceLocator.Current.GetInstance<Modules.MITEZA.Screens.Workspace.TransmitConfiguration>();
            }
        }

        /// <summary>
        /// Gets the receive properties.
        /// </summary>
        /// <value>
        /// The receive properties.
        /// </value>
        public Modules.MITEZA.Screens.Workspace.ReceiveConfiguration ReceiveProperties {
            get {
                return ServiceLocator.Current.GetInstance<Modules.MITEZA.Screens.Workspace.ReceiveConfiguration>();
            }
        }

        public OpenViewModel()
            : base(null) {
        }

        /// <summary>
        /// ProjectFile is cleared as well, so IsModuleAlreadySaved returns false until the project
        /// is loaded or saved again.
        /// </summary>
        public override void CloseModule() {
            ProjectData.General = null;
            ProjectData.Transmit = null;
            ProjectData.Receive = null;
            ProjectData.Buttons = null; 
            
            ProjectData.TransmitMessage = null;
            ProjectData.ReceiveMessage = null;
            ProjectData.CustomLED = null;
            ProjectData.Security = null;
            ProjectData.ProjectFile = null;

            DmcObject.Log.Trace("MITEZA Project successfully closed");
        }

        public override void SaveModule(object filePath) {
            // A null argument is not a string, so it falls through to the warning branch along
            // with other non-string values.
            if (filePath is string) {
                // An empty string saves to the current ProjectFile and leaves the project name
                // unchanged.
                if (String.IsNullOrEmpty(filePath as string)) {
                    ProjectData.SerializeToFile(ProjectData.ProjectFile);
                } else {
                    // The project is renamed after the target file, so saving to "C:\p\Door.xml"
                    // sets the name to "Door".
                    ProjectData.General.Info.ProjectName = System.IO.Path.GetFileNameWithoutExtension(filePath as string);
                    ProjectData.SerializeToFile(filePath.ToString());
                }
            } else {
                DmcObject.Log.Warn("Invalid file path type, path specified is not a valid string: {0}", filePath);
            }
        }

        public override bool IsModuleAlreadySaved() {
            // This only means that a file path is known; unsaved edits are reported separately by
            // ProjectChanged.
            var saved = (!String.IsNullOrEmpty(ProjectData.ProjectFile));
            return saved;
        }

        public override bool ProjectChanged() {
            return ProjectData.ProjectChanged;
        }

        public override string CommunicationType() {
            return "CAN Communication";
        }

        protected override Type GetNavPaneType() {
            return typeof(Modules.MITEZA.Screens.NavigationPane);
        }

        protected override Type GetRibbonTabType() {
            return typeof(Modules.MITEZA.Screens.RibbonTab);
        }

        protected override Type GetStatusBarType() {
            return typeof(Modules.MITEZA.Screens.StatusBar);
        }

        protected override Type GetStartupScreenType(string configPath) {
            // A null or empty path means a new project, which starts on NewMITEZAScreen; a given
            // path opens InformationScreen.
            return (String.IsNullOrEmpty(configPath)) ? typeof(Modules.MITEZA.Screens.Workspace.NewMITEZAScreen) : typeof(Modules.MITEZA.Screens.Workspace.InformationScreen);
        }

        protected override System.Windows.Controls.UserControl GetNavigationPaneInstance() {
            return ServiceLocator.Current.GetInstance<Modules.MITEZA.Screens.NavigationPane>();
        }

        protected override RibbonTab GetRibbonTabInstance() {
            return ServiceLocator.Current.GetInstance<Modules.MITEZA.Screens.RibbonTab>();
        }

        protected override void LoadConfigFile(string configFilePath) {
            // The project must be deserialized before the switch bits are loaded, so the
            // configurations read the new data.
            ProjectData.DeserializeFromFile(configFilePath);
            TransmitProperties.LoadSwitchBits();
            ReceiveProperties.LoadSwitchBits();
        }

        protected override void CreateNewProject() {
            ProjectData.CreateNewProject();
            TransmitProperties.InitializeBits();
            ReceiveProperties.InitializeBits();
        }

    }

}
