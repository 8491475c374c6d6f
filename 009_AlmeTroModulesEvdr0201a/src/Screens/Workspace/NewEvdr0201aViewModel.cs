/*
 * Handles the New-project command. OpenNewProject applies the chosen project type's preset,
 * refreshes the project, registers the module's navigation, ribbon, status and workspace views
 * when the information screen is not yet in the workspace, navigates three regions and selects the
 * ribbon tab. ApplyProjectType writes its presets through ConfigureCoil, which spreads one
 * breakpoint per coil over three breakpoint parameters, and through SetParm, which finds each
 * parameter by SPN in ProjectData.Control. After a preset, each control parameter is renamed from
 * its SPN.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DmcLib.Wpf.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Evdr0201a.Enums;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    /// <summary>
    /// View model of the New screen: applies the chosen project type to the new project and opens the module's screens.
    /// </summary>
    [Export]
    public class NewEvdr0201aViewModel : Evdr0201aWorkspaceBaseViewModel
    {
        private IRegionManager _RegionManager;

        [Import]
        public IRegionManager RegionManager
        {
            get { return _RegionManager; }
            private set { SetProperty(ref _RegionManager, value); }
        }

        public ICommand OpenNewProjectCommand { get; private set; }

        public NewEvdr0201aViewModel()
        {
            OpenNewProjectCommand = new RelayCommand(OpenNewProject);
        }

        private void OpenNewProject(object projectType)
        {
            // A parameter that is not an Evdr0201aProjectTypes value, such as null, skips the
            // preset. The project is still refreshed and the screens are still opened.
            if (projectType is Evdr0201aProjectTypes)
            {
                ApplyProjectType((Evdr0201aProjectTypes)projectType);
            }

            ProjectData.ProjectRefresh();

            var informationScreen = ServiceLocator.Current.GetInstance<InformationScreen>();
            // First throws InvalidOperationException when no region is named WorkspaceRegion. The
            // four views are registered only when this resolved information screen is not already
            // among the workspace region's views.
            if (!RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString()).Views.Contains(informationScreen))
            {
                RegionManager.RegisterViewWithRegion(PrismRegions.NavigationRegion.ToString(), typeof(NavigationPane));
                RegionManager.RegisterViewWithRegion(PrismRegions.RibbonRegion.ToString(), typeof(RibbonTab));
                RegionManager.RegisterViewWithRegion(PrismRegions.StatusRegion.ToString(), typeof(StatusBar));
                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(InformationScreen));
            }
            RegionManager.RequestNavigate(PrismRegions.NavigationRegion.ToString(), new Uri("NavigationPane", UriKind.Relative));
            RegionManager.RequestNavigate(PrismRegions.StatusRegion.ToString(), new Uri("StatusBar", UriKind.Relative));
            // The workspace target is the screen's Name followed by "Screen". For example, a Name
            // of Information gives the relative URI InformationScreen.
            RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(String.Format("{0}Screen", informationScreen.Name), UriKind.Relative));

            var ribbonTab = ServiceLocator.Current.GetInstance<RibbonTab>();
            if (ribbonTab != null)
                ribbonTab.IsSelected = true;
        }

        /// <summary>
        /// Sets the input mode and the A and B coil curves of the chosen project type and names each parameter.
        /// </summary>
        public void ApplyProjectType(Evdr0201aProjectTypes projectType)
        {
            // Overwritten with a dash placeholder whenever any preset is applied, including just
            // before an unknown type throws.
            DeviceInfo.FirmwareVersion = @"-----------";

            // Each ConfigureCoil call lists the input mode, then signal min, start, breakpoint,
            // end and max, then current start, breakpoint and end. For example,
            // SingleOutputDualSlope gives coil A signals 500/2000/2500/8000/9500 with currents
            // 200, 700 and 1200, and sets every B parameter to zero, input mode included.
            switch (projectType)
            {
                case Evdr0201aProjectTypes.SingleOutputSingleSlope:
                    ConfigureCoil(false, 1, 500, 2000, 2000, 8000, 9500, 200, 200, 1200);
                    ConfigureCoil(true, 0, 0, 0, 0, 0, 0, 0, 0, 0);
                    break;
                case Evdr0201aProjectTypes.SingleOutputDualSlope:
                    ConfigureCoil(false, 1, 500, 2000, 2500, 8000, 9500, 200, 700, 1200);
                    ConfigureCoil(true, 0, 0, 0, 0, 0, 0, 0, 0, 0);
                    break;
                case Evdr0201aProjectTypes.DualOutputSingleSlope:
                    ConfigureCoil(false, 1, 5500, 5500, 5500, 8000, 9500, 200, 200, 1200);
                    ConfigureCoil(true, 1, 500, 2000, 2000, 4500, 4500, 1200, 1200, 200);
                    break;
                case Evdr0201aProjectTypes.DualOutputDualSlope:
                    ConfigureCoil(false, 1, 5500, 5500, 7300, 8000, 9500, 200, 700, 1200);
                    ConfigureCoil(true, 1, 500, 2000, 2700, 4500, 4500, 1200, 700, 200);
                    break;
                // Only the two-state types (6) and the three-state types (8) set
                // InputConfigurationMode. The other four types leave whatever value it already
                // holds, so a three-state setup followed by SingleOutputSingleSlope keeps 8.
                case Evdr0201aProjectTypes.TwoStateSingleOutput:
                    SetParm(SPN.InputConfigurationMode, 6);
                    ConfigureCoil(false, 1, 0, 0, 5000, 10000, 10000, 200, 200, 1200);
                    ConfigureCoil(true, 0, 0, 0, 0, 0, 0, 0, 0, 0);
                    break;
                case Evdr0201aProjectTypes.ThreeStateSingleOutput:
                    SetParm(SPN.InputConfigurationMode, 8);
                    ConfigureCoil(false, 1, 0, 0, 5000, 10000, 10000, 200, 600, 1200);
                    ConfigureCoil(true, 0, 0, 0, 0, 0, 0, 0, 0, 0);
                    break;
                case Evdr0201aProjectTypes.TwoStateDualOutput:
                    SetParm(SPN.InputConfigurationMode, 6);
                    ConfigureCoil(false, 1, 0, 0, 5000, 10000, 10000, 200, 200, 1200);
                    ConfigureCoil(true, 1, 0, 0, 5000, 10000, 10000, 1200, 1200, 200);
                    break;
                case Evdr0201aProjectTypes.ThreeStateDualOutput:
                    SetParm(SPN.InputConfigurationMode, 8);
                    ConfigureCoil(false, 1, 0, 0, 5000, 10000, 10000, 200, 600, 1200);
                    ConfigureCoil(true, 1, 0, 0, 5000, 10000, 10000, 1200, 600, 200);
                    break;
                default:
                    // An unknown enum value throws before any parameter is renamed. By then the
                    // firmware placeholder has already been written.
                    throw new ArgumentOutOfRangeException("projectType");
            }

            // Runs over every control parameter, including ones no preset touched, naming each
            // after its SPN's description string.
            foreach (var item in ProjectData.Control)
            {
                item.Name = ((SPN)item.Spn).ToDescriptionString();
            }
        }

        /// <summary>
        /// One breakpoint: breakpoints 2 and 3 follow breakpoint 1.
        /// </summary>
        private void ConfigureCoil(bool b, decimal inputMode, decimal signalMin, decimal signalStart, decimal signalBreakpoint,
            decimal signalEnd, decimal signalMax, decimal currentStart, decimal currentBreakpoint, decimal currentEnd)
        {
            // True selects the B coil's SPNs and false the A coil's.
            SetParm(b ? SPN.BInputMode : SPN.AInputMode, inputMode);
            SetParm(b ? SPN.BSignalMin : SPN.ASignalMin, signalMin);
            SetParm(b ? SPN.BSignalStart : SPN.ASignalStart, signalStart);
            SetParm(b ? SPN.BSignalBreakpoint1 : SPN.ASignalBreakpoint1, signalBreakpoint);
            // Breakpoints 2 and 3 take the same value as breakpoint 1. For example, signal 2500
            // and current 700 fill all three slots on both curves.
            SetParm(b ? SPN.BSignalBreakpoint2 : SPN.ASignalBreakpoint2, signalBreakpoint);
            SetParm(b ? SPN.BSignalBreakpoint3 : SPN.ASignalBreakpoint3, signalBreakpoint);
            SetParm(b ? SPN.BSignalEnd : SPN.ASignalEnd, signalEnd);
            SetParm(b ? SPN.BSignalMax : SPN.ASignalMax, signalMax);
            SetParm(b ? SPN.BCurrentStart : SPN.ACurrentStart, currentStart);
            SetParm(b ? SPN.BCurrentBreakpoint1 : SPN.ACurrentBreakpoint1, currentBreakpoint);
            SetParm(b ? SPN.BCurrentBreakpoint2 : SPN.ACurrentBreakpoint2, currentBreakpoint);
            SetParm(b ? SPN.BCurrentBreakpoint3 : SPN.ACurrentBreakpoint3, currentBreakpoint);
            SetParm(b ? SPN.BCurrentEnd : SPN.ACurrentEnd, currentEnd);
        }

        private void SetParm(SPN spn, decimal value)
        {
            // First throws InvalidOperationException when no control parameter has this SPN, which
            // stops a preset part-way through. If the SPN appears more than once, only the first
            // match is written.
            ProjectData.Control.First(p => p.Spn == (uint)spn).DefaultValue = value;
        }
    }
}
