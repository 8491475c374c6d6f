/*
 * Sets up a new project from a chosen project type and then opens the main screens. The command
 * passes its parameter to OpenNewProject. That method writes fixed default values into
 * ProjectData.Control entries by SPN and renames every entry. It then refreshes the project and
 * uses Prism regions to register and show the navigation, status and workspace views. The ACoil
 * helpers write SPNs 520207–520214, and the BCoil helpers write 520220 and 520225–520232, so each
 * switch case pairs one helper from each group. RegionManager must be injected before the command
 * runs, because OpenNewProject reads it with no null check.
 */
using System;
using System.Windows.Input;

using DmcLib.Wpf.Commands;

using AlmeTro.Infrastructure;
using AlmeTro.Modules.Evdr0201.Enums;

using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel.Composition;
using System.Linq;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    /// <summary>
    /// Exported through MEF without a creation policy argument, so the container decides whether
    /// callers share one instance.
    /// </summary>
    [Export]
    public class NewEvdr0201ViewModel : Evdr0201WorkspaceBaseViewModel
    {
        /// <summary>
        /// Backing field for the injected region manager; it stays null until MEF sets the import.
        /// </summary>
        private IRegionManager _RegionManager;

        /// <summary>
        /// Filled by MEF property injection after construction. The setter goes through the base's
        /// SetProperty, so the assignment also passes through whatever notification the base class
        /// raises.
        /// </summary>
        [Import]
        public IRegionManager RegionManager
        {
            get { return _RegionManager; }
            private set { SetProperty(ref _RegionManager, value); }
        }

        /// <summary>
        /// The view binds this command and passes the project type as the command parameter.
        /// </summary>
        public ICommand OpenNewProjectCommand { get; private set; }

        /// <summary>
        /// The command is created here, but the regions are only used later in OpenNewProject,
        /// after the RegionManager import has been filled.
        /// </summary>
        public NewEvdr0201ViewModel()
        {
            OpenNewProjectCommand = new RelayCommand(OpenNewProject);
        }

        /// <summary>
        /// Works in three stages in a fixed order: write defaults, rename and refresh the project
        /// data, then set up and navigate the regions. A parameter that is null or not an
        /// Evdr0201ProjectTypes skips only the first stage. Any First lookup that finds no entry
        /// with that SPN throws InvalidOperationException, and any values written before it stay
        /// changed.
        /// </summary>
        private void OpenNewProject(object projectType)
        {
            // The type test also rejects null, so such a call keeps the current defaults and
            // firmware text but still renames, refreshes and navigates.
            if (projectType is Evdr0201ProjectTypes)
            {
                // Overwritten on every typed call, including one that then throws in the default
                // branch.
                DeviceInfo.FirmwareVersion = @"-----------";

                // The two helpers in each case touch disjoint SPN sets, so their order within a
                // case does not change the result.
                switch ((Evdr0201ProjectTypes) projectType)
                {
                    case Evdr0201ProjectTypes.SingleOutputSingleSlope:
                        ConfigureACoilSs();
                        ConfigureBCoilOff();
                        break;

                    case Evdr0201ProjectTypes.SingleOutputDualSlope:
                        ConfigureACoilDs();
                        ConfigureBCoilOff();
                        break;

                    case Evdr0201ProjectTypes.DualOutputSingleSlope:
                        ConfigureACoilDoSs();
                        ConfigureBCoilSs();
                        break;

                    case Evdr0201ProjectTypes.DualOutputDualSlope:
                        ConfigureACoilDoDs();
                        ConfigureBCoilDs();
                        break;

                    // The four digital cases also set SPN 520196, to 6 for the two-state types and
                    // 8 for the three-state types. The ACoil and BCoil helpers never write that
                    // SPN, so this value survives them.
                    case Evdr0201ProjectTypes.TwoStateSingleOutput:
                        ProjectData.Control.First(p => p.Spn == 520196).DefaultValue = 6;
                        ConfigureACoilDigitalTwoState();
                        ConfigureBCoilOff();
                        break;

                    case Evdr0201ProjectTypes.ThreeStateSingleOutput:
                          ProjectData.Control.First(p => p.Spn == 520196).DefaultValue = 8;
                        ConfigureACoilDigitalThreeState();
                        ConfigureBCoilOff();
                        break;

                    case Evdr0201ProjectTypes.TwoStateDualOutput:
                        ProjectData.Control.First(p => p.Spn == 520196).DefaultValue = 6;
                        ConfigureACoilDigitalTwoState();
                        ConfigureBCoilDigitalTwoState();
                        break;

                    case Evdr0201ProjectTypes.ThreeStateDualOutput:
                        ProjectData.Control.First(p => p.Spn == 520196).DefaultValue = 8;
                        ConfigureACoilDigitalThreeState();
                        ConfigureBCoilDigitalThreeState();
                        break;

                    // An undefined enum value throws here, before any renaming or navigation. By
                    // this point the firmware version has already been overwritten.
                    default:
                        throw new ArgumentOutOfRangeException("projectType");
                }
            }


            // Runs for every entry, not just the ones written above. Each Spn is cast to the SPN
            // enum and its description string becomes the Name.
            foreach (var item in ProjectData.Control)
            {
                item.Name = ( (SPN) item.Spn ).ToDescriptionString();
            }

            // Called after both the defaults and the names are set, so the refresh sees the final
            // values.
            ProjectData.ProjectRefresh();

            // Resolved from the service locator, not injected. Only Name is read from it here, and
            // it is used for the duplicate check below.
            var informationScreen = ServiceLocator.Current.GetInstance<InformationScreen>();

            // First throws if no region is named after WorkspaceRegion. When the workspace already
            // holds this InformationScreen instance, the four view registrations are skipped, so a
            // second new project does not register the same view types again.
            if (!RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString()).Views.Contains(informationScreen))
            {
                // Registering a type with a region lets Prism create that view when the region is
                // shown. The ribbon view is registered here, but the ribbon region is never
                // navigated; it is shown by selecting the tab below.
                RegionManager.RegisterViewWithRegion(PrismRegions.NavigationRegion.ToString(), typeof (NavigationPane));
                
                RegionManager.RegisterViewWithRegion(PrismRegions.RibbonRegion.ToString(), typeof (RibbonTab));
                RegionManager.RegisterViewWithRegion(PrismRegions.StatusRegion.ToString(), typeof (StatusBar));
                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof (InformationScreen));
            }
            // Navigation runs on every call, whether or not the registrations above were skipped.
            RegionManager.RequestNavigate(PrismRegions.NavigationRegion.ToString(), new Uri("NavigationPane", UriKind.Relative));
            
            RegionManager.RequestNavigate(PrismRegions.StatusRegion.ToString(), new Uri("StatusBar", UriKind.Relative));
            // The URI is built from the screen's Name. For example, a Name of "Information" would
            // produce the relative URI "InformationScreen".
            RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(String.Format("{0}Screen", informationScreen.Name), UriKind.Relative));

            // Resolved again from the locator and null-checked. Setting IsSelected brings the
            // ribbon tab to the front after navigation.
            var ribbonTab = ServiceLocator.Current.GetInstance<RibbonTab>();
            if (ribbonTab != null)
                ribbonTab.IsSelected = true;
        }

        /// <summary>
        /// Single-output, single-slope values for the A group. It differs from ConfigureACoilDs
        /// only in SPN 520210 (2000 here, 2500 there) and SPN 520213 (200 here, 700 there).
        /// </summary>
        private void ConfigureACoilSs()
        {
            //PWM Freq
            ProjectData.Control.First(p => p.Spn == 520207).DefaultValue = 500;
            //PWM Dur high
            ProjectData.Control.First(p => p.Spn == 520209).DefaultValue = 2000;
            //PWM Dur low
            ProjectData.Control.First(p => p.Spn == 520210).DefaultValue = 2000;
            //PeakPhaseCurrent
            ProjectData.Control.First(p => p.Spn == 520211).DefaultValue = 8000;
            //HoldPhaseCurrent
            ProjectData.Control.First(p => p.Spn == 520208).DefaultValue = 9500;
            //Analog Threshold
            ProjectData.Control.First(p => p.Spn == 520212).DefaultValue = 200;
            //Digital Threshold
            ProjectData.Control.First(p => p.Spn == 520213).DefaultValue = 200;
            //PWM Duty
            ProjectData.Control.First(p => p.Spn == 520214).DefaultValue = 1200;
        }

        /// <summary>
        /// Dual-slope variant of ConfigureACoilSs. The other six values are the same as in
        /// ConfigureACoilSs.
        /// </summary>
        private void ConfigureACoilDs()
        {
            //PWM Freq
            ProjectData.Control.First(p => p.Spn == 520207).DefaultValue = 500;
            //PWM Dur high
            ProjectData.Control.First(p => p.Spn == 520209).DefaultValue = 2000;
            //PWM Dur low
            ProjectData.Control.First(p => p.Spn == 520210).DefaultValue = 2500;
            //PeakPhaseCurrent
            ProjectData.Control.First(p => p.Spn == 520211).DefaultValue = 8000;
            //HoldPhaseCurrent
            ProjectData.Control.First(p => p.Spn == 520208).DefaultValue = 9500;
            //Analog Threshold
            ProjectData.Control.First(p => p.Spn == 520212).DefaultValue = 200;
            //Digital Threshold
            ProjectData.Control.First(p => p.Spn == 520213).DefaultValue = 700;
            //PWM Duty
            ProjectData.Control.First(p => p.Spn == 520214).DefaultValue = 1200;
        }

        /// <summary>
        /// A-group values for the dual-output, single-slope case. The first three SPNs are all
        /// 5500, compared with 500/2000/2000 in the single-output helpers.
        /// </summary>
        private void ConfigureACoilDoSs()
        {
            //PWM Freq
            ProjectData.Control.First(p => p.Spn == 520207).DefaultValue = 5500;
            //PWM Dur high
            ProjectData.Control.First(p => p.Spn == 520209).DefaultValue = 5500;
            //PWM Dur low
            ProjectData.Control.First(p => p.Spn == 520210).DefaultValue = 5500;
            //PeakPhaseCurrent
            ProjectData.Control.First(p => p.Spn == 520211).DefaultValue = 8000;
            //HoldPhaseCurrent
            ProjectData.Control.First(p => p.Spn == 520208).DefaultValue = 9500;
            //Analog Threshold
            ProjectData.Control.First(p => p.Spn == 520212).DefaultValue = 200;
            //Digital Threshold
            ProjectData.Control.First(p => p.Spn == 520213).DefaultValue = 200;
            //PWM Duty
            ProjectData.Control.First(p => p.Spn == 520214).DefaultValue = 1200;
        }

        /// <summary>
        /// Dual-output, dual-slope A-group values. Compared with ConfigureACoilDoSs, SPN 520210
        /// goes from 5500 to 7300 and SPN 520213 from 200 to 700.
        /// </summary>
        private void ConfigureACoilDoDs()
        {
            //PWM Freq
            ProjectData.Control.First(p => p.Spn == 520207).DefaultValue = 5500;
            //PWM Dur high
            ProjectData.Control.First(p => p.Spn == 520209).DefaultValue = 5500;
            //PWM Dur low
            ProjectData.Control.First(p => p.Spn == 520210).DefaultValue = 7300;
            //PeakPhaseCurrent
            ProjectData.Control.First(p => p.Spn == 520211).DefaultValue = 8000;
            //HoldPhaseCurrent
            ProjectData.Control.First(p => p.Spn == 520208).DefaultValue = 9500;
            //Analog Threshold
            ProjectData.Control.First(p => p.Spn == 520212).DefaultValue = 200;
            //Digital Threshold
            ProjectData.Control.First(p => p.Spn == 520213).DefaultValue = 700;
            //PWM Duty
            ProjectData.Control.First(p => p.Spn == 520214).DefaultValue = 1200;
        }

        /// <summary>
        /// Sets all nine B-group SPNs to zero, including 520220. The active B helpers set 520220 to
        /// 1 instead.
        /// </summary>
        private void ConfigureBCoilOff()
        {
            //B COILptnc4
            ProjectData.Control.First(p => p.Spn == 520220).DefaultValue = 0;
            //PWM_Dur_High
            ProjectData.Control.First(p => p.Spn == 520225).DefaultValue = 0;
            //PeakCurrent
            ProjectData.Control.First(p => p.Spn == 520227).DefaultValue = 0;
            //PWM_Dur_Low
            ProjectData.Control.First(p => p.Spn == 520228).DefaultValue = 0;
            //HoldCurrent
            ProjectData.Control.First(p => p.Spn == 520229).DefaultValue = 0;
            //AnalogThreshold
            ProjectData.Control.First(p => p.Spn == 520226).DefaultValue = 0;
            //DigitalThreshold
            ProjectData.Control.First(p => p.Spn == 520230).DefaultValue = 0;
            //PWM_Dur
            ProjectData.Control.First(p => p.Spn == 520231).DefaultValue = 0;
            //PWM_Freq
            ProjectData.Control.First(p => p.Spn == 520232).DefaultValue = 0;
        }

        /// <summary>
        /// Paired with ConfigureACoilDoSs. Compared with ConfigureBCoilDs, it differs only in SPN
        /// 520228 (2000 here, 2700 there) and SPN 520231 (1200 here, 700 there).
        /// </summary>
        private void ConfigureBCoilSs()
        {
            //B COILptnc4
            ProjectData.Control.First(p => p.Spn == 520220).DefaultValue = 1;
            //PWM_Dur_High
            ProjectData.Control.First(p => p.Spn == 520225).DefaultValue = 500;
            //PeakCurrent
            ProjectData.Control.First(p => p.Spn == 520227).DefaultValue = 2000;
            //PWM_Dur_Low
            ProjectData.Control.First(p => p.Spn == 520228).DefaultValue = 2000;
            //HoldCurrent
            ProjectData.Control.First(p => p.Spn == 520229).DefaultValue = 4500;
            //AnalogThreshold
            ProjectData.Control.First(p => p.Spn == 520226).DefaultValue = 4500;
            //DigitalThreshold
            ProjectData.Control.First(p => p.Spn == 520230).DefaultValue = 1200;
            //PWM_Dur
            ProjectData.Control.First(p => p.Spn == 520231).DefaultValue = 1200;
            //PWM_Freq
            ProjectData.Control.First(p => p.Spn == 520232).DefaultValue = 200;
            
        }

        /// <summary>
        /// Paired with ConfigureACoilDoDs in the dual-output, dual-slope case. The other seven
        /// values match ConfigureBCoilSs.
        /// </summary>
        private void ConfigureBCoilDs()
        {
            //B COILptnc4
            ProjectData.Control.First(p => p.Spn == 520220).DefaultValue = 1;
            //PWM_Dur_High
            ProjectData.Control.First(p => p.Spn == 520225).DefaultValue = 500;
            //PeakCurrent
            ProjectData.Control.First(p => p.Spn == 520227).DefaultValue = 2000;
            //PWM_Dur_Low
            ProjectData.Control.First(p => p.Spn == 520228).DefaultValue = 2700;
            //HoldCurrent
            ProjectData.Control.First(p => p.Spn == 520229).DefaultValue = 4500;
            //AnalogThreshold
            ProjectData.Control.First(p => p.Spn == 520226).DefaultValue = 4500;
            //DigitalThreshold
            ProjectData.Control.First(p => p.Spn == 520230).DefaultValue = 1200;
            //PWM_Dur
            ProjectData.Control.First(p => p.Spn == 520231).DefaultValue = 700;
            //PWM_Freq
            ProjectData.Control.First(p => p.Spn == 520232).DefaultValue = 200;
        }

        /// <summary>
        /// The first two A-group SPNs are zero here, unlike in the slope-based helpers.
        /// </summary>
        private void ConfigureACoilDigitalTwoState()
        {
            //PWM freq
            ProjectData.Control.First(p => p.Spn == 520207).DefaultValue = 0;
            //PWM_Dur_High
            ProjectData.Control.First(p => p.Spn == 520209).DefaultValue = 0;
            // From here down the values are 5000/10000/10000/200/200/1200. The three-state helper
            // changes only SPN 520213, from 200 to 600.
            ProjectData.Control.First(p => p.Spn == 520210).DefaultValue = 5000;
            ProjectData.Control.First(p => p.Spn == 520211).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520208).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520212).DefaultValue = 200;
            ProjectData.Control.First(p => p.Spn == 520213).DefaultValue = 200;
            ProjectData.Control.First(p => p.Spn == 520214).DefaultValue = 1200;
        }

        /// <summary>
        /// Same as ConfigureACoilDigitalTwoState except that SPN 520213 is 600 instead of 200.
        /// </summary>
        private void ConfigureACoilDigitalThreeState()
        {
         //PWM_Freq A
            ProjectData.Control.First(p => p.Spn == 520207).DefaultValue = 0;
            //PWM_Dur_High
            ProjectData.Control.First(p => p.Spn == 520209).DefaultValue = 0;
            ProjectData.Control.First(p => p.Spn == 520210).DefaultValue = 5000;
            ProjectData.Control.First(p => p.Spn == 520211).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520208).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520212).DefaultValue = 200;
            ProjectData.Control.First(p => p.Spn == 520213).DefaultValue = 600;
            ProjectData.Control.First(p => p.Spn == 520214).DefaultValue = 1200;
        }

        /// <summary>
        /// Used for the two-state dual-output case. It zeroes 520225 and 520227 and keeps 520220 at
        /// 1. Only SPN 520231 differs from the three-state version (1200 here, 600 there).
        /// </summary>
        private void ConfigureBCoilDigitalTwoState()
        {
            //B COILptnc4
            ProjectData.Control.First(p => p.Spn == 520220).DefaultValue = 1;
            //PWM_Dur_High
            ProjectData.Control.First(p => p.Spn == 520225).DefaultValue = 0;
            //PeakCurrent
            ProjectData.Control.First(p => p.Spn == 520227).DefaultValue = 0;
            //PWM_Dur_Low
            ProjectData.Control.First(p => p.Spn == 520228).DefaultValue = 5000;
            //HoldCurrent
            ProjectData.Control.First(p => p.Spn == 520229).DefaultValue = 10000;
            //AnalogThreshold
            ProjectData.Control.First(p => p.Spn == 520226).DefaultValue = 10000;
            //DigitalThreshold
            ProjectData.Control.First(p => p.Spn == 520230).DefaultValue = 1200;
            //PWM_Dur
            ProjectData.Control.First(p => p.Spn == 520231).DefaultValue = 1200;
            //PWM_Freq
            ProjectData.Control.First(p => p.Spn == 520232).DefaultValue = 200;
        }


        /// <summary>
        /// Three-state B-group values, paired with ConfigureACoilDigitalThreeState in the
        /// three-state dual-output case.
        /// </summary>
        private void ConfigureBCoilDigitalThreeState()
        {
            //B COILptnc4
            ProjectData.Control.First(p => p.Spn == 520220).DefaultValue = 1;
            //PWM_Dur_High
            ProjectData.Control.First(p => p.Spn == 520225).DefaultValue = 0;
            //PeakCurrent
            ProjectData.Control.First(p => p.Spn == 520227).DefaultValue = 0;
            //PWM_Dur_Low
            ProjectData.Control.First(p => p.Spn == 520228).DefaultValue = 5000;
            //HoldCurrent
            ProjectData.Control.First(p => p.Spn == 520229).DefaultValue = 10000;
            //AnalogThreshold
            ProjectData.Control.First(p => p.Spn == 520226).DefaultValue = 10000;
            //DigitalThreshold
            ProjectData.Control.First(p => p.Spn == 520230).DefaultValue = 1200;
            //PWM_Dur
            ProjectData.Control.First(p => p.Spn == 520231).DefaultValue = 600;
            //PWM_Freq
            ProjectData.Control.First(p => p.Spn == 520232).DefaultValue = 200;

        }
    }
}
