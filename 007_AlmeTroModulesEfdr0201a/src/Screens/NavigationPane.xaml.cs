/*
 * Code-behind for a navigation control that MEF exports as one shared instance, with its imported
 * view model used as the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using NLog;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Efdr0201a.Screens
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class NavigationPane : UserControl
    {
        [Import]
        private NavigationPaneViewModel ViewModel {
            get
            {
                return DataContext as NavigationPaneViewModel;
            }

            set
            {
                DataContext = value;
            }
        }


        public NavigationPane()
        {
            InitializeComponent();
            // The DataContext stays null until MEF sets the imported ViewModel property, which
            // happens after the constructor returns.
            DataContext = null;
        }
    }
}
