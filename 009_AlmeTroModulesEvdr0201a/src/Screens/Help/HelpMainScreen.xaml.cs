using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for HelpMainScreen.xaml
    /// </summary>
    public partial class HelpMainScreen : NavigationWindow

    {
        public HelpMainScreen()
        {
            InitializeComponent();            
        
            Uri uri = new Uri("pack://application:,,,/AlmeTro.Modules.Evdr0201a;component/Screens/Help/MainPage.xaml", UriKind.Absolute);

            frame.NavigationService.Navigate(uri);
        }

        private void HelponselectedItemChanged(object sender, RoutedEventArgs e)
        {
            TreeViewItem currentitem = new TreeViewItem();
            currentitem = tree.SelectedItem as TreeViewItem;
            string tag = currentitem.Tag.ToString();
            Uri uri = new Uri("pack://application:,,,/AlmeTro.Modules.Evdr0201a;component/Screens/Help/" + tag, UriKind.Absolute);
           
            frame.NavigationService.Navigate(uri);
        }


    }
}
