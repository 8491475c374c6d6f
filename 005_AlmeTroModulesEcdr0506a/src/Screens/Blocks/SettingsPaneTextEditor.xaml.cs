using System.ComponentModel.Composition;

#region Using Directives

using System.Windows;
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using Telerik.Windows.Diagrams.Core;

#endregion

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Interaction logic for SettingsPaneTextEditor.xaml
    /// </summary>
    public partial class SettingsPaneTextEditor : UserControl
    {
        /// <summary>
        /// Constructor for the settings pane text editor.
        /// </summary>
        public SettingsPaneTextEditor()
        {
            InitializeComponent();
        }
    }
}
