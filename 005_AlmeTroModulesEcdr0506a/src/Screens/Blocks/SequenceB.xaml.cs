/*
 * A WPF user control that MEF exports as one shared instance and whose imported view model becomes
 * its DataContext; its ele property passes the element selection to that view model, and its two
 * buttons run the hot-shot and clutch profile actions on the coil configuration of the selected
 * element.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;

using System.Windows.Media.TextFormatting;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using AlmeTro.Modules.Ecdr0506a.Enums;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Interaction logic for SequenceB.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SequenceB : UserControl
    {
        public SequenceB()
        {
            this.InitializeComponent();

            // Until MEF sets the imported ViewModel, ele and the click handlers would dereference
            // null.
            this.DataContext = null;            // Delay assignment until ViewModel exists
      }

        [Import]
        SequenceBViewModel ViewModel
        {
            get { return this.DataContext as SequenceBViewModel; }
            set { this.DataContext = value; }
        }

        public int ele
        {
            get { return ViewModel.ele; }
            set { ViewModel.ele = value; }
        }

        private void HotShotProfile_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.TimerBlock.HotShotProfile();
        }

        private void ClutchProfile_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.TimerBlock.ClutchProfile();
        }
    }
}
