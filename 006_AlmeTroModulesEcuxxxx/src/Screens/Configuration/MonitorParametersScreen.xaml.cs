/*
 * Code-behind for the monitor parameter grid. Up and Down exchange the selected parameter with its
 * neighbour in Monitor_OC and keep it selected. They then ask the view model to make the same
 * exchange in the project's full Monitor list, so the stored order follows the grid.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;

    using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
    using Telerik.Windows.Controls;

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class MonitorParametersScreen : UserControl
    {
        public MonitorParametersScreen()
        {
            InitializeComponent();
            // DataContext is set only by the MEF import of ViewModel, which happens after
            // construction.
            DataContext = null;
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            Parm selectedParm = (Parm)ConfigMonitor.SelectedItem;
            if (selectedParm != null)
            {
                int indexSelectedItem = ViewModel.ProjectData.Monitor_OC.IndexOf(selectedParm);
                // The first row cannot move up, and an index of -1 also fails this test.
                if (indexSelectedItem > 0)
                {
                    // Example: a parameter selected at index 2 moves to 1, and the row from 1
                    // takes index 2.
                    ViewModel.ProjectData.Monitor_OC[indexSelectedItem] = ViewModel.ProjectData.Monitor_OC[indexSelectedItem-1];
                    ViewModel.ProjectData.Monitor_OC[indexSelectedItem-1] = selectedParm;
                    // Keeping the moved row current lets a held RepeatButton keep moving the same
                    // parameter.
                    ConfigMonitor.CurrentItem = selectedParm;
                    // Both indexes now hold the two exchanged parameters, and the swap is
                    // symmetric, so their order here does not matter.
                    ViewModel.SwapMonitorParameters(ViewModel.ProjectData.Monitor_OC[indexSelectedItem], ViewModel.ProjectData.Monitor_OC[indexSelectedItem-1]);
                }
            }
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            Parm selectedParm = (Parm)ConfigMonitor.SelectedItem;
            if (selectedParm != null)
            {
                int indexSelectedItem = ViewModel.ProjectData.Monitor_OC.IndexOf(selectedParm);
                // The last row, at index Count - 1, cannot move down.
                if (indexSelectedItem < ViewModel.ProjectData.Monitor_OC.Count - 1 )
                {
                    ViewModel.ProjectData.Monitor_OC[indexSelectedItem] = ViewModel.ProjectData.Monitor_OC[indexSelectedItem+1];
                    ViewModel.ProjectData.Monitor_OC[indexSelectedItem + 1] = selectedParm;
                    ConfigMonitor.CurrentItem = selectedParm;
                    ViewModel.SwapMonitorParameters(ViewModel.ProjectData.Monitor_OC[indexSelectedItem], ViewModel.ProjectData.Monitor_OC[indexSelectedItem + 1]);
                }
            }
        }

        [Import]
        private MonitorParametersViewModel ViewModel
        {
            get
            {
                return DataContext as MonitorParametersViewModel;
            }
            set
            {
                DataContext = value;
            }
        }
    }
}
