/*
 * Code-behind for a shared MEF-exported view whose grid edits a list of security entries. Button
 * clicks and finished cell edits are forwarded to the imported SecurityViewModel, which also
 * serves as the DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    /// <summary>
    /// Interaction logic for SecurityScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SecurityScreen
    {
		public SecurityScreen()
        {
	        InitializeComponent();
			DataContext = null;
        }

		/// <summary>
		/// MEF sets this import after construction, replacing the null DataContext; the getter
		/// yields null if DataContext holds anything else.
		/// </summary>
		[Import]
		private SecurityViewModel ViewModel
		{
			get { return DataContext as SecurityViewModel; }
			set { DataContext = value; }
		}

		private void InsertButton_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.AddEntry();
		}

		private void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.DeleteEntry((XmlSerializer.Entry)ConfigSecurity.SelectedItem);
		}

		private void ConfigSecurity_CellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
		{
			// Every finished cell edit saves all entries at once.
			ViewModel.SaveEntries();
		}
    }
}
