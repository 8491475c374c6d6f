/*
 * Main ribbon window, with the imported ShellViewModel as its DataContext; every close request,
 * from the title bar or the exit command, goes to that view model, which can veto it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using AlmeTro.Infrastructure.ModuleRequirements;
using System.ComponentModel.Composition;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Practices.Prism.Regions;
using AlmeTro.Infrastructure;

namespace AlmeTro.MainShell.Windows
{
    /// <summary>
    /// Interaction logic for Shell.xaml
    /// </summary>
    [Export]
    public partial class Shell : Microsoft.Windows.Controls.Ribbon.RibbonWindow
    {
        public Shell()
        {
            InitializeComponent();
        }

        void OnClosing(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            // When the view model refuses the exit, the close is cancelled and the window stays
            // open.
            if (!this.ViewModel.TryExitApplication())
                cancelEventArgs.Cancel = true;
        }

        [Import]
        ShellViewModel ViewModel
        {
            get { return this.DataContext as ShellViewModel; }
            set { this.DataContext = value; }
        }
    }
}
