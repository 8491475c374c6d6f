/*
 * Builds the list of screens shown in the navigation pane and keeps the selected item in step with
 * the workspace region in both directions. Setting SelectedPane registers the screen types with
 * the workspace region and asks for navigation to the chosen view by its name. WorkPaneChanged
 * moves the selection when another pane is shown. The _navigating flag, shared by both paths,
 * stops a change that arrives during navigation from starting another navigation.
 */
namespace AlmeTro.Modules.Efdr0201a.Screens
{
    // Namespaces
    #region Namespace References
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
    using AlmeTro.Modules.Efdr0201a.Screens.Workspace;
    using AlmeTro.Modules.Efdr0201a.Resources.Strings;
    #endregion

    /// <summary>
    /// Navigation Pane of module window
    /// </summary>
    [Export]
    public class NavigationPaneViewModel : NavigationBaseViewModel
    {
        /// <summary>
        /// Pairs of pane label and screen instance, in the order they are added in the constructor.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, UserControl>> _NavigationItems;
        public ObservableCollection<KeyValuePair<string, UserControl>> NavigationItems
        {
            get
            {
                return _NavigationItems;
            }
            set
            {
                SetProperty(ref _NavigationItems, value, "NavigationItems");
            }
        }
        /// <summary>
        /// True while the SelectedPane setter is navigating; WorkPaneChanged ignores changes while
        /// it is set.
        /// </summary>
        private bool _navigating = false;

        /// <summary>
        /// ViewModel constructor
        /// </summary>
        [ImportingConstructor]
        public NavigationPaneViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            // With a null region manager no items are built and NavigationItems stays null.
            if (regionManager != null)
            {
                NavigationItems = new ObservableCollection<KeyValuePair<string, UserControl>>();
                // Each screen is resolved once here, and these instances are the values that
                // SelectedPane receives and WorkPaneChanged compares against.
                UserControl wp = ServiceLocator.Current.GetInstance<InformationScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Efdr0201aText.NavPane_Information, wp));

                wp = ServiceLocator.Current.GetInstance<ExternalInputSettingsScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Efdr0201aText.NavPane_ExternalInput, wp));

                wp = ServiceLocator.Current.GetInstance<ScaleSettingsScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Efdr0201aText.NavPane_ScaleSettings, wp));

                wp = ServiceLocator.Current.GetInstance<OutputSettingsScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Efdr0201aText.NavPane_OutputSettings, wp));

                wp = ServiceLocator.Current.GetInstance<ReverseSequenceScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Efdr0201aText.NavPane_ReverseSequence, wp));
            }
        }

        private UserControl _SelectedPane;
        /// <summary>
        /// Gets or sets the selected menu item view; a view is registered with the
        /// workspace region the first time it is navigated to, then reused.
        /// </summary>
        public UserControl SelectedPane
        {
            get { return _SelectedPane; }
            set
            {
                // The new value is stored even with no region manager; navigation only happens
                // when one exists.
                SetProperty(ref _SelectedPane, value, "SelectedPane");
                // The workspace region is looked up with First, which throws
                // InvalidOperationException if no region has that name.
                if (RegionManager != null)
                {
                    // are we already navigating or not - this is to determine
                    // whether we should refresh the view or not
                    bool currentlyNavigating = _navigating;
                    // The earlier value is restored afterwards rather than cleared, so the flag
                    // stays correct if this setter is reached while a navigation is already
                    // running.
                    _navigating = true;

                    // get the existing navigatable views already registered in the region
                    var topRegion = RegionManager.Regions.First(
                        r => r.Name == PrismRegions.WorkspaceRegion.ToString());

                    // if the view has not been navigated before then add it
                    if (value != null)
                    {
                        // When the chosen view is not yet in the region, the screen types are
                        // registered, and InformationScreen is skipped if one is already present
                        // so it is not added twice.
                        if (!topRegion.Views.Contains(value))
                        {
                            if (!topRegion.Views.Any(v => v is InformationScreen))
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(InformationScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ExternalInputSettingsScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(OutputSettingsScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ScaleSettingsScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ReverseSequenceScreen));
                        }

                        // The target is the view's Name followed by "Screen"; a view named
                        // "Output" gives the relative Uri "OutputScreen".
                        RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(string.Format("{0}Screen",value.Name), UriKind.Relative));
                    }

                    // restore our navigating state
                    _navigating = currentlyNavigating;
                }
            }
        }

        /// <summary>
        /// Outside its own navigation, the selection follows the shown pane only when that pane is
        /// one of the items and is not already selected, so setting the same pane again does not
        /// trigger navigation.
        /// </summary>
        protected override void WorkPaneChanged(UserControl newPane)
        {
            if (!_navigating)
            {
                if (
                    this.NavigationItems.Count(p => object.Equals(p.Value,newPane)) > 0 
                    && !object.Equals(this.SelectedPane,newPane))
                {
                    this.SelectedPane = newPane;
                }
            }
        }
    }
}
