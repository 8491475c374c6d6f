/*
 * Overrides of OpenBaseViewModel that connect the EVDR-0201A project to the shell. They load or
 * create a project, choose the startup screen, and supply the navigation pane, ribbon tab and
 * status bar. They also save and close the project. All project state lives in the imported
 * Evdr0201aProject, which these methods read or change.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Controls;
using DmcLib.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure.ProjectManagement;
using AlmeTro.Modules.Evdr0201a.Screens.Workspace;
using AlmeTro.Modules.Evdr0201a.XmlSerializer;

namespace AlmeTro.Modules.Evdr0201a.Screens
{
    /// <summary>
    /// Registers the EVDR-0201A module with the shell: opens, creates, saves and closes its projects.
    /// </summary>
    [Export, Export(typeof(IOpenViewModel))]
    [HfModuleName(HfModuleName = "EVDR-0201A", HfHardwareType = "ExDR-0201A")]
    public class OpenEvdr0201aViewModel : OpenBaseViewModel
    {
        [Import]
        public Evdr0201aProject ProjectData { get; set; }

        [ImportingConstructor]
        public OpenEvdr0201aViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
        }

        public OpenEvdr0201aViewModel()
            : base(null)
        {
        }

        /// <summary>
        /// Clears each project section and the file path, so IsModuleAlreadySaved returns false
        /// afterwards.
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

            DmcObject.Log.Trace("EVDR-0201A Project successfully closed");
        }

        /// <summary>
        /// A null or non-string argument only logs a warning and saves nothing. An empty string
        /// saves to the current ProjectFile. A path such as Pump.xml also renames the project to
        /// Pump and becomes the ProjectFile before saving.
        /// </summary>
        public override void SaveModule(object filePath)
        {
            if (!(filePath is string))
            {
                DmcObject.Log.Warn("Invalid file path type, path specified is not a valid string: {0}", filePath);
            }
            else if (string.IsNullOrEmpty((string)filePath))
            {
                ProjectData.SerializeToFile(ProjectData.ProjectFile);
            }
            else
            {
                ProjectData.General.Info.ProjectName = Path.GetFileNameWithoutExtension((string)filePath);
                ProjectData.ProjectFile = (string)filePath;
                ProjectData.SerializeToFile(ProjectData.ProjectFile);
            }
        }

        public override bool IsModuleAlreadySaved()
        {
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

        protected override Type GetStartupScreenType(string configPath)
        {
            // No config path means a new project, so the new-project screen opens; otherwise the
            // information screen opens.
            return string.IsNullOrEmpty(configPath) ? typeof(NewEvdr0201aScreen) : typeof(InformationScreen);
        }

        protected override UserControl GetNavigationPaneInstance()
        {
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
    }
}
