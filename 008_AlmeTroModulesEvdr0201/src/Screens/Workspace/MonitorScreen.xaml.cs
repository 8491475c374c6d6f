/*
 * Holds one time-stamped sample of A and B currents and an input signal, and provides the
 * code-behind for the monitor view. The view gets its view model through a MEF property import and
 * opens and closes a popup from button handlers.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    /// <summary>
    /// This is a plain data holder with no change notification, so bound views are not told when a
    /// property is edited in place.
    /// </summary>
    public class MonitorProgressData
    {
        #region Fields (4)

        private DateTime _timeStamp;
        private int _aCurrent;
        private int _bCurrent;
        private decimal _inputSignal;

        #endregion Fields

        #region Properties (4)

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public int ACurrent
        {
            get { return _aCurrent; }
            set { _aCurrent = value; }
        }

        public int BCurrent
        {
            get { return _bCurrent; }
            set { _bCurrent = value; }
        }

        public decimal InputSignal
        {
            get { return _inputSignal; }
            set { _inputSignal = value; }
        }

        #endregion Properties
    }


    /// <summary>
    /// Interaction logic for MonitorScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class MonitorScreen : UserControl
    {
		
        public MonitorScreen()
        {	
            this.InitializeComponent();
            // DataContext is cleared after InitializeComponent, so the view stays unbound until
            // the MEF import sets ViewModel, which assigns DataContext.
            this.DataContext = null;
        }

        [Import]
        private MonitorViewModel ViewModel
        {
            // Returns null whenever DataContext is not a MonitorViewModel.
            get{ return this.DataContext as MonitorViewModel; }
            set { this.DataContext = value; }
        }	
        private void ShowPopupOffsetClicked1(object sender, System.Windows.RoutedEventArgs e)
        {
            // The IsOpen test means a repeated click leaves an already open popup unchanged.
            if (!StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = true;
            }
        }

        private void ClosePopupClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
        }	
    }
}
