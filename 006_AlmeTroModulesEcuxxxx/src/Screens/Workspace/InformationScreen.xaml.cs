/*
 * A shared, MEF-exported user control that keeps its imported InformationViewModel only as its
 * DataContext. Reading ViewModel casts DataContext back, so it yields null until the import
 * arrives.
 */
using System.ComponentModel.Composition;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Infrastructure;



namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    /// <summary>
    /// Interaction logic for InformationScreen.xaml
    /// </summary>
    /// 
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class InformationScreen : UserControl
    {
        [Import]
        InformationViewModel ViewModel { get { return DataContext as InformationViewModel; } set { DataContext = value; } }

        public InformationScreen()
        {
            InitializeComponent();
            // DataContext is left null here because MEF sets the imported view model after
            // construction.
            this.DataContext = null;
        }
    }
}
