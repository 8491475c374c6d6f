/*
 * Base view model that opens and closes one module's project inside the shell's Prism regions.
 * OpenModuleCommand runs OpenModule with the command parameter as the configuration path.
 * OpenModule clears the previous module's views, loads that file or creates a new project,
 * registers and navigates the navigation, ribbon, status and workspace views the subclass
 * supplies, and then raises ProjectOpened. TryCloseModule offers to save changes, strips the
 * regions back to the shared ribbon tabs and the intro screen, and calls CloseModule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DmcLib.Events;
using DmcLib.Logging;
using DmcLib.Wpf.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Win32;
using Microsoft.Windows.Controls.Ribbon;

namespace AlmeTro.Infrastructure.ModuleRequirements
{
    /// <summary>
    /// Base Class intended to manage UI and House Configuration operations common to all Garsalix Modules
    /// </summary>
    public abstract class OpenBaseViewModel : NotifyPropertyChanged, IOpenViewModel
    {
        /// <summary>
        /// Set true at the start of OpenModule and cleared by TryCloseModule; LoadConfigFile may
        /// clear it to abort an open.
        /// </summary>
        protected bool IsModuleOpened = false;
        private IRegionManager _RegionManager;

        /// <summary>
        /// Raised only at the end of OpenModule, after workspace navigation is requested; an open
        /// aborted by LoadConfigFile does not raise it.
        /// </summary>
        public event EventHandler ProjectOpened;

        public IRegionManager RegionManager
        {
            get
            {
                return _RegionManager;
            }
            private set
            {
                SetProperty(ref _RegionManager, value);
            }
        }

        public ICommand OpenModuleCommand { get; private set; }
        public ICommand SaveModuleCommand { get; private set; }
        
        protected OpenBaseViewModel(IRegionManager regionManager)
        {
            // The command parameter arrives as an object; a non-string or empty value makes
            // OpenModule create a new project instead of loading a file.
            OpenModuleCommand = new RelayCommand(OpenModule);

            RegionManager = regionManager;
        }

        private void OpenModule(object configFilePath)
        {
            // Opening while a module is already open calls the subclass's CloseModule directly,
            // without the save prompt that TryCloseModule shows.
            if (IsModuleOpened)
            {
                CloseModule();
            }

            IsModuleOpened = true;
            
            string communicatoinTab = CommunicationType();

            // Views in the selector and tools regions are left untouched.
            IList<string> readOnlyRegions = new List<string> {PrismRegions.SelectorRegion.ToString(), PrismRegions.ToolsRegion.ToString()};
            foreach (IRegion reg in RegionManager.Regions)
            {
                if (!readOnlyRegions.Contains(reg.Name))
                {
                    // ToList takes a snapshot, so views can be removed from the region while the
                    // loop runs.
                    foreach (object view in reg.Views.ToList())
                    {

                        // The empty branch keeps the workspace Intro user control. Any other view
                        // is removed unless it is a ribbon tab headed Home, Tools or the name
                        // CommunicationType returns. For example, when that name is "CAN
                        // Communication", the CAN tab stays and a "MODBUS Communication" tab is
                        // removed.
                        if ((reg.Name == PrismRegions.WorkspaceRegion.ToString() && view is UserControl && (view as UserControl).Name == "Intro"));
                        else if (!(view is RibbonTab) ||
                            (((view as RibbonTab).Header.ToString() != "Home") &&
                            ((view as RibbonTab).Header.ToString() != "Tools") &&
                            ((view as RibbonTab).Header.ToString() != communicatoinTab)))
                        {
                            reg.Remove(view);
                        }
                    }
                }
            }
            Type navType = GetNavPaneType();
            IRegion navReg = RegionManager.Regions.First(r => r.Name == PrismRegions.NavigationRegion.ToString());

            Type ribType = GetRibbonTabType();

            Type wsType = GetStartupScreenType(configFilePath as string);

            Type statType = GetStatusBarType();
            RibbonTab tmpRibTab;
            if (configFilePath is string && !string.IsNullOrEmpty(configFilePath as string))
            {
                LoadConfigFile(configFilePath as string);
                // A module that could not open the file (its password prompt cancelled) opens none.
                if (!IsModuleOpened)
                    return;

                // The module's views are registered only when its navigation pane is not already
                // in the navigation region, so reopening does not register the same view types
                // twice.
                if (!navReg.Views.Contains(GetNavigationPaneInstance()))
                {
                    RegionManager.RegisterViewWithRegion(PrismRegions.NavigationRegion.ToString(), navType);

                    RegionManager.RegisterViewWithRegion(PrismRegions.RibbonRegion.ToString(), ribType);

                    RegionManager.RegisterViewWithRegion(PrismRegions.StatusRegion.ToString(), statType);

                    RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), wsType);
                }

                RegionManager.RequestNavigate(PrismRegions.NavigationRegion.ToString(), new Uri(navType.Name, UriKind.Relative));
                RegionManager.RequestNavigate(PrismRegions.StatusRegion.ToString(), new Uri(statType.Name, UriKind.Relative));

                tmpRibTab = GetRibbonTabInstance();
                if (tmpRibTab != null)
                    tmpRibTab.IsSelected = true;
            }
            else
            {
                CreateNewProject();
            }

            // On the new-project path the block above did not run, so the workspace view type is
            // registered here unless the navigation pane is already present.
            if (!navReg.Views.Contains(GetNavigationPaneInstance()))
            {
                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), wsType);
            }

            // Each region is navigated by the view type's class name as a relative URI, matching
            // the names used for the navigation and status regions above.
            RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(wsType.Name, UriKind.Relative));
            
            EventHelper.FireEvent(this, ProjectOpened);
        }

        public bool TryCloseModule()
        {
            // Returns false and leaves the module open when the user cancels or when a chosen save
            // leaves the project still changed; in every other case it clears the regions and
            // returns true.
            if (ProjectChanged())
            {
                MessageBoxResult saveSelection =
                    MessageBox.Show("Save changes to project before exiting?", "Save Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                if (saveSelection == MessageBoxResult.Cancel)
                    return false;
                if (saveSelection == MessageBoxResult.Yes) 
                {
                    // An already saved project goes to SaveModule with an empty path; otherwise
                    // SaveAs asks the user for a file name.
                    if(IsModuleAlreadySaved())
                        SaveModule(string.Empty);
                    else
                        SaveAs();
                    if (ProjectChanged())   // the save dialog was cancelled: the project stays open
                        return false;
                }
            }

            IRegion navReg = RegionManager.Regions.First(r => r.Name == PrismRegions.NavigationRegion.ToString());
            IRegion ribReg = RegionManager.Regions.First(r => r.Name == PrismRegions.RibbonRegion.ToString());
            IRegion workspaceReg = RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString());
            IRegion statReg = RegionManager.Regions.First(r => r.Name == PrismRegions.StatusRegion.ToString());

            //Ribbon First so that the controls are always selected and decorations look right
            foreach (object reg in ribReg.Views.ToList())
            {
                object rt = reg;

                if (rt is RibbonTab)
                {
                    var status = (rt as RibbonTab).Header.ToString();

                    // Home, Tools and both communication tabs stay; Tools is selected so that a
                    // tab remains active once the module's own tabs are gone.
                    if (!status.Equals("Home") &&
                        !status.Equals("Tools") &&
                        !status.Equals("CAN Communication") &&
                        !status.Equals("MODBUS Communication"))
                    {
                        ribReg.Remove(rt);
                    }
                    else if (status.Equals("Tools"))
                    {
                        (rt as RibbonTab).IsSelected = true;
                    }
                }
            }

            // The navigation region, and the status region after it, are emptied completely.
            foreach (object reg in navReg.Views.ToList())
            {
                object view = reg;

                navReg.Remove(view);
            }

            foreach (object reg in workspaceReg.Views.ToList())
            {
                object view = reg;

                bool isViewIntroScreen = false;
                if (view is UserControl)
                {
                    UserControl uc = view as UserControl;
                    if (uc.Name == "Intro")
                        isViewIntroScreen = true;
                }
                // The intro screen is kept, and the workspace is navigated to IntroScreen so it
                // becomes the active view again.
                if(!isViewIntroScreen)
                    workspaceReg.Remove(view);
                else
                    RegionManager.RequestNavigate(workspaceReg.Name, new Uri("IntroScreen", UriKind.Relative));
            }

            foreach (object reg in statReg.Views.ToList())
            {
                object view = reg;

                statReg.Remove(view);
            }

            // Cleared before CloseModule runs, so a subclass that reads IsModuleOpened there finds
            // false.
            IsModuleOpened = false;
            CloseModule();
            return true;
        }

        public abstract void CloseModule();
        public abstract void SaveModule(object filePath);
        public abstract bool IsModuleAlreadySaved();

        protected void SaveAs()
        {
            // Only .icf files are saved. An empty file name means the dialog was cancelled and is
            // only traced. Any other extension is refused with a message. The extension check
            // ignores case, so Project.ICF is accepted.
            var saveFileDialog = new SaveFileDialog { Filter = "GarsaLix Impulse Configuration File(*.icf)|*.icf" };
            saveFileDialog.ShowDialog();

            if (String.IsNullOrEmpty(saveFileDialog.FileName))
            {
                DmcObject.Log.Trace("Save canceled, cannot save to _.icf");
            }
            else if (!saveFileDialog.FileName.EndsWith(".icf", StringComparison.CurrentCultureIgnoreCase))
            {
                DmcObject.Log.Trace("Save canceled, incorrect file extension");
                MessageBox.Show("Invalid file selected.", String.Empty, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                SaveModule(saveFileDialog.FileName);
                DmcObject.Log.Trace("Project saved as {0}", saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// ProjectChanged reports unsaved edits; TryCloseModule checks it both before and after
        /// saving.
        /// </summary>
        public abstract bool ProjectChanged();
        /// <summary>
        /// CommunicationType gives the header of the communication ribbon tab that OpenModule
        /// keeps.
        /// </summary>
        public abstract string CommunicationType();

        /// <summary>
        /// These supply the module's view types, which are registered and navigated by class name,
        /// and the live instances that OpenModule checks and selects.
        /// </summary>
        protected abstract Type GetNavPaneType();
        protected abstract Type GetRibbonTabType();
        protected abstract Type GetStatusBarType();
        protected abstract Type GetStartupScreenType(string configPath);
        protected abstract UserControl GetNavigationPaneInstance();
        protected abstract RibbonTab GetRibbonTabInstance();

        /// <summary>
        /// Allows the loading of a Module UI configuration from an XML file
        /// </summary>
        /// <param name="configFilePath"> the path to an icf file to load </param>
        protected abstract void LoadConfigFile(string configFilePath);

        /// <summary>
        /// Create a new project from default settings within the applet
        /// </summary>
        protected abstract void CreateNewProject();
    }
}
