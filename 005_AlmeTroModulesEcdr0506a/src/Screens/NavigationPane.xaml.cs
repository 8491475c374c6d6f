/*
 * Code-behind for the shared navigation pane, whose DataContext is the NavigationPaneViewModel
 * that MEF injects through the private imported ViewModel property.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Ecdr0506a.Screens
{
    /// <summary>
    /// Логика взаимодействия для NavigationPane.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class NavigationPane : UserControl
    {
        public NavigationPane()
        {
            InitializeComponent();
            // DataContext stays null until MEF sets the imported property after construction.
            this.DataContext = null;
        }
        [Import]
        private NavigationPaneViewModel ViewModel
        {
            get 
            { 
                return this.DataContext as NavigationPaneViewModel; 
            }
            set { this.DataContext = value; }
        }
    }
}
