// Stand-in for Telerik UI for WPF's DefaultKeyboardCommandProvider (a control suite): by default no
// commands of its own, so the plain WPF DataGrid handles the key.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Telerik.Windows.Controls.GridView
{
    public class DefaultKeyboardCommandProvider
    {
        public DefaultKeyboardCommandProvider(GridViewDataControl grid)
        {
        }

        public virtual IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            return Enumerable.Empty<ICommand>();
        }
    }
}
