/*
 * Backs the MITEZA navigation pane with a list of titled workspace screens and a selected pane
 * that drives Prism navigation in the workspace region. Setting SelectedPane makes sure the
 * screens are registered with that region and then requests navigation by a URI built from the
 * view's Name. WorkPaneChanged copies workspace changes made elsewhere back into SelectedPane. The
 * _navigating flag makes WorkPaneChanged ignore pane changes that arrive while the setter is
 * navigating, so a selection does not feed back into itself.
 */
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.ModuleRequirements;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;

namespace AlmeTro.Modules.MITEZA.Screens {

    [Export]
    public class NavigationPaneViewModel : NavigationBaseViewModel {

        private ObservableCollection<KeyValuePair<string, UserControl>> _NavigationItems;
        private UserControl _SelectedPane;
        public ObservableCollection<KeyValuePair<string, UserControl>> NavigationItems {
            get { return _NavigationItems; }
            set { SetProperty(ref _NavigationItems, value, "NavigationItems"); }
        }
        private bool _navigating = false;

        [ImportingConstructor]
        public NavigationPaneViewModel(IRegionManager regionManager)
            : base(regionManager) {
            // With no region manager, as in the parameterless constructor, NavigationItems is left
            // null.
            if (regionManager != null) {
                NavigationItems = new ObservableCollection<KeyValuePair<string, UserControl>>();
                UserControl scr;
                scr = ServiceLocator.Current.GetInstance<Workspace.InformationScreen>();
                // Each item pairs a localized title with a screen instance from the service
                // locator, in the order Information, Switch Settings, Light Settings,
                // Communication.
                NavigationItems.Add(new KeyValuePair<string, UserControl>(Resources.Strings.MITEZAText.NavPane_Information, scr));
                scr = ServiceLocator.Current.GetInstance<Workspace.SwitchSettingsScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(Resources.Strings.MITEZAText.NavPane_SwitchSettings, scr));
                scr = ServiceLocator.Current.GetInstance<Workspace.LightSettingsScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(Resources.Strings.MITEZAText.NavPane_LightSettings, scr));                
                scr = ServiceLocator.Current.GetInstance<Workspace.CommunicationMITEZAScreen>();
                NavigationItems.Add(new KeyValuePair<string, UserControl>(Resources.Strings.MITEZAText.NavPane_Communication, scr));
            }
        }

        public NavigationPaneViewModel()
            : base(null) {
        }

        public UserControl SelectedPane {
            get { return _SelectedPane; }
            set {
                SetProperty(ref _SelectedPane, value, "SelectedPane");

                if (RegionManager != null ) {
                    // The previous flag value is restored afterwards rather than reset to false,
                    // so a nested set does not end an outer navigation's suppression early.
                    bool currStatus = _navigating;
                    _navigating = true;
                    // First throws if no region carries the workspace region name.
                    var r = RegionManager.Regions.First(r1 => r1.Name == PrismRegions.WorkspaceRegion.ToString());
                    if (value != null) {
                        // Registration runs only while the chosen instance is not yet a view in
                        // the region; Information and Communication are added only if no view of
                        // their type is present.
                        if (!r.Views.Contains(value)) {
                            if (!r.Views.Any(v => v is Screens.Workspace.InformationScreen)) {
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Screens.Workspace.InformationScreen));
                            }
                            if (!r.Views.Any(v => v is Screens.Workspace.CommunicationMITEZAScreen)) {
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Screens.Workspace.CommunicationMITEZAScreen));
                            }
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Screens.Workspace.SwitchSettingsScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Screens.Workspace.LightSettingsScreen));
                        }
                        // The target is the view's Name plus "Screen", so a pane named
                        // "SwitchSettings" navigates to "SwitchSettingsScreen".
                        RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(String.Format("{0}{1}", value.Name, "Screen"), UriKind.Relative));
                    }
                    _navigating = currStatus;
                }
            }
        }

        protected override void WorkPaneChanged(UserControl newPane) {
            if (!_navigating) {
                // Only a pane from the list that differs from the current selection is taken, and
                // assigning it runs the setter, which requests navigation to that pane.
                if (NavigationItems.Count(p => Object.Equals(p.Value, newPane)) > 0 && !Object.Equals(SelectedPane, newPane)) {
                    SelectedPane = newPane;
                }
            }
        }
    }
}
