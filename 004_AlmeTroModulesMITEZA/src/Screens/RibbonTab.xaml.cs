/*
 * Ribbon tab shared as a single MEF part, whose data context is its imported view model.
 */
using System.CodeDom.Compiler;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Windows.Controls.Ribbon;

namespace AlmeTro.Modules.MITEZA.Screens {
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    [Export]

    public partial class RibbonTab : Microsoft.Windows.Controls.Ribbon.RibbonTab {

        public RibbonTab() {
            this.InitializeComponent();
            // The context is cleared after the XAML loads so it stays null until MEF sets the
            // ViewModel import.
            this.DataContext = null;
        }

        [Import()]
        RibbonTabViewModel ViewModel {
            get { return DataContext as RibbonTabViewModel; }
            set { DataContext = value; }
        }
    }
}
