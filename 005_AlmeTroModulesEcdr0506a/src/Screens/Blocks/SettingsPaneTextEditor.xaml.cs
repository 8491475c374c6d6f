using System.ComponentModel.Composition;

#region Using Directives

using System.Windows;
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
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

            // The pane opens for one item at a time: show the item now selected in the diagram.
            Loaded += (s, e) => GetBindingExpression(DataContextProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Writes the text through the block's own setter, which also names the block in the monitor lists.
        /// </summary>
        private void Text_Changed(object sender, TextChangedEventArgs e)
        {
            BlockShape shape = DataContext as BlockShape;
            string text = ((TextBox)sender).Text;
            if (shape != null && shape.CustomText != text)
                shape.CustomText = text;
        }
    }
}
