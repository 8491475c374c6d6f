/*
 * Wraps a recently used file path with a shortened form for display and compares entries by path,
 * so ShellFileManager can move an existing entry to the top of its list instead of adding a
 * duplicate.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace AlmeTro.MainShell.FileManager
{
    public class RecentFile
    {
        #region Constants and Externs
        /// <summary>
        /// PathCompactPathEx counts the terminating null within this limit, so DisplayName holds at
        /// most 39 visible characters, with part of a longer path replaced by an ellipsis.
        /// </summary>
        private const int MAX_DISP_LENGTH = 40;

        [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool PathCompactPathEx([Out] StringBuilder pszOut, string szPath, int cchMax, int dwFlags);
        
        #endregion

        #region Private Variables
        private string _FileName;
        private string _DisplayName;
        #endregion

        #region Public Interface
        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }

        public string DisplayName
        {
            get { return _DisplayName; }
            private set { _DisplayName = value; }
        }

        public RecentFile(string fileName)
        {
            FileName = fileName;
            var sb = new StringBuilder(MAX_DISP_LENGTH);
            PathCompactPathEx(sb, fileName, MAX_DISP_LENGTH, 0);
            DisplayName = sb.ToString();
        }

        public override bool Equals(object obj)
        {
            var rf = obj as RecentFile;
            // The comparison uses the exact path string and is case-sensitive, so paths that
            // differ only in letter case count as different files; GetHashCode follows the same
            // string.
            if (rf != null)
                return FileName == rf.FileName;
            else
                return false;
        }

        public override int GetHashCode()
        {
            return this.FileName.GetHashCode();
        }
        #endregion
    }
}
