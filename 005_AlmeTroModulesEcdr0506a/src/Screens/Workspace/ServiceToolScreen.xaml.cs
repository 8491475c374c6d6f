/*
 * Hosts the retain grid and the monitor grid, each with up and down buttons. The buttons swap the
 * selected STBlock with its neighbour inside the view model's ServiceToolData collections, and the
 * grids reorder through their bindings. The view model arrives through MEF and doubles as the
 * DataContext, and the screen's own visibility drives a ribbon button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Microsoft.Practices.ServiceLocation;
using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// Interaction logic for ServiceToolScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ServiceToolScreen : UserControl
    {
        // constructors
        public ServiceToolScreen() 
        {
            this.InitializeComponent();

            // Bindings to ServiceToolData stay empty until MEF sets the imported ViewModel below,
            // which replaces this DataContext.
            this.DataContext = null;
        }

        /// <summary>
        /// MEF injects the view model through this private setter. The getter reads it back from
        /// DataContext, so it yields null whenever DataContext holds anything else.
        /// </summary>
        [Import]
        private ServiceToolViewModel ViewModel
        {
            get { return this.DataContext as ServiceToolViewModel; }
            set { this.DataContext = value; }
        }

        private void ServiceTool_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Shows the ribbon's service tool button only while this screen is visible, and
            // collapses it when the screen hides.
            RibbonTabViewModel ribbonTabViewModel = ServiceLocator.Current.GetInstance<RibbonTabViewModel>();

            ribbonTabViewModel.ServiceToolButtonVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UpMonitor_Click(object sender, RoutedEventArgs e)
        {
            STBlock p = (STBlock)Monitor.SelectedItem;

            if (p != null)
            {
                int idx = ViewModel.ServiceToolData.Monitor.IndexOf(p);

                if (idx > 0)
                {
                    // Swaps by two indexer writes: the slot first takes the neighbour, then the
                    // neighbour's slot takes p, which is held in the local. With C selected,
                    // [A,B,C] becomes [A,C,B]; the idx > 0 test leaves the first row in place.
                    ViewModel.ServiceToolData.Monitor[idx] = ViewModel.ServiceToolData.Monitor[idx - 1];
                    ViewModel.ServiceToolData.Monitor[idx - 1] = p;
                    // Points the grid's current item back at the moved entry after its slot was
                    // overwritten.
                    Monitor.CurrentItem = p;
                }
            }
        }

        private void DownMonitor_Click(object sender, RoutedEventArgs e)
        {
            STBlock p = (STBlock)Monitor.SelectedItem;

            if (p != null)
            {
                int idx = ViewModel.ServiceToolData.Monitor.IndexOf(p);

                // The last row has idx == Count - 1 and fails this test, so it cannot move further
                // down.
                if (idx < (ViewModel.ServiceToolData.Monitor.Count - 1))
                {
                    ViewModel.ServiceToolData.Monitor[idx] = ViewModel.ServiceToolData.Monitor[idx + 1];
                    ViewModel.ServiceToolData.Monitor[idx + 1] = p;
                    Monitor.CurrentItem = p;
                }
            }
        }

        private void UpControl_Click(object sender, RoutedEventArgs e)
        {
            STBlock p = (STBlock)Retain.SelectedItem;

            if (p != null)
            {
                int idx = ViewModel.ServiceToolData.Retain.IndexOf(p);

                if (idx > 0)
                {
                    // Same two-write swap as the monitor handlers, applied to the Retain list and
                    // grid.
                    ViewModel.ServiceToolData.Retain[idx] = ViewModel.ServiceToolData.Retain[idx - 1];
                    ViewModel.ServiceToolData.Retain[idx - 1] = p;
                    Retain.CurrentItem = p;
                }
            }
        }

        private void DownControl_Click(object sender, RoutedEventArgs e)
        {
            STBlock p = (STBlock)Retain.SelectedItem;

            if (p != null)
            {
                int idx = ViewModel.ServiceToolData.Retain.IndexOf(p);

                if (idx < (ViewModel.ServiceToolData.Retain.Count - 1))
                {
                    ViewModel.ServiceToolData.Retain[idx] = ViewModel.ServiceToolData.Retain[idx + 1];
                    ViewModel.ServiceToolData.Retain[idx + 1] = p;
                    Retain.CurrentItem = p;
                }
            }
        }
    }
}
