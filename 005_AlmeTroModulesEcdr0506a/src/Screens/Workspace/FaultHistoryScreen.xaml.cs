/*
 * Hosts the fault history view as a shared MEF part. The constructor clears DataContext, and the
 * imported FaultHistoryViewModel then becomes DataContext, so bindings only attach once the import
 * is set.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using DmcLib.Logging;
using Microsoft.Win32;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class FaultHistoryScreen : UserControl
    {
        public FaultHistoryScreen()
        {
            InitializeComponent();
            
            DataContext = null;
       }

        [Import]
        private FaultHistoryViewModel ViewModel
        {
            get { return DataContext as FaultHistoryViewModel; }
            set { DataContext = value; }
        }
    }
}
