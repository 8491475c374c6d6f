/*
 * Drives the module's navigation pane by holding an ordered list of caption-to-screen pairs, which
 * switches between a workspace set and a configuration set of six screens each. Selecting a pane
 * registers that mode's screen types with the workspace region if the pane is not already a view
 * there. It then asks Prism to navigate to a view named after the pane. The _navigating flag links
 * SelectedPane and WorkPaneChanged, so a pane change reported while this class is navigating does
 * not select again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecuxxxx.Resources.Strings;
using AlmeTro.Modules.Ecuxxxx.Screens.Configuration;
using AlmeTro.Modules.Ecuxxxx.Screens.Workspace;
using Microsoft.Practices.Prism.Regions;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Modules.Ecuxxxx.Screens
{
    [Export]
    public class NavigationPaneViewModel : NavigationBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Records which list is loaded; SelectedPane uses it to choose which screen types to
        /// register.
        /// </summary>
        private bool _ConfigurationEnabled = false;
        /// <summary>
        /// Each entry pairs a caption from EcuxxxxText with the screen control it opens, in the
        /// order the entries were added.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, UserControl>> _NavigationItems;
        /// <summary>
        /// True while SelectedPane is navigating; WorkPaneChanged ignores calls while it is set.
        /// </summary>
        private bool _navigating = false;
        
        /// <summary>
        /// Set as the opposite of _ConfigurationVisibilty whenever a list is loaded.
        /// </summary>
        private Visibility _WorkspaceVisibilty;
        private Visibility _ConfigurationVisibilty;
        private UserControl _SelectedPane = null;

        #endregion

        #region Properties

        public ObservableCollection<KeyValuePair<string, UserControl>> NavigationItems
        {
            get { return _NavigationItems; }
            set { SetProperty(ref _NavigationItems, value); }
        }

        #endregion

        #region Constructors
        [ImportingConstructor]
        public NavigationPaneViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            // Without a region manager nothing is set up and NavigationItems stays null, so the
            // two list-switching methods do nothing on this instance.
            if (regionManager != null)
            {
                ConfigurationEnabled = false;
                ConfigurationVisibility = System.Windows.Visibility.Collapsed;
                WorkspaceVisibility = System.Windows.Visibility.Visible;
                
                // Builds the same list as WorkspaceNavigationPaneViewModel, so the pane starts in
                // workspace mode.
                NavigationItems = new ObservableCollection<KeyValuePair<string, UserControl>>();

                UserControl control;

                // Each screen is resolved from ServiceLocator.Current, which has to be configured
                // before this view model is constructed.
                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<InformationScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Information, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ParametersScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Parameters, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ActiveFaultsScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_ActiveFaults, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<FaultHistoryScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_FaultHistory, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<CommunicationEcuxxxxScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Communication, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<MonitorScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Monitor, control));
            }
        }

        /// <summary>
        /// Passes a null region manager, which leaves NavigationItems null and stops SelectedPane
        /// from navigating.
        /// </summary>
        public NavigationPaneViewModel()
            : base(null)
        { }

        /// <summary>
        /// Switches back to workspace mode. The flags are reset and the existing collection is
        /// cleared and refilled in place, so anything bound to it sees the change. Does nothing if
        /// the list was never created.
        /// </summary>
        public void WorkspaceNavigationPaneViewModel()
        {
            if (NavigationItems != null)
            {
                ConfigurationEnabled = false;
                ConfigurationVisibility = System.Windows.Visibility.Collapsed;
                WorkspaceVisibility = System.Windows.Visibility.Visible;

                NavigationItems.Clear();

                UserControl control;

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<InformationScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Information, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ParametersScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Parameters, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ActiveFaultsScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_ActiveFaults, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<FaultHistoryScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_FaultHistory, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<CommunicationEcuxxxxScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Communication, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<MonitorScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Monitor, control));
            }
        }
        /// <summary>
        /// Switches to configuration mode by clearing and refilling the list in the same way, this
        /// time with the project, settings, parameter, fault and security screens.
        /// </summary>
        public void ConfigurationNavigationPaneViewModel()
        { 
            if (NavigationItems != null)
            {
                ConfigurationEnabled = true;
                ConfigurationVisibility = System.Windows.Visibility.Visible;
                WorkspaceVisibility = System.Windows.Visibility.Collapsed;

                NavigationItems.Clear();

                UserControl control;

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ProjectScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Project, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<SettingsScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Settings, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ControlParametersScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_ControlParameters, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<MonitorParametersScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_MonitorParameters, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ProprietaryFaultsScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_ProprietaryFaults, control));

                control = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<SecurityScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(EcuxxxxText.NavPane_Security, control));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles a pane change reported to this class. newPane is selected only when no
        /// navigation from SelectedPane is running, the pane is one of the current list's controls,
        /// and it differs from the current selection. For example, while SelectedPane is
        /// navigating, _navigating is true and the call is ignored, so no second navigation starts.
        /// </summary>
        protected override void WorkPaneChanged(UserControl newPane)
        {
            if (!_navigating && NavigationItems.Count(p => object.Equals(p.Value, newPane)) > 0 && !object.Equals(SelectedPane, newPane))
            {
                SelectedPane = newPane;
            }
        }

        /// <summary>
        /// True after ConfigurationNavigationPaneViewModel; false after the constructor or
        /// WorkspaceNavigationPaneViewModel.
        /// </summary>
        public bool ConfigurationEnabled
        {
            get {
                return _ConfigurationEnabled;
            }
            set
            {
                SetProperty(ref _ConfigurationEnabled, value);
            }
        }

        public Visibility WorkspaceVisibility
        {
            get
            {
                return _WorkspaceVisibilty;
            }
            set
            {
                SetProperty(ref _WorkspaceVisibilty, value);
            }
        }
        public Visibility ConfigurationVisibility
        {
            get
            {
                return _ConfigurationVisibilty;
            }
            set
            {
                SetProperty(ref _ConfigurationVisibilty, value);
            }
        }

        /// <summary>
        /// Stores the pane, then navigates the workspace region to it when a region manager exists.
        /// </summary>
        public UserControl SelectedPane
        {
            get
            {
                return _SelectedPane;
            }

            set
            {
                SetProperty(ref _SelectedPane, value);
                if (RegionManager != null)
                {
                    // The previous flag is saved and restored afterwards, so a nested set made
                    // during navigation does not clear the outer guard early.
                    bool was = _navigating;
                    _navigating = true;
                    // The workspace region must already exist, because First throws when no region
                    // has that name.
                    IRegion AlmeTroMainView = RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString());
                    // A null selection is stored but starts no navigation.
                    if (value != null)
                    {
                        // Screen types are registered only when the chosen control is not yet a
                        // view of the region; which types are registered depends on the current
                        // mode.
                        if (!AlmeTroMainView.Views.Contains(value))
                        {
                            if (!ConfigurationEnabled)
                            {
                                // InformationScreen and CommunicationEcuxxxxScreen are registered
                                // only when no view of that type is present. The other four types
                                // are registered every time this branch runs.
                                if (!AlmeTroMainView.Views.Any(v => v is InformationScreen))
                                    RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(InformationScreen));

                                if (!AlmeTroMainView.Views.Any(v => v is CommunicationEcuxxxxScreen))
                                    RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(CommunicationEcuxxxxScreen));

                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ParametersScreen));
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ActiveFaultsScreen));
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(FaultHistoryScreen));
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(MonitorScreen));
                            }
                            else
                            {
                                // Only ProjectScreen has a type check; the other five types are
                                // registered on every pass through this branch.
                                if (!AlmeTroMainView.Views.Any(v => v is ProjectScreen))
                                    RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ProjectScreen));

                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(SettingsScreen));
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ControlParametersScreen));
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(MonitorParametersScreen));
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ProprietaryFaultsScreen));
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(SecurityScreen));
                            }
                        }

                        // The target is the control's Name followed by "Screen". For example, a
                        // control named Parameters navigates to the relative URI ParametersScreen,
                        // so navigation depends on each control's Name being set to the matching
                        // prefix.
                        RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(String.Format("{0}Screen", value.Name), UriKind.Relative));
                    }
                    _navigating = was;
                }
            }

        }
        #endregion
    }

}
