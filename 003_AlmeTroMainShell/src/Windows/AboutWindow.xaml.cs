/*
 * Hosts the About view, with the imported view model as its DataContext; closing only hides it, so
 * the one MEF-created instance can be reopened.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;

namespace AlmeTro.MainShell.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    [Export]
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        void OnClosing(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            // Cancelling the close keeps the window object usable; ShellViewModel.ShowAboutWindow
            // shows it again when it is not visible.
            cancelEventArgs.Cancel = true;
            this.Hide();
        }

        [Import]
        AboutViewModel ViewModel
        {
            get { return this.DataContext as AboutViewModel; }
            set { this.DataContext = value; }
        }
    }
}
