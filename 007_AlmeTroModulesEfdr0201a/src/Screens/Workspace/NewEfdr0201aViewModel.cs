/*
 * Starts a new project from a chosen project type. The bound command receives the type and writes
 * that profile's default values into the control parameters of the shared ProjectData. It then
 * renames every monitor and control parameter from its SPN description and refreshes the project.
 * Finally it registers the shell views with their Prism regions, if that has not yet been done,
 * navigates the navigation, status and workspace regions, and selects the ribbon tab.
 * RegionManager must already be imported before the command runs.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Efdr0201a.Enums;
using AlmeTro.Modules.Efdr0201a.XmlSerializer;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using NLog;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    /// <summary>
    /// Exported to MEF so the container builds it and fills the imported RegionManager property.
    /// </summary>
    [Export]
	public class NewEfdr0201aViewModel : Efdr0201aWorkspaceBaseViewModel
	{
		private IRegionManager _RegionManager;

	    /// <summary>
	    /// Filled by MEF after the constructor has run, so it is null until composition completes;
	    /// OpenNewProject dereferences it without a check.
	    /// </summary>
	    [Import]
		public IRegionManager RegionManager
		{
			get { return _RegionManager; }
			private set { SetProperty(ref _RegionManager, value); }
		}

		#region --Command properties--

		/// <summary>
		/// Bound from the view; the command parameter carries the project type to open.
		/// </summary>
		public ICommand OpenNewProjectCommand { get; private set; }

		#endregion

		#region Constructors

		public NewEfdr0201aViewModel()
		{
			// The RelayCommand forwards its parameter straight to OpenNewProject; no can-execute
			// predicate is supplied.
			OpenNewProjectCommand = new RelayCommand(OpenNewProject);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// A parameter that is null or not an Efdr0201aProjectTypes skips the profile step, but
		/// renaming, refresh and navigation still run.
		/// </summary>
		private void OpenNewProject(object projectType)
		{
            // Set to a string of dashes before anything else, so it is changed even when the
            // switch below throws.
            DeviceInfo.FirmwareVersion = "-----------";
            if (projectType is Efdr0201aProjectTypes)
            {
                switch ((Efdr0201aProjectTypes)projectType)
                {
                    case Efdr0201aProjectTypes.Profile_1:
                       Profile_1();
                       break;
                    case Efdr0201aProjectTypes.Profile_2:
                       Profile_2();
                       break;
                    case Efdr0201aProjectTypes.Profile_3:
                       Profile_3();
                       break;
                    default:
                       // An enum value other than the three profiles throws here, after the
                       // firmware version is set but before any parameter is renamed or any
                       // navigation happens.
                       throw new ArgumentOutOfRangeException("projectType");
                }
            }

			// Each Spn is cast to the SPN enum, and its description string replaces the
			// parameter's Name; the Control list below is handled the same way.
			foreach (var parm in ProjectData.Monitor)
				parm.Name = ((SPN)parm.Spn).ToDescriptionString();

			foreach (var parm in ProjectData.Control)
				parm.Name = ((SPN)parm.Spn).ToDescriptionString();

            // Runs after the defaults and names are written, so the refresh works on the finished
            // values.
            ProjectData.ProjectRefresh();

			var infoScreen = ServiceLocator.Current.GetInstance<InformationScreen>();
		    // First throws InvalidOperationException if no region has the workspace region's name.
		    var infoRegion = RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString());
			// Registration runs only while the workspace region does not already hold the
			// information screen, so opening another new project does not register the same views
			// again.
			if (!infoRegion.Views.Contains(infoScreen))
			{
				RegionManager.RegisterViewWithRegion(PrismRegions.NavigationRegion.ToString(), typeof (NavigationPane));
				RegionManager.RegisterViewWithRegion(PrismRegions.RibbonRegion.ToString(), typeof (RibbonTab));
				RegionManager.RegisterViewWithRegion(PrismRegions.StatusRegion.ToString(), typeof (StatusBar));
				RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof (InformationScreen));
			}

			// Views are addressed by relative URIs matching their names; the ribbon region gets no
			// navigation request, and its tab is selected below instead.
			RegionManager.RequestNavigate(PrismRegions.NavigationRegion.ToString(), new Uri("NavigationPane", UriKind.Relative));
			RegionManager.RequestNavigate(PrismRegions.StatusRegion.ToString(), new Uri("StatusBar", UriKind.Relative));
			// The URI is the screen's Name with "Screen" appended; for example, a Name of
			// "Information" gives "InformationScreen".
			RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(string.Format("{0}Screen", infoScreen.Name), UriKind.Relative));

			// Selecting the resolved RibbonTab brings the main menu tab to the front; a null
			// result is skipped.
			var selectMainMenuTabService = ServiceLocator.Current.GetInstance<RibbonTab>();
            if (selectMainMenuTabService != null)
                selectMainMenuTabService.IsSelected = true;
		}

	    #region Profily

		/// <summary>
		/// Sets 22 defaults: SPNs 520408 to 520417 and 520420 to 520431. Each First throws
		/// InvalidOperationException if no control parameter has that SPN, and values already
		/// written stay changed. Parameters not listed keep their previous DefaultValue.
		/// </summary>
		private void Profile_1()
	    {
            ProjectData.Control.First(p => p.Spn == 520408).DefaultValue = 0;
            ProjectData.Control.First(p => p.Spn == 520409).DefaultValue = 1000;
            ProjectData.Control.First(p => p.Spn == 520410).DefaultValue = 3000;
            ProjectData.Control.First(p => p.Spn == 520411).DefaultValue = 4000;
            ProjectData.Control.First(p => p.Spn == 520412).DefaultValue = 6000;
            ProjectData.Control.First(p => p.Spn == 520413).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520414).DefaultValue = 1500;
            ProjectData.Control.First(p => p.Spn == 520415).DefaultValue = 800;
            ProjectData.Control.First(p => p.Spn == 520416).DefaultValue = 800;
            ProjectData.Control.First(p => p.Spn == 520417).DefaultValue = 200;
            ProjectData.Control.First(p => p.Spn == 520420).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520421).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520422).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520423).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520424).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520425).DefaultValue = 0;
            ProjectData.Control.First(p => p.Spn == 520426).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520427).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520428).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520429).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520430).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520431).DefaultValue = 10000;
       }

		/// <summary>
		/// Writes the same ten values as Profile_1 for 520408 to 520417. It then sets eight more
		/// (520405, 520406, 520505 to 520508, 520513, 520514), the same twelve values for 520420 to
		/// 520431, and 200 for 520418 and 520419, 32 in all.
		/// </summary>
		private void Profile_2()
	    {
            ProjectData.Control.First(p => p.Spn == 520408).DefaultValue = 0;
            ProjectData.Control.First(p => p.Spn == 520409).DefaultValue = 1000;
            ProjectData.Control.First(p => p.Spn == 520410).DefaultValue = 3000;
            ProjectData.Control.First(p => p.Spn == 520411).DefaultValue = 4000;
            ProjectData.Control.First(p => p.Spn == 520412).DefaultValue = 6000;
            ProjectData.Control.First(p => p.Spn == 520413).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520414).DefaultValue = 1500;
            ProjectData.Control.First(p => p.Spn == 520415).DefaultValue = 800;
            ProjectData.Control.First(p => p.Spn == 520416).DefaultValue = 800;
            ProjectData.Control.First(p => p.Spn == 520417).DefaultValue = 200;

            // The SPN order in this block is not ascending; each line looks up its own parameter,
            // so the order does not change the result.
            ProjectData.Control.First(p => p.Spn == 520514).DefaultValue = 4;
            ProjectData.Control.First(p => p.Spn == 520513).DefaultValue = 1800;
            ProjectData.Control.First(p => p.Spn == 520508).DefaultValue = 10;
            ProjectData.Control.First(p => p.Spn == 520507).DefaultValue = 60;
            ProjectData.Control.First(p => p.Spn == 520405).DefaultValue = 1200;
            ProjectData.Control.First(p => p.Spn == 520406).DefaultValue = 400;
            ProjectData.Control.First(p => p.Spn == 520505).DefaultValue = 1200;
            ProjectData.Control.First(p => p.Spn == 520506).DefaultValue = 600;

            ProjectData.Control.First(p => p.Spn == 520420).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520421).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520422).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520423).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520424).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520425).DefaultValue = 0;
            ProjectData.Control.First(p => p.Spn == 520426).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520427).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520428).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520429).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520430).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520431).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520418).DefaultValue = 200;
            ProjectData.Control.First(p => p.Spn == 520419).DefaultValue = 200;
	    }

        /// <summary>
        /// Like Profile_2, but it also sets 520300 to 5, gives 520514 the value 2 instead of 4, and
        /// leaves 520513 unset, for 32 values in all.
        /// </summary>
        private void Profile_3()
        {
            ProjectData.Control.First(p => p.Spn == 520300).DefaultValue = 5;
            ProjectData.Control.First(p => p.Spn == 520408).DefaultValue = 0;
            ProjectData.Control.First(p => p.Spn == 520409).DefaultValue = 1000;
            ProjectData.Control.First(p => p.Spn == 520410).DefaultValue = 3000;
            ProjectData.Control.First(p => p.Spn == 520411).DefaultValue = 4000;
            ProjectData.Control.First(p => p.Spn == 520412).DefaultValue = 6000;
            ProjectData.Control.First(p => p.Spn == 520413).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520414).DefaultValue = 1500;
            ProjectData.Control.First(p => p.Spn == 520415).DefaultValue = 800;
            ProjectData.Control.First(p => p.Spn == 520416).DefaultValue = 800;
            ProjectData.Control.First(p => p.Spn == 520417).DefaultValue = 200;

            // An unset 520513 keeps whatever DefaultValue it had before this profile ran.
            ProjectData.Control.First(p => p.Spn == 520514).DefaultValue = 2;
            ProjectData.Control.First(p => p.Spn == 520508).DefaultValue = 10;
            ProjectData.Control.First(p => p.Spn == 520507).DefaultValue = 60;
            ProjectData.Control.First(p => p.Spn == 520405).DefaultValue = 1200;
            ProjectData.Control.First(p => p.Spn == 520406).DefaultValue = 400;
            ProjectData.Control.First(p => p.Spn == 520505).DefaultValue = 1200;
            ProjectData.Control.First(p => p.Spn == 520506).DefaultValue = 600;
            ProjectData.Control.First(p => p.Spn == 520420).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520421).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520422).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520423).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520424).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520425).DefaultValue = 0;
            ProjectData.Control.First(p => p.Spn == 520426).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520427).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520428).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520429).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520430).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520431).DefaultValue = 10000;
            ProjectData.Control.First(p => p.Spn == 520418).DefaultValue = 200;
            ProjectData.Control.First(p => p.Spn == 520419).DefaultValue = 200;
        }

	    #endregion Profily

		#endregion
	}
}
