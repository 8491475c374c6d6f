using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Interaction logic for CommentSettingsBlock.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class CommentSettingsBlock : UserControl
    {
        public CommentSettingsBlock()
        {
            InitializeComponent();

            // The pane opens for one item at a time: show the item now selected in the diagram.
            Loaded += (s, e) => GetBindingExpression(DataContextProperty)?.UpdateTarget();
        }
    }
}
