/*
 * Plain data holders for the shell's new-project menu. ShellFileManager.Initialize builds one
 * HardwareType for each distinct hardware name found in module metadata. Each HardwareType holds
 * one ModuleType per module, and its NewCommand closes any open project before opening that
 * module.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace AlmeTro.MainShell.FileManager
{
    public class HardwareType
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        
        private ObservableCollection<ModuleType> _Modules;
        public ObservableCollection<ModuleType> Modules
        {
            get { return _Modules; }
            set { _Modules = value; }
        }
    }

    public class ModuleType
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private ICommand _NewCommand;
        public ICommand NewCommand
        {
            get { return _NewCommand; }
            set { _NewCommand = value; }
        }
    }
   
}
