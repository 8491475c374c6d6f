/*
 * Code-behind for the proprietary fault grid. The Insert and Delete buttons forward to the
 * imported view model, and cell validation rejects SPN edits that are not whole numbers inside the
 * proprietary range.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class ProprietaryFaultsScreen : UserControl
    {
        public ProprietaryFaultsScreen()
        {
            InitializeComponent();

            // DataContext stays empty until MEF sets the imported ViewModel property after
            // construction, and until then ViewModel returns null.
            DataContext = null; 
        }

        [Import]
        private ProprietaryFaultsViewModel ViewModel
        {
            get
            {
                return DataContext as ProprietaryFaultsViewModel;
            }
            set
            {
                DataContext = value;
            }
        }

        private void InsertButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AddFault();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected this passes null, and DeleteFault then only saves.
            ViewModel.DeleteFault((ProprietaryFault)ConfigProprietaryFaults.SelectedItem);
        }

        private void ConfigProprietaryFaults_CellValidating(object sender, GridViewCellValidatingEventArgs e)
        {
             if ((ProprietaryFault) ConfigProprietaryFaults.SelectedItem == null)
            {
                return;
            }

            // The column is found by its header text, so renaming the header in the XAML would
            // switch this check off.
            if ((string) e.Cell.Column.Header == "SPN Number")
            {
                uint result = 0;
                // Example: "520192" and "524287" pass, while "520191", "-1", "abc" and an empty
                // entry fail either the parse or the range test and mark the cell invalid.
                if (uint.TryParse((string) e.NewValue, out result))
                {
                    if (result >= 520192 && result <= 524287)
                    {
                        return;
                    }
                }
                e.IsValid = false;
                e.ErrorMessage = string.Format("Value must be between 520192 and 524287");
            }


 
        }
    }
}
