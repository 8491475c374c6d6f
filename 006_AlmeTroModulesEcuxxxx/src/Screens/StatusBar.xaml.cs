/*
 * Status bar view kept as one shared MEF part; the constructor clears DataContext, and the
 * imported StatusBarViewModel then becomes the DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecuxxxx.Screens
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class StatusBar : UserControl
    {
        public StatusBar()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private StatusBarViewModel ViewModel
        {
            get { return DataContext as StatusBarViewModel; }
            set { DataContext = value; }
        }
    }
}
