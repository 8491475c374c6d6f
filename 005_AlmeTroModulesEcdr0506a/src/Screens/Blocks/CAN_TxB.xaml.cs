/*
 * A shared MEF-exported user control whose ele property passes straight through to the imported
 * CAN_TxBViewModel, which MEF sets as the DataContext after construction, so callers point the one
 * view at a block element by setting ele.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using DmcLib;
using Microsoft.Practices.Prism.MefExtensions;
using DmcLib.Wpf.Commands;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Interaction logic for CAN_TxB.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class CAN_TxB : UserControl
    {
        public int ele
        {
            get
            {
                return ViewModel.ele;
            }
            set
            {
                ViewModel.ele = value;
            }
        }

        public CAN_TxB()
        {
            InitializeComponent();
            // DataContext stays null until MEF fills the private ViewModel import, so ele can only
            // be read or set once composition has run.
            this.DataContext = null;
        }

        [Import]
        private CAN_TxBViewModel ViewModel
        {
            get { return this.DataContext as CAN_TxBViewModel; }
            set { this.DataContext = value; }
        }
    }
}
