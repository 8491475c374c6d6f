namespace AlmeTro.Modules.Ecdr0506a.Screens
{
    /// <summary>
    /// Interaction logic for ReadingPopup.xaml
    /// </summary>
    public partial class ReadingPopup : System.Windows.Window
    {
        public ReadingPopup()
        {
            InitializeComponent();
        }
    }
}
