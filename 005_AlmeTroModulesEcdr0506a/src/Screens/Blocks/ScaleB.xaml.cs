/*
 * Defines a data point that pairs an input signal with an output current. Also hosts the scale
 * block view, whose DataContext becomes the shared MEF-imported ScaleBViewModel. ele selects the
 * element, and the three click handlers forward to view-model methods.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    #region ScaleSettingsDataPoint
    /// <summary>
    /// Holds one input/output pair as decimals.
    /// </summary>
    public class ScaleSettingsDataPoint
	{
		private decimal _InputSignal;
		public decimal InputSignal
		{
			get { return _InputSignal; }
			set { _InputSignal = value; }
		}

		private decimal _OutputCurrent;
		public decimal OutputCurrent
		{
			get { return _OutputCurrent; }
			set { _OutputCurrent = value; }
		}

		public ScaleSettingsDataPoint(decimal input, decimal output)
		{
			this.InputSignal = input;
			this.OutputCurrent = output;
		}
	}
    #endregion

    /// <summary>
    /// Interaction logic for ScaleB.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class ScaleB : UserControl
    {
        /// <summary>
        /// Reads and writes go through the imported view model, so it must be set first.
        /// </summary>
        public int ele { get { return ViewModel.ele; } set { ViewModel.ele = value; } }

        public ScaleB()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private ScaleBViewModel ViewModel { get { return DataContext as ScaleBViewModel; } set { DataContext = value; } }

        /// <summary>
        /// Each handler only calls the matching preset method on the view model.
        /// </summary>
        private void SingleOutputSingleSlope_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SingleOutputSingleSlope();
        }

        private void SingleOutputSingleSlopeReverse_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SingleOutputSingleSlopeReverse();
        }

        private void Linear_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.LinearScale();
        }
	}
}
