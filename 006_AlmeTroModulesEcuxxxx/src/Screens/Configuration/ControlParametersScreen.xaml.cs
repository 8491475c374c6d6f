/*
 * Code-behind for the control parameter grid. Up and Down exchange the selected parameter with the
 * row above or below in Control_OC and keep it current. The view model then repeats the exchange
 * in the project's full Control list, so the stored order matches what the grid shows.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
    using Telerik.Windows.Controls;

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ControlParametersScreen : UserControl
    {
        public ControlParametersScreen()
        {
            InitializeComponent();
            // DataContext comes only from the MEF import of ViewModel, which happens after
            // construction.
            DataContext = null;
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            Parm selectedParm = (Parm)ConfigControl.SelectedItem;
            if (selectedParm != null)
            {
                int indexSelectedItem = ViewModel.ProjectData.Control_OC.IndexOf(selectedParm);
                // Index 0 cannot move up, and -1 is refused as well.
                if (indexSelectedItem > 0)
                {
                    // Example: a parameter at index 3 moves to 2, and the row from 2 drops to 3.
                    ViewModel.ProjectData.Control_OC[indexSelectedItem] = ViewModel.ProjectData.Control_OC[indexSelectedItem-1];
                    ViewModel.ProjectData.Control_OC[indexSelectedItem-1] = selectedParm;
                    // Keeping the moved row current means a held RepeatButton keeps moving the
                    // same parameter.
                    ConfigControl.CurrentItem = selectedParm;
                    // Both positions now hold the two exchanged parameters, and the symmetric swap
                    // does not depend on their order.
                    ViewModel.SwapControlParameters(ViewModel.ProjectData.Control_OC[indexSelectedItem], ViewModel.ProjectData.Control_OC[indexSelectedItem-1]);
                }
            }
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            Parm selectedParm = (Parm)ConfigControl.SelectedItem;
            if (selectedParm != null)
            {
                int indexSelectedItem = ViewModel.ProjectData.Control_OC.IndexOf(selectedParm);
                // The bottom row cannot move down.
                if (indexSelectedItem < ViewModel.ProjectData.Control_OC.Count - 1)
                {
                    ViewModel.ProjectData.Control_OC[indexSelectedItem] = ViewModel.ProjectData.Control_OC[indexSelectedItem+1];
                    ViewModel.ProjectData.Control_OC[indexSelectedItem + 1] = selectedParm;
                    ConfigControl.CurrentItem = selectedParm;
                    ViewModel.SwapControlParameters(ViewModel.ProjectData.Control_OC[indexSelectedItem], ViewModel.ProjectData.Control_OC[indexSelectedItem + 1]);
                }
            }
        }

        [Import]
        private ControlParametersViewModel ViewModel
        {
            get
            {
                return DataContext as ControlParametersViewModel;
            }
            set
            {
                DataContext = value;
            }
        }
    }
}
