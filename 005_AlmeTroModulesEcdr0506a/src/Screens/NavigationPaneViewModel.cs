/*
 * Builds the module's navigation menu and turns a chosen screen into Prism navigation in the
 * workspace region. The constructor resolves each screen from the service locator and sorts them
 * into three titled lists for the pane to bind to; PopupItems is not filled by this class. Setting
 * SelectedPane registers the workspace screen types with the region when the chosen screen is not
 * yet one of its views, then navigates to the control's Name plus "Screen". WorkPaneChanged feeds
 * workspace changes back into SelectedPane, and the _navigating flag blocks that feedback while
 * SelectedPane is itself navigating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Modules.Ecdr0506a.Resources.Strings;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using System.Timers;
using System.Collections.ObjectModel;

namespace AlmeTro.Modules.Ecdr0506a.Screens
{
    [Export]
    public class NavigationPaneViewModel : NavigationBaseViewModel
    {
        /// <summary>
        /// Each entry pairs a localized menu title with the screen instance shown for it.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, UserControl>> _NavigationItems;
        private ObservableCollection<KeyValuePair<string, UserControl>> _MonitoringItems;
        private ObservableCollection<KeyValuePair<string, UserControl>> _ImpulseItems;
        private ObservableCollection<KeyValuePair<string, Window>> _PopupItems;



        public ObservableCollection<KeyValuePair<string, UserControl>> NavigationItems
        {
            get { return _NavigationItems; }
            // Replacing a whole list raises a change notification, while adding items is reported
            // by the ObservableCollection itself.
            set { SetProperty(ref _NavigationItems, value, "NavigationItems"); }
        }
        public ObservableCollection<KeyValuePair<string, UserControl>> MonitoringItems
        {
            get { return _MonitoringItems; }
            set { SetProperty(ref _MonitoringItems, value, "MonitoringItems"); }
        }
        public ObservableCollection<KeyValuePair<string, UserControl>> ImpulseItems
        {
            get { return _ImpulseItems; }
            set { SetProperty(ref _ImpulseItems, value, "ImpulseItems"); }
        }
        public ObservableCollection<KeyValuePair<string, Window>> PopupItems
        {
            get { return _PopupItems; }
            set { SetProperty(ref _PopupItems, value, "PopupItems"); }
        }

        /// <summary>
        /// True while SelectedPane is driving a navigation, so WorkPaneChanged ignores the view
        /// change that this navigation causes.
        /// </summary>
        private bool _navigating = false;

        [ImportingConstructor]
        public NavigationPaneViewModel(IRegionManager regionManager) : base(regionManager)
        {
            // Without a region manager all item lists stay null, just as they do after the
            // parameterless constructor.
            if (regionManager != null)
            { 
                NavigationItems = new ObservableCollection<KeyValuePair<string, UserControl>>();
                // Screens are resolved once here, so each menu entry keeps the instance the
                // container returns at this point, and WorkPaneChanged later compares panes
                // against these same instances.
                UserControl usc = ServiceLocator.Current.GetInstance<InformationScreen>(); //Информация
                NavigationItems.Add(new KeyValuePair<string, UserControl>(Ecdr0506aText.NavPane_Information, usc));
                usc = ServiceLocator.Current.GetInstance<J1939SettingsScreen>(); //Настройки J1939
                NavigationItems.Add(new KeyValuePair<string, UserControl>(Ecdr0506aText.NavPane_J1939Settings, usc));
                usc = ServiceLocator.Current.GetInstance<RadDiagramScreen>(); //Интерактивная принципиальная схема
                NavigationItems.Add(new KeyValuePair<string, UserControl>(Ecdr0506aText.NavPane_RadDiagram, usc));
                usc = ServiceLocator.Current.GetInstance<ServiceToolScreen>(); //Сервисный инструмент настройки
                NavigationItems.Add(new KeyValuePair<string, UserControl>(Ecdr0506aText.NavPane_ServiceTool, usc));
                usc = ServiceLocator.Current.GetInstance<ProprietaryFaultsScreen>(); //Проприетарные неисправности
                NavigationItems.Add(new KeyValuePair<string, UserControl>(Ecdr0506aText.NavPane_ProprietaryFaults, usc));

                MonitoringItems = new ObservableCollection<KeyValuePair<string, UserControl>>();
                usc = ServiceLocator.Current.GetInstance<MonitorScreen>(); //Мониторинг
                MonitoringItems.Add(new KeyValuePair<string, UserControl>(Ecdr0506aText.NavPane_Monitor, usc));
                usc = ServiceLocator.Current.GetInstance<ActiveFaultsScreen>(); //Активные неисправности
                MonitoringItems.Add(new KeyValuePair<string, UserControl>(Ecdr0506aText.NavPane_ActiveFaults, usc));
                usc = ServiceLocator.Current.GetInstance<FaultHistoryScreen>(); //История неисправностей
                MonitoringItems.Add(new KeyValuePair<string, UserControl>(Ecdr0506aText.NavPane_HistoryFaults, usc));

                ImpulseItems = new ObservableCollection<KeyValuePair<string, UserControl>>();
                usc = ServiceLocator.Current.GetInstance<CommunicationEcdr0506aScreen>(); //Обмен по шине J1939
                ImpulseItems.Add(new KeyValuePair<string, UserControl>(Ecdr0506aText.NavPane_Communication, usc));
            }
        }

        /// <summary>
        /// Passes no region manager, so SelectedPane only stores its value and does not navigate.
        /// </summary>
        public NavigationPaneViewModel() : base(null)
        {
        }

        private UserControl _SelectedPane;

        public UserControl SelectedPane
        {
            get
            {
                return _SelectedPane;
            }
            set
            {
                // The value is stored and announced before any navigation, so it stays changed
                // even if the region lookup below throws.
                SetProperty(ref _SelectedPane, value, "SelectedPane");

                if (RegionManager != null)
                {
                    // The previous flag is restored afterwards rather than reset to false, so a
                    // nested set made during navigation does not end the outer suppression early.
                    bool _lastNavigatingValue = _navigating;

                    _navigating = true;

                    // First throws when no region has the workspace name, so the workspace region
                    // must exist before a pane is selected.
                    IRegion mainRegion = RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString());

                    if (value != null)
                    {
                        // Registration runs only while the chosen instance is not yet a view of
                        // the region.
                        if (!mainRegion.Views.Contains(value))
                        {
                            // InformationScreen and CommunicationEcdr0506aScreen are registered
                            // only when no view of their type is present, while the remaining
                            // types are registered on every pass through this block.
                            if (!mainRegion.Views.Any(v => v is InformationScreen)) RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(InformationScreen));
                            if (!mainRegion.Views.Any(v => v is CommunicationEcdr0506aScreen)) RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(CommunicationEcdr0506aScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(J1939SettingsScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(MonitorScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ServiceToolScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ProprietaryFaultsScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(ActiveFaultsScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(FaultHistoryScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(RadDiagramScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Macro1DiagramScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Macro2DiagramScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Macro3DiagramScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Macro4DiagramScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Macro5DiagramScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Macro6DiagramScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Macro7DiagramScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Macro8DiagramScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Macro9DiagramScreen));
                            RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(Macro10DiagramScreen));
                        }
                        // The target is a relative URI built from the control's Name, so a control
                        // named Monitor navigates to "MonitorScreen". The Name must therefore be
                        // set on every screen placed in the lists.
                        RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(string.Format("{0}Screen", value.Name), UriKind.Relative));
                    }
                    // The flag is restored only inside the RegionManager check, because only that
                    // branch sets it.
                    _navigating = _lastNavigatingValue;
                }
            }
        }

        /// <summary>
        /// Keeps the menu selection in step when the workspace shows a pane by other means. Only
        /// panes listed in NavigationItems are taken up, so monitoring and communication screens
        /// leave SelectedPane unchanged.
        /// </summary>
        protected override void WorkPaneChanged(UserControl newPane)
        {
            if (!_navigating)
            {
                if (NavigationItems.Count(p => object.Equals(p.Value, newPane)) > 0)
                {

                    // Skipping an equal pane avoids setting SelectedPane, which would request
                    // navigation again.
                    if (!object.Equals(SelectedPane, newPane))
                    {
                        SelectedPane = newPane;
                    }
                }
            }
        }
    }
}
