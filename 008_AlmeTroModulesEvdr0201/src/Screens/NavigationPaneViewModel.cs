namespace AlmeTro.Modules.Evdr0201.Screens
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
    using AlmeTro.Modules.Evdr0201.Screens.Workspace;
    using AlmeTro.Modules.Evdr0201.XmlSerializer;
    using DmcLib.Logging;
    using AlmeTro.Modules.Evdr0201.Resources.Strings;
    #endregion

    /// <summary>
    /// Navigation Pane of module window
    /// </summary>
    [Export]
    public class NavigationPaneViewModel : NavigationBaseViewModel
    {
        /// <summary>
        /// Set the module's sub-menu items
        /// This can be hard-coded and inserted here or read them from a config file.
        /// </summary>
        #region Module SubMenu Items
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
        private bool _navigating = false;

        /// <summary>
        /// ViewModel constructor
        /// </summary>
        [ImportingConstructor]
        public NavigationPaneViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            if (regionManager != null)
            {
                NavigationItems = new ObservableCollection<KeyValuePair<string, UserControl>>();
                UserControl wp = ServiceLocator.Current.GetInstance<InformationScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Evdr0201Text.NavPane_Information, wp));

                wp = ServiceLocator.Current.GetInstance<ExternalInputSettingsScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Evdr0201Text.NavPane_ExternalInput, wp));

                wp = ServiceLocator.Current.GetInstance<ScaleSettingsScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Evdr0201Text.NavPane_ScaleSettings, wp));

                wp = ServiceLocator.Current.GetInstance<OutputSettingsScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Evdr0201Text.NavPane_OutputSettings, wp));

                wp = ServiceLocator.Current.GetInstance<J1939MessageScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Evdr0201Text.NavPane_J1939Settings, wp));

                wp = ServiceLocator.Current.GetInstance<CommunicationEvdr0201Screen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Evdr0201Text.NavPane_Communication, wp));

                wp = ServiceLocator.Current.GetInstance<MonitorScreen>();
                this.NavigationItems.Add(new KeyValuePair<string, UserControl>(Evdr0201Text.NavPane_Monitor, wp));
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
        /// Gets or sets the selected menu item view.
        /// Note that once accessed this view instance will already have been 
        /// registered with the NavigationRegion so that when navigating to the 
        /// same view again the already existing instance is reused rather than 
        /// a new instance is created. This is why we explicitly register only 
        /// views that have been determined to be the ones to use, if we where 
        /// to automatically inject the views the first instance of a system's
        /// data view would be the one always used, even for different systems
        /// as it would have been registered on the first inject.
        /// </summary>
        /// <value>The selected pane.</value>
        public UserControl SelectedPane
        {
            get { return _SelectedPane; }
            set
            {
                SetProperty(ref _SelectedPane, value, "SelectedPane");
                if (RegionManager != null)
                {
                    // are we already navigating or not - this is to determine
                    // whether we should refresh the view or not
                    bool currentlyNavigating = _navigating;
                    _navigating = true;

                    // get the existing navigatable views already registered in the region
                    var topRegion = RegionManager.Regions.First(
                        r => r.Name == PrismRegions.WorkspaceRegion.ToString());

                    // now check if they are a match for any of our requirements
                    // if the view has not been navigated before then add it
                    if (value != null)
                    {
                        if (!topRegion.Views.Contains(value))
                        {
                            if (!topRegion.Views.Any(v => v is InformationScreen))
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(InformationScreen));
                            if (!topRegion.Views.Any(v => v is CommunicationEvdr0201Screen))
                                RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(CommunicationEvdr0201Screen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ExternalInputSettingsScreen));                            
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(J1939MessageScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(MonitorScreen));                            
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(OutputSettingsScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ScaleSettingsScreen));
                        }

                        RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(string.Format("{0}Screen",value.Name), UriKind.Relative));
                    }

                    // restore our navigating state
                    _navigating = currentlyNavigating;
                }
            }
        }
        #endregion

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
