// Stand-in for Telerik UI for WPF's GridViewDataControl (a control suite): a plain WPF DataGrid that
// raises the cell edit-ended event, keeps its columns by unique name and asks a keyboard command provider.
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewDataControl : DataGrid
    {
        public GridViewDataControl()
        {
            Columns = new GridViewColumnCollection(base.Columns);
        }

        public new GridViewColumnCollection Columns { get; }

        public DefaultKeyboardCommandProvider KeyboardCommandProvider { get; set; }

        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;
        public event EventHandler<GridViewGroupedEventArgs> Grouped;
        public event EventHandler<GroupRowEventArgs> GroupRowIsExpandedChanged;

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            // CellEditEnded is queued on the Dispatcher, after the commit, with empty args, unlike
            // Telerik's, which carry the cell and old and new values.
            if (!e.Cancel && e.EditAction == DataGridEditAction.Commit)
                Dispatcher.BeginInvoke(new Action(() => CellEditEnded?.Invoke(this, new GridViewCellEditEndedEventArgs())));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var commands = KeyboardCommandProvider == null ? null : KeyboardCommandProvider.ProvideCommandsForKey(e.Key).ToList();
            if (commands == null || commands.Count == 0)
            {
                base.OnKeyDown(e);
                return;
            }
            foreach (var command in commands)
            {
                var routed = command as RoutedCommand;
                if (routed != null)
                    routed.Execute(null, this);
                else
                    command.Execute(null);
            }
            e.Handled = true;
        }
    }
}
