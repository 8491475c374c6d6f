using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using AlmeTro.Infrastructure;

namespace AlmeTro.Modules.Ecdr0506a.Screens
{
    /// <summary>
    /// Object MEFed into the Ribbon based on the id.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export()]
    public partial class RibbonTab : Microsoft.Windows.Controls.Ribbon.RibbonTab
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RibbonTab()
        {
            InitializeComponent();
            this.DataContext = null;
        }


        /// <summary>
        /// ViewModel used in the user interface.
        /// </summary>
        [Import()]
        RibbonTabViewModel ViewModel
        {
            get
            {
                return this.DataContext as RibbonTabViewModel;
            }

            set
            {
                this.DataContext = value;
            }
        }

    }
}
