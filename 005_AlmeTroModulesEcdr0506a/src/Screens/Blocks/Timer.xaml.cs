using System.ComponentModel.Composition;

#region Using Directives

using System.Windows;
using System.Windows.Controls;

#endregion

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Interaction logic for Timer.xaml.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class TimerB : UserControl
    {
        /// <summary>
        /// TimerB ViewModel exposed to XAML via MEF and DataContext binding.
        /// </summary>
        [Import]
        private TimerBViewModel ViewModel
        {
            get { return DataContext as TimerBViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Active service of this screen.
        /// </summary>
        public int ele
        {
            get { return ViewModel.ele; }
            set { ViewModel.ele = value; }
        }

        /// <summary>
        /// Constructor for the timer user control.
        /// </summary>
        public TimerB()
        {
            InitializeComponent();

            // Must not be null when needed by MEF.
            DataContext = null;
        }
    }
}
