/*
 * Builds the module's navigation list of screen-name and view pairs and keeps it in step with the
 * workspace region. Selecting a pane registers the listed view types with the workspace region on
 * first use, then navigates there by URI. When the workspace pane changes by other means,
 * WorkPaneChanged moves the selection to match. The _navigating flag keeps that sync from feeding
 * back into a navigation already under way.
 */
namespace AlmeTro.Modules.Evdr0201a.Screens
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Controls;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.ServiceLocation;
    using AlmeTro.Infrastructure;
    using AlmeTro.Infrastructure.ModuleRequirements;
    using AlmeTro.Modules.Evdr0201a.Resources.Strings;
    using AlmeTro.Modules.Evdr0201a.Screens.Workspace;

    /// <summary>
    /// Navigation Pane of module window
    /// </summary>
    [Export]
    public class NavigationPaneViewModel : NavigationBaseViewModel
    {
        private ObservableCollection<KeyValuePair<string, UserControl>> _NavigationItems;
        public ObservableCollection<KeyValuePair<string, UserControl>> NavigationItems
        {
            get { return _NavigationItems; }
            set { SetProperty(ref _NavigationItems, value, "NavigationItems"); }
        }
        private bool _navigating = false;

        [ImportingConstructor]
        public NavigationPaneViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            // The design-time constructor passes null, so the six screens are listed only with a
            // real region manager, each view taken from the service locator.
            if (regionManager != null)
            {
                NavigationItems = new ObservableCollection<KeyValuePair<string, UserControl>>
                {
                    new KeyValuePair<string, UserControl>(Evdr0201aText.NavPane_Information, ServiceLocator.Current.GetInstance<InformationScreen>()),
                    new KeyValuePair<string, UserControl>(Evdr0201aText.NavPane_ExternalInput, ServiceLocator.Current.GetInstance<ExternalInputSettingsScreen>()),
                    new KeyValuePair<string, UserControl>(Evdr0201aText.NavPane_ScaleSettings, ServiceLocator.Current.GetInstance<ScaleSettingsScreen>()),
                    new KeyValuePair<string, UserControl>(Evdr0201aText.NavPane_OutputSettings, ServiceLocator.Current.GetInstance<OutputSettingsScreen>()),
                    new KeyValuePair<string, UserControl>(Evdr0201aText.NavPane_J1939Settings, ServiceLocator.Current.GetInstance<J1939MessageScreen>()),
                    new KeyValuePair<string, UserControl>(Evdr0201aText.NavPane_Communication, ServiceLocator.Current.GetInstance<CommunicationEvdr0201aScreen>())
                };
            }
        }

        /// <summary>
        /// ViewModel constructor for design-time data binding
        /// </summary>
        public NavigationPaneViewModel() : base(null)
        {
        }

        private UserControl _SelectedPane;
        /// <summary>
        /// Gets or sets the selected menu item view; the views are registered with the workspace region on first use.
        /// </summary>
        public UserControl SelectedPane
        {
            get { return _SelectedPane; }
            set
            {
                SetProperty(ref _SelectedPane, value, "SelectedPane");
                if (RegionManager != null && value != null)
                {
                    // The earlier flag value is saved and restored rather than reset to false, so
                    // a nested set during navigation leaves the outer one still marked.
                    bool currentlyNavigating = _navigating;
                    _navigating = true;

                    string workspace = PrismRegions.WorkspaceRegion.ToString();
                    // First throws InvalidOperationException if no region carries the workspace
                    // name.
                    var topRegion = RegionManager.Regions.First(r => r.Name == workspace);
                    // Registration happens only when the chosen view is not yet in the region, and
                    // skips types already present so no view type is added twice.
                    if (!topRegion.Views.Contains(value))
                    {
                        foreach (var item in NavigationItems)
                        {
                            Type type = item.Value.GetType();
                            if (!topRegion.Views.Any(v => v.GetType() == type))
                                RegionManager.RegisterViewWithRegion(workspace, type);
                        }
                    }

                    // The target is the view's Name followed by Screen; for example, a pane named
                    // Information navigates to InformationScreen.
                    RegionManager.RequestNavigate(workspace, new Uri(string.Format("{0}Screen", value.Name), UriKind.Relative));

                    _navigating = currentlyNavigating;
                }
            }
        }

        protected override void WorkPaneChanged(UserControl newPane)
        {
            // Syncs only for listed panes that differ from the current selection, and never while
            // this class is navigating.
            if (!_navigating && NavigationItems.Any(p => Equals(p.Value, newPane)) && !Equals(SelectedPane, newPane))
                SelectedPane = newPane;
        }
    }
}
