using System.ComponentModel.Composition;
using AlmeTro.Modules.Ecdr0506a.BusinessLogic.Interfaces;
using AlmeTro.Modules.Ecdr0506a.ProjectData.Interface;

#region Using Directives

using System.Windows;
using System.Windows.Controls;
using AlmeTro.Infrastructure.Core.ViewModel;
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
