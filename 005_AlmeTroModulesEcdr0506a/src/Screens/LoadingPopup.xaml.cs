/*
 * Code-behind for a loading popup window that only builds its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens
{
    /// <summary>
    /// Логика взаимодействия для LoadingPopup.xaml
    /// </summary>
    public partial class LoadingPopup : Window
    {
        public LoadingPopup()
        {
            InitializeComponent();
        }
    }
}
