/*
 * Plain holder for a module's name, version and path as strings. The properties only store what
 * callers assign and raise no change notification, so a bound view shows only the values set
 * before binding.
 */
using System;
using System.Runtime.Versioning;
using System.IO;
using System.Windows;

namespace AlmeTro.MainShell.Windows
{
    public class AboutModuleInfo
    {
        #region Private Variables
        private string _Name;
        private string _Version;
        private string _Path;
        #endregion

        #region Public Interface
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }
        #endregion
    }
}
