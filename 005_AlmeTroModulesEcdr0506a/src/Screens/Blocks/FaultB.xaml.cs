/*
 * Code-behind for the fault block view. It forwards the element index ele to the FaultBViewModel
 * that MEF imports and installs as the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using AlmeTro.Modules.Ecdr0506a.Screens.Blocks;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public partial class FaultB : UserControl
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

        public FaultB()
        {
            InitializeComponent();
            DataContext = null;
        }

        /// <summary>
        /// The import lands in DataContext, so ele works only after composition; before that,
        /// ViewModel is null and ele throws NullReferenceException.
        /// </summary>
        [Import]
        private FaultBViewModel ViewModel
        {
            get
            {
                return DataContext as FaultBViewModel;
            }
            set
            {
                DataContext = value;

            }
        }
    }
}
