/*
 * Start-page view shared as a single MEF instance; its DataContext is cleared in the constructor
 * and later set to the imported IntroViewModel through the private import property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;

namespace AlmeTro.MainShell.Windows
{
    /// <summary>
    /// Interaction logic for IntroScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class IntroScreen : UserControl
    {
        public IntroScreen()
        {
            this.InitializeComponent();
            this.DataContext = null;
        }

        [Import]
        IntroViewModel ViewModel
        {
            get { return this.DataContext as IntroViewModel; }
            set { this.DataContext = value; }
        }
    }
}
