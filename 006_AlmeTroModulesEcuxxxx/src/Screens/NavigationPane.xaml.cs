/*
 * Navigation pane control, shared as one instance per container. Its DataContext starts null and
 * is set when MEF assigns the imported view model through the private ViewModel property.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecuxxxx.Screens.Configuration;
using AlmeTro.Modules.Ecuxxxx.Screens.Workspace;

namespace AlmeTro.Modules.Ecuxxxx.Screens
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class NavigationPane : UserControl
    {
        public NavigationPane()
        {
            InitializeComponent();
            this.DataContext = null;
        }

        [Import]
        private NavigationPaneViewModel ViewModel
        {
            get { return this.DataContext as NavigationPaneViewModel; }
            set { this.DataContext = value; }
        }
    }
}
