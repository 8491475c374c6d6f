/*
 * Code-behind for the module's shared ribbon tab: after loading its XAML it clears DataContext,
 * and MEF then fills the private ViewModel import, whose setter makes the RibbonTabViewModel the
 * tab's DataContext and so the source for its bindings.
 */
namespace AlmeTro.Modules.Evdr0201.Screens
{
    // Namespaces
    #region Namespace References
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using Microsoft.Practices.Prism.Regions;
    using AlmeTro.Infrastructure.ModuleRequirements;
    using Microsoft.Windows.Controls.Ribbon;
    using AlmeTro.Infrastructure.ProjectManagement;
    #endregion

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    /// <summary>
    /// Logic for RibbonTab.xaml
    /// </summary>
    public partial class RibbonTab : Microsoft.Windows.Controls.Ribbon.RibbonTab
    {
        public RibbonTab()
        {
            InitializeComponent();

            this.DataContext = null;
        }

        [Import]
        private RibbonTabViewModel ViewModel
        {
            get { return this.DataContext as RibbonTabViewModel; }
            set { this.DataContext = value; }
        }
    }
}
