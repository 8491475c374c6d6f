/*
 * Backs the start page: it exposes the shell file manager and the selected recent-file name, and
 * wraps actions on the recent-file list in relay commands. Opening or removing one entry needs a
 * file manager, a non-empty list and a selected name. Clearing the list needs only a non-empty
 * list. Removing and clearing first ask for Yes/No confirmation and log a trace message when the
 * user declines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.MainShell.FileManager;
using AlmeTro.Infrastructure.ModuleRequirements;
using DmcLib.Logging;



namespace AlmeTro.MainShell.Windows
{
    [Export]
    public class IntroViewModel: WorkspaceBaseViewModel
    {
        
        #region private Fields
        ShellFileManager _FileManager;
        #endregion

        #region Properties

        /// <summary>
        /// Set by MEF after construction, so the command predicates check it for null.
        /// </summary>
        [Import]
        public ShellFileManager FileManager
        {
            get { return _FileManager; }
            set { SetProperty(ref _FileManager, value); }
        }
        /// <summary>
        /// Holds a name that is compared with RecentFile.FileName when removing and passed as the
        /// path when opening.
        /// </summary>
        public string SelectedFile { get { return _SelectedFile; } set { SetProperty(ref _SelectedFile, value); } }
        string _SelectedFile;
        #endregion

        #region Commands
        public ICommand OpenRecentFileCommand { get; private set; }
        public ICommand OpenOtherFileCommand { get; private set; }
        public ICommand DeleteRecentFileCommand { get; private set; }
        public ICommand ClearRecentFilesCommand { get; private set; }

        #endregion

        #region Constructor
        public IntroViewModel()
        {

            // Delete reuses the open predicate, since both need a selected name.
            OpenRecentFileCommand = new RelayCommand(o => OpenRecentFile(), o => CanOpenRecentFile());
            OpenOtherFileCommand = new RelayCommand(o => OpenOtherFile());
            DeleteRecentFileCommand = new RelayCommand(o => DeleteRecentFile(), o => CanOpenRecentFile());
            ClearRecentFilesCommand = new RelayCommand(o => ClearRecentFileList(), o => CanEraseRecentFile());
        }
        #endregion

        #region Command Methods
        private void OpenRecentFile()
        {
            FileManager.OpenIcfFile(SelectedFile);
        }

        private void DeleteRecentFile()
        {
            if (this.FileManager.RecentFiles != null)
            {
                if (this.FileManager.RecentFiles.Count > 0)
                {

                    MessageBoxResult canContinue = System.Windows.MessageBox.Show("Remove from File History?", "", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (canContinue == MessageBoxResult.Yes)
                    {
                        foreach (RecentFile rf in this.FileManager.RecentFiles)
                        {
                            // Case-sensitive ordinal match on the file name; only the first
                            // matching entry is removed.
                            if (rf.FileName.Equals(SelectedFile))
                            {
                                this.FileManager.RecentFiles.Remove(rf);
                                // Leaving the loop right after Remove stops enumeration of a
                                // collection that has just changed, which the standard .NET
                                // collections reject with an exception.
                                break;
                            }
                        }

                    }
                    else
                    {
                        DmcObject.Log.Trace("Remove Recent File from List cancelled by user");
                        return;
                    }
                }
            }
        }

        private bool CanOpenRecentFile()
        {
            // Re-evaluated when the command requeries; false while FileManager has not been
            // imported yet.
            return FileManager != null && this.FileManager.RecentFiles.Count > 0 && !String.IsNullOrEmpty(SelectedFile);
        }

        private void OpenOtherFile()
        {
                // Runs the file manager's OpenIcfFileCommand with a null parameter instead of
                // opening a file itself.
                this.FileManager.OpenIcfFileCommand.Execute(null);
        }

        private bool CanEraseRecentFile()
        {
            return FileManager != null && this.FileManager.RecentFiles.Count > 0;
        }

        private void ClearRecentFileList()
        {
            if (this.FileManager.RecentFiles != null)
            {
                if (this.FileManager.RecentFiles.Count > 0)
                {
             
                    MessageBoxResult canContinue = System.Windows.MessageBox.Show("Erase Recent File History?", "", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (canContinue == MessageBoxResult.Yes)
                    {

                        // Empties the whole list after a single confirmation, with no prompt for
                        // each entry.
                        this.FileManager.RecentFiles.Clear();                 
                    }
                    else
                    {
                        DmcObject.Log.Trace("Erase Recent Files cancelled by user");
                        return;
                    }
                }
            }
        }


        #endregion
 
    }
}
