/*
 * Opens, creates, saves and closes an ECDR-0506A project, and is exported through MEF as an
 * IOpenViewModel. Loading a config file and creating a new project follow the same path: a loading
 * popup starts on its own STA thread, the diagram gallery and service-tool data are reset, the
 * imported project object is filled, and the diagram is drawn from it. CloseModule nulls the
 * sections of the imported project and service-tool objects in place rather than replacing the
 * objects. Saving writes to the stored ProjectFile, or to a new path that also renames the
 * project. The overrides supply the view types and instances for the navigation, ribbon, status
 * and workspace regions.
 */
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Windows.Controls.Ribbon;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.IO;
using System;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure.ProjectManagement;
using DmcLib.Logging;

namespace AlmeTro.Modules.Ecdr0506a.Screens
{
    [Export()]
    [Export(typeof(IOpenViewModel))]
    [HfModuleName(HfModuleName = "ECDR-0506A-001", HfHardwareType = "ExDR-0506A")]
    public class OpenEcdr0506aViewModel:OpenBaseViewModel
    {
        /// <summary>
        /// Backing field for the imported project; every load, save and close path acts on this one
        /// instance.
        /// </summary>
        XmlSerializer.Ecdr0506aProject _ProjectData;
        XmlSerializer.Ecdr0506aServiceTool _ServiceToolData;

        /// <summary>
        /// Set by MEF composition; the methods below use it without null checks, so they need the
        /// import to have been satisfied.
        /// </summary>
        [Import()]
        public XmlSerializer.Ecdr0506aProject ProjectData
        {
            get { return _ProjectData; }
            set { _ProjectData = value; }
        }

        [Import()]
        public XmlSerializer.Ecdr0506aServiceTool ServiceToolData
        {
            get { return _ServiceToolData; }
            set { _ServiceToolData = value; }
        }
 
        [ImportingConstructor()]
        public OpenEcdr0506aViewModel(IRegionManager regionManager)
            : base(regionManager)
        {

        }

        /// <summary>
        /// Not cached: each access asks the service locator again for RadDiagramViewModel.
        /// </summary>
        public RadDiagramViewModel DiagramContent
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
            }
        }

        /// <summary>
        /// Leaves both imported properties unset and passes a null region manager to the base; MEF
        /// builds through the importing constructor instead.
        /// </summary>
        public OpenEcdr0506aViewModel()
            : base(null)
        {

        }

        /// <summary>
        /// After this, ProjectFile is null, so IsModuleAlreadySaved returns false until a later
        /// load or Save As sets it again.
        /// </summary>
        public override void CloseModule()
        {
            //Clear Project Data
            ServiceToolData.DeleteServiceTool();
            ProjectData.General = null;
            ProjectData.Control = null;
            ProjectData.J1939Data = null;
            ProjectData.Monitor = null;
            ProjectData.ProprietaryFaults = null;
            ProjectData.Security = null;
            ProjectData.ProjectFile = null;
            DmcObject.Log.Trace("ECDR-0506a Project successfully closed");
        }

        /// <summary>
        /// The argument is typed object, so any non-string value, including null, is only logged as
        /// a warning and nothing is written.
        /// </summary>
        public override void SaveModule(object filePath)
        {
            if (filePath is string)
            {
                // The block count is refreshed before either branch serializes.
                DiagramContent.SetBlockCount();

                //Save File
                if (string.IsNullOrEmpty(filePath as string))
                {
                    // An empty string means save in place, and the description's file name comes
                    // from the current path, e.g. C:\p\a.xml gives a.xml.
                    ProjectData.Description.File = Path.GetFileName(ProjectData.ProjectFile);
                    ProjectData.SerializeToFile(ProjectData.ProjectFile);

                }
                else
                {
                    // A non-empty path acts as Save As: C:\p\pump.xml sets the project name to
                    // pump and makes this the ProjectFile that later in-place saves use.
                    ProjectData.General.Info.ProjectName = Path.GetFileNameWithoutExtension(filePath as string);
                    ProjectData.ProjectFile = filePath as string;
                    ProjectData.Description.File = Path.GetFileName(ProjectData.ProjectFile);
                    ProjectData.SerializeToFile(filePath.ToString());
                }
            }
            else
            {
                DmcObject.Log.Warn("Invalid file path type, path specified is not a valid string: {0}", filePath);
            }
        }

        /// <summary>
        /// A project counts as saved once it has a non-empty ProjectFile.
        /// </summary>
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

        /// <summary>
        /// The device fields on the InformationScreen's view model are set to dashes and its
        /// security key is cleared before the screen type is returned, so the screen starts with no
        /// device data.
        /// </summary>
        protected override Type GetStartupScreenType(string configPath)
        {
           var InfoScreen = ServiceLocator.Current.GetInstance<InformationScreen>();
           (InfoScreen.DataContext as InformationViewModel).DeviceInfo.FirmwareVersion = "---------";
           (InfoScreen.DataContext as InformationViewModel).DeviceInfo.BootloaderVersion = "---------";
           (InfoScreen.DataContext as InformationViewModel).DeviceInfo.ActiveDate = "---------";
           (InfoScreen.DataContext as InformationViewModel).DeviceInfo.ProductionID = "---------";
           (InfoScreen.DataContext as InformationViewModel).SecurityKey = "";
            return typeof(InformationScreen);
        }

        protected override System.Windows.Controls.UserControl GetNavigationPaneInstance()
        {
            return ServiceLocator.Current.GetInstance<NavigationPane>() as System.Windows.Controls.UserControl;
        }

        protected override Microsoft.Windows.Controls.Ribbon.RibbonTab GetRibbonTabInstance()
        {
            return ServiceLocator.Current.GetInstance<RibbonTab>();
        }

        /// <summary>
        /// Runs on the popup thread. Dispatcher.Run blocks here in a message loop so the window
        /// keeps drawing while the calling thread loads, and the callers stop this thread with
        /// Abort.
        /// </summary>
        private void popupStart()
        {
            LoadingPopup Loading = new LoadingPopup();
            Loading.Show();
            System.Windows.Threading.Dispatcher.Run();
        }

        protected override void LoadConfigFile(string configFilePath)
        {
            // A WPF window needs an STA thread, and IsBackground keeps this thread from holding
            // the process open.
            Thread newWindowThread = new Thread(new ThreadStart(popupStart));
            newWindowThread.SetApartmentState(ApartmentState.STA);
            newWindowThread.IsBackground = true;
            newWindowThread.Start();
            try
            {

            //Load Service Tool
            DiagramContent.RestoreGallery();
            ServiceToolData.CreateNewServiceTool();

            //Load Project
            ProjectData.DeserializeFromFile(configFilePath);
            // The load counts as successful only if deserialization set ProjectFile to the
            // requested path. Otherwise the partial data is cleared, the module is marked not open
            // and the popup is stopped; the finally block then aborts once more.
            if (ProjectData.ProjectFile != configFilePath)
            {
                CloseModule();
                IsModuleOpened = false;
                newWindowThread.Abort();
                return;
            }

            //Refresh Service Tool Device Info
            ServiceToolData.Description.Info = ProjectData.Description.Info;

            //Draw diagram
            DiagramContent.DrawDiagram();

            // The block count is taken after DrawDiagram here, while CreateNewProject takes it
            // before drawing.
            DiagramContent.SetBlockCount();

            DiagramContent.loadCommentBoxes();

            // The service tool's retain and monitor lists are replaced only when the project's
            // lists are non-null and non-empty; otherwise the service tool keeps its current
            // lists.
            if (ProjectData.RetainST != null && ProjectData.RetainST.Count>0)
                ServiceToolData.Retain = ProjectData.RetainST;

            if (ProjectData.MonitorST != null && ProjectData.MonitorST.Count>0)
                ServiceToolData.Monitor = ProjectData.MonitorST;
            }
            finally
            {
                // Runs on every exit from the try, including exceptions, so the popup window does
                // not stay up after a failed load.
                newWindowThread.Abort();
            }
        }

        /// <summary>
        /// Shows the same popup as a load, resets the gallery and service tool, builds default
        /// project data, draws it, and then puts the views on screen through OpenNewProject.
        /// </summary>
        protected override void CreateNewProject()
        {
            Thread newWindowThread = new Thread(new ThreadStart(popupStart));
            newWindowThread.SetApartmentState(ApartmentState.STA);
            newWindowThread.IsBackground = true;
            newWindowThread.Start();

            // create new service tool project
            DiagramContent.RestoreGallery();
            ServiceToolData.CreateNewServiceTool();

            // create new project
            ProjectData.CreateNewProject();
            DiagramContent.SetBlockCount();
            DiagramContent.DrawDiagram();
            OpenNewProject();
            newWindowThread.Abort();
        }

        /// <summary>
        /// Refreshes the project and restores the gallery again. When the workspace region does not
        /// hold the located InformationScreen instance, as after a close, it registers the four
        /// views with their regions. It then navigates each region and selects the ribbon tab.
        /// </summary>
        private void OpenNewProject()
        {
            ProjectData.ProjectRefresh();

            RadDiagramViewModel diagramScreen = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
            diagramScreen.RestoreGallery();

            // First throws InvalidOperationException if no region has the workspace name.
            if (!RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString()).Views.Contains(ServiceLocator.Current.GetInstance<InformationScreen>()))
            {
                // on clsoed project's all of above region are blank, must register view instance to screen.
                RegionManager.RegisterViewWithRegion(PrismRegions.NavigationRegion.ToString(), typeof(NavigationPane));
                RegionManager.RegisterViewWithRegion(PrismRegions.RibbonRegion.ToString(), typeof(RibbonTab));
                RegionManager.RegisterViewWithRegion(PrismRegions.StatusRegion.ToString(), typeof(StatusBar));
                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(InformationScreen));
            }

            // this is only to refresh the screen.
            RegionManager.RequestNavigate(PrismRegions.NavigationRegion.ToString(), new Uri("NavigationPane", UriKind.Relative));
            RegionManager.RequestNavigate(PrismRegions.StatusRegion.ToString(), new Uri("StatusBar", UriKind.Relative));
            // The target is the screen's Name plus "Screen", e.g. a Name of "Information" gives
            // "InformationScreen".
            RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(string.Format("{0}Screen", ServiceLocator.Current.GetInstance<InformationScreen>().Name), UriKind.Relative));

            // The ribbon is selected directly instead of through navigation.
            RibbonTab R = ServiceLocator.Current.GetInstance<RibbonTab>();

            if (R != null)
                R.IsSelected = true;
        }
    }
}
