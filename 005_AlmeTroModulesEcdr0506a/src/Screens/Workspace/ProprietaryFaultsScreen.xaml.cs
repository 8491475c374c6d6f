/*
 * Hosts the grid for editing proprietary fault entries and hands its Insert and Delete button
 * clicks to the imported view model. It also checks edits to the "SPN Number" column before they
 * are committed. The view model is reached only through DataContext, so the handlers depend on the
 * import having set it.
 */
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Microsoft.Win32;
using System;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows.Controls.Primitives;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    [PartCreationPolicy(CreationPolicy.Shared),Export()]
    public partial class ProprietaryFaultsScreen : UserControl
    {
        #region Construction and initialization
        public ProprietaryFaultsScreen()
        {
            this.InitializeComponent();
            // DataContext stays empty until the imported view model is assigned through the
            // ViewModel setter.
            this.DataContext = null;
        }
        #endregion
        [Import]
        ProprietaryFaultsViewModel ViewModel
        {
            // Yields null whenever DataContext holds anything other than a
            // ProprietaryFaultsViewModel.
            get { return this.DataContext as ProprietaryFaultsViewModel; }
            set { this.DataContext = value; }
        }
        private void InsertButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModel.AddFault();
        }

        private void DeleteButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // With no row selected this passes null, and DeleteFault then removes nothing but
            // still saves.
            ViewModel.DeleteFault((ProprietaryFault)ConfigProprietaryFaults.SelectedItem);
        }

        private void ConfigProprietaryFaults_CellValidating(object sender, GridViewCellValidatingEventArgs e)
        {
            ProprietaryFault selectedFault = ConfigProprietaryFaults.SelectedItem as ProprietaryFault;
            // With no selected row the edit is accepted without any check.
            if (selectedFault == null)
                return;
            // The column is found by its header text, so a changed header silently turns this
            // check off.
            if ((string)e.Cell.Column.Header == "SPN Number")
            {
                UInt32 spnNumber;
                // For example, "520192" passes, "520191" parses but is below the range and is
                // rejected, and "abc" fails to parse and is rejected.
                if (UInt32.TryParse(Convert.ToString(e.NewValue), out spnNumber) && spnNumber >= 520192 && spnNumber <= 524266)
                    return;///New value is valid
                e.IsValid = false;
                
                e.ErrorMessage = string.Format("Value must be between 520192 and 524266");
            }
        }
    }
}
