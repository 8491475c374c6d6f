/*
 * Code-behind for the module's status bar, exported through MEF as one shared instance and built
 * from its XAML by InitializeComponent.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Efdr0201a.Screens
{
    /// <summary>
    /// The module's status bar
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public partial class StatusBar : UserControl
    {
        public StatusBar()
        {
            InitializeComponent();
        }
    }
}
