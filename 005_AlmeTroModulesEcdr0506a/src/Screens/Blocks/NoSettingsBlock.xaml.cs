/*
 * A shared MEF-exported user control that only loads its XAML layout and carries no state or view
 * model of its own.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Interaction logic for NoSettings.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class NoSettingsBlock : UserControl
    {
        public NoSettingsBlock()
        {
            InitializeComponent();
        }
    }
}
