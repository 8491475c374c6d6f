/*
 * Code-behind for the retain block view. MEF imports RetainBViewModel into DataContext and ele is
 * forwarded to it, so ele throws NullReferenceException until that import has happened. Shared
 * creation gives one view per container.
 */
using System.Windows;
using AlmeTro.Modules.Ecdr0506a.Screens.Blocks;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public partial class RetainB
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
        public RetainB()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private RetainBViewModel ViewModel
        {
            get
            {
                return DataContext as RetainBViewModel;
            }
            set
            {
                DataContext = value;

            }
        }
    }
}
