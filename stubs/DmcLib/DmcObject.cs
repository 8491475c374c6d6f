// Stand-in for DmcLib's DmcObject (private helper library): the shared NLog logger and its log-file settings.
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace DmcLib.Logging
{
    public class DmcObject
    {
        private static int _LogArchives = 10;
        private static string _DefaultDirectory;

        public static Logger Log { get; } = LogManager.GetLogger("DmcLib");

        /// <summary>Number of archived log files kept.</summary>
        public static int LogArchives
        {
            get { return _LogArchives; }
            set { _LogArchives = value; ConfigureFileLog(); }
        }

        /// <summary>Folder the log file is written to.</summary>
        public static string DefaultDirectory
        {
            get { return _DefaultDirectory; }
            set { _DefaultDirectory = value; ConfigureFileLog(); }
        }

        private static void ConfigureFileLog()
        {
            if (string.IsNullOrEmpty(_DefaultDirectory))
                return;

            var config = new LoggingConfiguration();
            var file = new FileTarget("file")
            {
                FileName = Path.Combine(_DefaultDirectory, "AlmeTro.log"),
                ArchiveEvery = FileArchivePeriod.Day,
                MaxArchiveFiles = _LogArchives
            };
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, file);
            LogManager.Configuration = config;
        }
    }
}
