/*
 * Runs the shell's file handling. It builds the new-project menu from the imported module view
 * models, opens .icf files by reading their module type and handing them to the matching module,
 * saves and closes the active project, and keeps a recent files list stored in the application
 * settings. OpenViewModel is the shared state: a module's ProjectOpened event sets it,
 * CheckAndSetActiveProject fills it from the imported projects when it is empty, and CloseProject
 * clears it only when the module agrees to close. Initialize must run after the imports are
 * composed. LoadRecentFiles must run before any file is added, because AddToRecentFilesList does
 * nothing while RecentFiles is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DmcLib.Events;
using DmcLib.Logging;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure.ProjectManagement;
using AlmeTro.Infrastructure.XmlSerializer;
using Microsoft.Practices.Prism;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;

namespace AlmeTro.MainShell.FileManager
{
    [Export]
    public class ShellFileManager : NotifyPropertyChanged
    {
        #region Constants
        /// <summary>
        /// Upper bound on RecentFiles, applied by AddToRecentFilesList; entries loaded from the
        /// settings are not trimmed to it.
        /// </summary>
        const int NUM_RECENT_FILES = 10;
        #endregion

        #region Private Variables
        private IOpenViewModel _OpenViewModel;
        private ObservableCollection<HardwareType> _HardwareTypes;
        private ObservableCollection<RecentFile> _RecentFiles;
        #endregion

        #region Public Interface
        /// <summary>
        /// Every exported IOpenViewModel together with its module metadata; file types and projects
        /// are matched against HfModuleName, and HfHardwareType groups the new-project menu.
        /// </summary>
        [ImportMany]
        public Lazy<IOpenViewModel, IModuleMetaData>[] OpenModuleViewModels { get; set; }

        /// <summary>
        /// Scanned in order by CheckAndSetActiveProject; the first project whose ModuleType names
        /// an imported module decides the active view model.
        /// </summary>
        [ImportMany]
        public Lazy<IProjectData>[] Projects { get; set; }

        public IOpenViewModel OpenViewModel
        {
            get { return _OpenViewModel; }
            set { SetProperty(ref _OpenViewModel, value, () => OpenViewModel); }
        }

        public ObservableCollection<HardwareType> HardwareTypes
        {
            get { return _HardwareTypes; }
            set { SetProperty(ref _HardwareTypes, value, () => HardwareTypes); }
        }

        public ObservableCollection<RecentFile> RecentFiles
        {
            get { return _RecentFiles; }
            set { SetProperty(ref _RecentFiles, value, () => RecentFiles); }
        }

        /// <summary>
        /// Allow a user to open an existing configuration file
        /// </summary>
        public ICommand OpenIcfFileCommand { get; private set; }

        /// <summary>
        /// Allow a user to close a project
        /// </summary>
        public ICommand CloseProjectCommand { get; private set; }

        /// <summary>
        /// Allow a user save a configuration file
        /// </summary>
        public ICommand SaveProjectCommand { get; private set; }

        /// <summary>
        /// Allow a user to save a configuration file under a new name
        /// </summary>
        public ICommand SaveProjectAsCommand { get; private set; }
        #endregion

        #region Constructor
        public ShellFileManager()
        {
            OpenIcfFileCommand = new RelayCommand(o => BrowseFiles());
            CloseProjectCommand = new RelayCommand(o => CloseProject());
            SaveProjectCommand = new RelayCommand(o => SaveProject());
            SaveProjectAsCommand = new RelayCommand(o => SaveProjectAs());
            // Created once here; Initialize appends to this collection rather than replacing it,
            // so bindings made earlier keep the same instance.
            HardwareTypes = new ObservableCollection<HardwareType>();
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Based on the composed modules details what drop down options should be included in the shell
        /// Also for modules that have been composed a connection is made to allow the shell to be informed when an open view model appears.
        /// </summary>
        public void Initialize()
        {
            var hardwareTypes = new ObservableCollection<HardwareType>();

            foreach (var vm in OpenModuleViewModels)
            {
                // Subscribed for each module, so whichever module raises ProjectOpened becomes
                // OpenViewModel.
                vm.Value.ProjectOpened += new EventHandler(Value_ProjectOpened);
                // The open project (of this or another module) closes, asking to save, before a new one opens.
                var newCommand = new RelayCommand(o => { if (CloseOpenProject()) vm.Value.OpenModuleCommand.Execute(o); });

                // Hardware names must match exactly, including case. The list holds each name
                // once, so at most one group receives the module. Example: modules A on X, B on Y
                // and C on X give group X with A and C, and group Y with B.
                bool found = false;
                foreach (HardwareType h in hardwareTypes)
                {
                    if (h.Name == vm.Metadata.HfHardwareType)  // <=== uses metadata identifiers
                    {
                        found = true;
                        h.Modules.Add(new ModuleType{ Name = vm.Metadata.HfModuleName, NewCommand = newCommand});
                    }
                }

                if (!found)   // If the hardware type doesn't exist in the list //
                {
                    HardwareType h = new HardwareType{ 
                        Name = vm.Metadata.HfHardwareType, 
                        Modules = new ObservableCollection<ModuleType>() 
                    };
                    h.Modules.Add(new ModuleType { Name = vm.Metadata.HfModuleName, NewCommand = newCommand });
                    hardwareTypes.Add(h);
                }
            }

            // alphabetize //
            foreach(HardwareType h in hardwareTypes)
            {
                // Each module list is replaced with a sorted copy before the groups reach
                // HardwareTypes, so the menu never sees the unsorted order; HardwareType raises no
                // change notice for this swap.
                var modules = new ObservableCollection<ModuleType>();
                modules.AddRange(from m in h.Modules orderby m.Name select m);
                h.Modules = modules;
            }

            // AddRange adds the groups in name order to the existing collection without clearing
            // it, so every call adds a full set of groups.
            HardwareTypes.AddRange(from h in hardwareTypes orderby h.Name select h); 
        }

        public void LoadRecentFiles(NameValueCollection appSettings)
        {
            // A new collection replaces any list held before. Files named in the settings that no
            // longer exist on disk are dropped, and the rest keep their stored order.
            RecentFiles = new ObservableCollection<RecentFile>();

            if (Properties.Settings.Default.RecentFiles != null)
            {
                foreach (var s in Properties.Settings.Default.RecentFiles)
                {
                    if (File.Exists(s))
                        RecentFiles.Add(new RecentFile(s));
                }
            }
        }

        public void SaveRecentFiles(KeyValueConfigurationCollection settings)
        {
            // The stored collection is emptied, or created if absent, then refilled in list order
            // so the most recent file comes first on the next load; Save persists the user
            // settings.
            if (Properties.Settings.Default.RecentFiles != null)
                Properties.Settings.Default.RecentFiles.Clear();
            else
                Properties.Settings.Default.RecentFiles = new StringCollection();

            if (RecentFiles != null)
            {
                foreach (var rf in RecentFiles)
                {
                    Properties.Settings.Default.RecentFiles.Add(rf.FileName);
                }
            }

            Properties.Settings.Default.Save();
        }

        public void OpenIcfFile(string fileName)
        {
            // Only the empty string is turned away here; any other value goes on to the decryptor.
            if (fileName == string.Empty)
            {
                DmcObject.Log.Warn("Cannot open a null filepath");
                return;
            }

            string icfType = string.Empty;

            // Scope for the stream and reader; a file that cannot be decrypted or read is refused
            try
            {
            // GetDecryptorStream yields the readable XML; any exception from decrypting, reading
            // or parsing lands in the catch below, and the file is refused.
            using (var stream = AlmeTro.Infrastructure.XmlSerializer.ProjectData.GetDecryptorStream(fileName))
            {
                using (var sr = new StreamReader(stream))
                {
                    using (var reader = System.Xml.XmlReader.Create(sr))
                    {
                        // If there is no Info element, the reader ends at the end of the document,
                        // GetAttribute returns null, and the empty-type warning below is shown.
                        reader.ReadToFollowing("Info");
                        icfType = reader.GetAttribute("moduleType");
                        
                        if (string.IsNullOrEmpty(icfType))
                        {
                            DmcObject.Log.Warn("No module type specified in the selected configuration file.");
                            MessageBox.Show("No module type specified in the selected configuration file.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        // Reads the rest of the document, so malformed XML after the Info element
                        // also throws and the file is refused before any module sees it.
                        while (reader.Read())
                        {
                        }

                    }
                }
            }
            }
            catch (Exception ex)
            {
                DmcObject.Log.Warn("Xml reader exception: {0}", ex.ToString());
                MessageBox.Show("Unable to determine module type from the selected configuration file.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // This module type string is rewritten to the longer name before matching, so such
            // files open with the module registered under that name.
            if (icfType == "ECDR-0506A")
                icfType = "ECDR-0506A-001";

            foreach (var vm in OpenModuleViewModels)
            {
                // Modules are tried in import order and the first match wins; the name test
                // ignores case. Example: a file typed ecu-2032 goes either to a module named
                // ECU-2032 or to the module named exactly ECU-xxxx, whichever of the two is
                // imported first.
                if (vm.Metadata.HfModuleName.Equals(icfType, StringComparison.CurrentCultureIgnoreCase))
                {
                    // A false result means the open project stayed open, for instance because its
                    // module refused to close, and the new file is not opened.
                    if (!CloseOpenProject())
                        return;
                    vm.Value.OpenModuleCommand.Execute(fileName);
                    // CloseOpenProject left OpenViewModel null, so it is non-null here only if
                    // opening set it again, as the module's ProjectOpened event does; a failed
                    // open is kept out of the recent list.
                    if (OpenViewModel != null)
                    {
                        AddToRecentFilesList(fileName);
                    }
                    return;
                }
                else if (vm.Metadata.HfModuleName.Equals("ECU-xxxx") && ((icfType.Equals("ECU-2415", StringComparison.CurrentCultureIgnoreCase)) ||
                        (icfType.Equals("ECU-2032", StringComparison.CurrentCultureIgnoreCase)) ||
                        (icfType.Equals("ECU-2820",StringComparison.CurrentCultureIgnoreCase)) ||
                        (icfType.Equals("ECU-0710R", StringComparison.CurrentCultureIgnoreCase)) ||
                        (icfType.Equals("ECU-0710", StringComparison.CurrentCultureIgnoreCase)) ||
                        (icfType.Equals("ECU-0809", StringComparison.CurrentCultureIgnoreCase))))
                {
                    // checks for the exact type instead of version types //
                    if (!CloseOpenProject())
                        return;
                    vm.Value.OpenModuleCommand.Execute(fileName);
                    if (OpenViewModel != null)
                    {
                        AddToRecentFilesList(fileName);
                    }
                    return;
                }
            }

            // Notify the user of an invalid type //
            MessageBox.Show("Module type specified in the selected configuration file is not compatible with this application.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Looks up the active module first, so an open project not yet tracked is still offered
        /// its close. Returns false, keeping the application open, when the module refuses to
        /// close.
        /// </summary>
        public bool TryExitApplication()
        {
            CheckAndSetActiveProject();
            if (OpenViewModel != null)
            {
                if (!OpenViewModel.TryCloseModule())
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// For use with the Browse... option in the shell dropdown menu.
        /// </summary>
        void BrowseFiles()
        {
            DmcObject.Log.Trace("Beginning Open process");
            // The dialog result is not checked; a cancelled dialog leaves FileName empty, which
            // the test below catches.
            var dialog = new OpenFileDialog
            {
                Filter = "GarsaLix Impulse Configuration File(*.icf)|*.icf"
            };
            dialog.ShowDialog();

            if (string.IsNullOrEmpty(dialog.FileName))
            {
                DmcObject.Log.Trace("Open canceled, no file selected");
                return;
            }

            // A typed file name is not bound by the filter, so the extension is checked again
            // here.
            if (!dialog.FileName.EndsWith(".icf", StringComparison.CurrentCultureIgnoreCase))
            {
                DmcObject.Log.Trace("Open canceled, incorrect file extension");
                MessageBox.Show("Invalid file selected.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            OpenIcfFile(dialog.FileName);
        }

        private void CloseProject()
        {
            CheckAndSetActiveProject();
            if (OpenViewModel != null)
            {
                // OpenViewModel is cleared only when the module agrees to close, so after a
                // refused close it remains the active project.
                if (OpenViewModel.TryCloseModule())
                    OpenViewModel = null;
            }
        }

        /// <summary>
        /// Returns true when nothing was open or the open project closed, and false when the module
        /// refused to close.
        /// </summary>
        private bool CloseOpenProject()
        {
            CloseProject();
            return OpenViewModel == null;
        }

        private void SaveProject()
        {
            CheckAndSetActiveProject();
            // When the module reports it has been saved before, SaveModule gets no file name;
            // otherwise Save As asks for one.
            if (OpenViewModel.IsModuleAlreadySaved())
            {
                // Intentionally not passing a parameter //
                OpenViewModel.SaveModule(string.Empty);
            }
            else
            {
                SaveProjectAs();
            }
        }

        private void SaveProjectAs()
        {
            var dialog = new SaveFileDialog();
            dialog.Filter = "GarsaLix Impulse Configuration File(*.icf)|*.icf";
            dialog.ShowDialog();

            // Cancelling leaves FileName empty, and nothing is saved.
            if (string.IsNullOrEmpty(dialog.FileName))
            {
                DmcObject.Log.Trace("Save canceled, cannot save to _.icf");
                return;
            }

            if (!dialog.FileName.EndsWith(".icf", StringComparison.CurrentCultureIgnoreCase))
            {
                DmcObject.Log.Trace("Save canceled, incorrect file extension");
                MessageBox.Show("Invalid file selected.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The active module is looked up only after a valid name has been chosen; the saved
            // path then moves to the top of the recent list.
            CheckAndSetActiveProject();
            OpenViewModel.SaveModule(dialog.FileName);
            AddToRecentFilesList(dialog.FileName);

            DmcObject.Log.Trace("Project saved as {0}", dialog.FileName);
        }

        /// <summary>
        /// Fills an empty OpenViewModel from the imported projects. The first project in import
        /// order whose ModuleType matches an imported module's HfModuleName, ignoring case, selects
        /// that module's view model. A project whose type matches no module is skipped and the
        /// search goes on; if nothing matches, OpenViewModel stays null.
        /// </summary>
        private void CheckAndSetActiveProject()
        {
            if (OpenViewModel == null)       // There is more than one module open but no active project for (Save, Save As or Close)
            {
                foreach (var proj in Projects)
                {
                    if (proj.Value.ModuleType != null)
                    {
                        foreach (var vm in OpenModuleViewModels)
                        {
                            if (vm.Metadata.HfModuleName.Equals(proj.Value.ModuleType, StringComparison.CurrentCultureIgnoreCase))
                            {
                                DmcObject.Log.Trace("Setting active module to {0}", proj.Value.ModuleType);
                                OpenViewModel = vm.Value;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void AddToRecentFilesList(string fileName)
        {
            // While RecentFiles is null, which is the case before LoadRecentFiles runs, the file
            // is not recorded.
            if (RecentFiles != null)
            {
                var rf = new RecentFile(fileName);
                // Remove matches by FileName through RecentFile.Equals, so a file already listed
                // moves to the top instead of appearing twice. Example: with 10 entries, a new
                // file makes 11 and the entry at index 10 is dropped, while a file already listed
                // keeps the count at 10.
                RecentFiles.Remove(rf);
                RecentFiles.Insert(0, rf);
                if (RecentFiles.Count > NUM_RECENT_FILES)
                {
                    RecentFiles.RemoveAt(NUM_RECENT_FILES);
                }
            }
        }
        #endregion

        #region Event Handlers
        private void Value_ProjectOpened(object sender, EventArgs e)
        {
            // A sender that is not an IOpenViewModel sets OpenViewModel to null.
            OpenViewModel = sender as IOpenViewModel;
        }
        #endregion
    }
}
