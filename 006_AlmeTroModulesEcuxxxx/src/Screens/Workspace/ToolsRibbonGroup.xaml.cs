/*
 * Ribbon group placed in ToolsRegion with sort hint 01 as one shared part; its DataContext starts
 * null and then takes the imported ToolsRibbonGroupViewModel.
 */
using System.ComponentModel.Composition;
using Microsoft.Windows.Controls.Ribbon;
using AlmeTro.Infrastructure;
using Microsoft.Practices.Prism.Regions;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    [ViewSortHint("01")]
    [ViewExport(RegionName = "ToolsRegion")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ToolsRibbonGroup
    {
        public ToolsRibbonGroup()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private ToolsRibbonGroupViewModel ViewModel
        {
            get { return DataContext as ToolsRibbonGroupViewModel; }
            set { DataContext = value; }
        }
    }
}
