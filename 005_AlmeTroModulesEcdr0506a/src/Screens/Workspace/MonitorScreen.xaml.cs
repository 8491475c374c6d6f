/*
 * MEF-exported monitor view, created once and shared, whose DataContext is the imported
 * MonitorViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class MonitorScreen : UserControl
    {

        public MonitorScreen()
        {
            InitializeComponent();
            // Clears any design-time context. The real view model arrives later through the
            // imported ViewModel setter.
            this.DataContext = null; //Clean up Screen design
        }

        /// <summary>
        /// MEF assigns this after construction. The getter returns null if DataContext holds
        /// something else.
        /// </summary>
        [Import]
        private MonitorViewModel ViewModel
        {
            get { return DataContext as MonitorViewModel; }
            set { DataContext = value; }
        }
    }
}
