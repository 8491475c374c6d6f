/*
 * Connects the shell's project lifecycle to the imported Efdr0201aProject through overrides of
 * OpenBaseViewModel. The protected overrides name the navigation pane, ribbon tab, status bar and
 * startup screen types, and either load the project from a file or create a new one. The public
 * overrides save the project, report whether it has a file and whether it has changed, and release
 * the project on close.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Controls;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure.ProjectManagement;
using AlmeTro.Modules.Efdr0201a.Screens;
using AlmeTro.Modules.Efdr0201a.Screens.Workspace;
using AlmeTro.Modules.Efdr0201a.XmlSerializer;
using DmcLib.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Modules.Efdr0201a
{
    /// <summary>
    /// Module's main model: lets the shell create, open, save and close EFDR-0201A projects
    /// </summary>
    [Export, Export(typeof(IOpenViewModel))]
    [HfModuleName(HfModuleName = "EFDR-0201A", HfHardwareType = "ExDR-0201A")]
    public class OpenViewModel : OpenBaseViewModel
    {
        /// <summary>
        /// Supplied by MEF import, and every override below reads or writes it, so composition must
        /// finish before any of them runs.
        /// </summary>
        [Import]
        public Efdr0201aProject ProjectData { get; set; }

        [ImportingConstructor]
        public OpenViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
        }

        /// <summary>
        /// Releases the project so that the module can be unloaded
        /// </summary>
        public override void CloseModule()
        {
            // Every project section and the file path are cleared, so IsModuleAlreadySaved returns
            // false afterwards, and saving to a new path must not follow, because that path reads
            // General.
            ProjectData.General = null;
            ProjectData.Control = null;
            ProjectData.J1939Data = null;
            ProjectData.Monitor = null;
            ProjectData.ProprietaryFaults = null;
            ProjectData.Security = null;
            ProjectData.ProjectFile = null;

            DmcObject.Log.Trace("EFDR-0201A Project successfully closed");
        }

        /// <summary>
        /// Saves the project
        /// </summary>
        /// <param name="filePath">The full path to save to.  If empty the project is saved to its current file</param>
        public override void SaveModule(object filePath)
        {
            // A null or non-string argument fails this test, so it is only logged and nothing is
            // written.
            if (filePath is string)
            {
                if (string.IsNullOrEmpty(filePath as string))
                {
                    // An empty path means saving again to the file the project already has.
                    ProjectData.SerializeToFile(ProjectData.ProjectFile);
                }
                else
                {
                    // The project name is set from the new file name before serializing, so it is
                    // stored in the file; for example "Truck1.xml" gives "Truck1".
                    ProjectData.General.Info.ProjectName = Path.GetFileNameWithoutExtension(filePath as string);
                    ProjectData.SerializeToFile(filePath.ToString());
                }
            }
            else
            {
                DmcObject.Log.Warn("Invalid file path type, path specified is not a valid string: {0}", filePath);
            }
        }

        public override bool IsModuleAlreadySaved()
        {
            // The project counts as saved once it has a non-empty file path, set either by loading
            // or by a save.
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
        /// A null or empty configuration path means a new project, which opens the new-project
        /// screen instead of InformationScreen.
        /// </summary>
        protected override Type GetStartupScreenType(string configPath)
        {
            return string.IsNullOrEmpty(configPath) ? typeof(NewEfdr0201aScreen) : typeof(InformationScreen);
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
