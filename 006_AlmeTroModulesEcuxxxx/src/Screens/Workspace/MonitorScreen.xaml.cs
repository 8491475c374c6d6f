/*
 * Declares MonitorProgressData, a timestamped record of four decimal readings, and the shared,
 * MEF-exported MonitorScreen. MonitorScreen holds its imported MonitorViewModel as DataContext and
 * forwards every change in its visibility to the view model's MonitorChartHandler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    public class MonitorProgressData
    {
        public DateTime TimeStamp { get => _TimeStamp; set => _TimeStamp = value; }
        public decimal Data1 { get => _Data1; set => _Data1 = value; }
        public decimal Data2 { get => _Data2; set => _Data2 = value; }
        public decimal Data3 { get => _Data3; set => _Data3 = value; }
        public decimal Data4 { get => _Data4; set => _Data4 = value; }

        private DateTime _TimeStamp;
        private decimal _Data1;
        private decimal _Data2;
        private decimal _Data3;
        private decimal _Data4;
    }
    /// <summary>
    /// Interaction logic for MonitorScreen.xaml
    /// </summary>
    /// 
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class MonitorScreen : UserControl
    {

        [Import]
        MonitorViewModel ViewModel { get { return DataContext as MonitorViewModel; } set { DataContext = value; } }

        // Constructor
        public MonitorScreen()
        {
            InitializeComponent();
            this.DataContext = null;
        }

        private void Monitor_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the new IsVisible value boxed as a bool: true when the control appears
            // and false when it is hidden. ViewModel must already be imported here, since it is
            // read from DataContext.
            ViewModel.MonitorChartHandler((bool)e.NewValue);
        }

    }
}
