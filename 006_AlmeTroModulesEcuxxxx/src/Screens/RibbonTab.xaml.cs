/*
 * Ribbon tab view kept as one shared MEF part; the constructor clears DataContext, and the
 * imported private ViewModel then becomes the DataContext.
 */
using System.ComponentModel.Composition;
using Microsoft.Windows.Controls.Ribbon;

namespace AlmeTro.Modules.Ecuxxxx.Screens
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class RibbonTab
    {
        public RibbonTab()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private RibbonTabViewModel ViewModel
        {
            get { return DataContext as RibbonTabViewModel; }
            set { DataContext = value; }
        }
    }
}
