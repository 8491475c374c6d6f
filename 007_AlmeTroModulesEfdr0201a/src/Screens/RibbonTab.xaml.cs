/*
 * Code-behind for the module's ribbon tab, exported through MEF as one shared instance and built
 * from its XAML by InitializeComponent.
 */
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Efdr0201a.Screens
{
    /// <summary>
    /// The module's ribbon tab
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class RibbonTab : Microsoft.Windows.Controls.Ribbon.RibbonTab
    {
        public RibbonTab()
        {
            InitializeComponent();
        }
    }
}
