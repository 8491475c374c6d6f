/*
 * Coordinates the main window: it receives communication settings objects and the file manager
 * through MEF, fills them from the app config when constructed, and writes device and baud rate
 * back on exit. Initialize must be given the main window so that, once loaded, the file manager is
 * initialized, a command-line file is opened, and the intro screen is registered and shown if no
 * file is open. Closing goes through TryExitApplication, where the file manager can cancel before
 * the config is saved.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel.Composition;
using DmcLib.Events;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.ModuleRequirements;
using System.Configuration;
using System.Collections.Specialized;
using AlmeTro.MainShell.FileManager;

using Microsoft.Practices.Prism.Regions;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Modularity;
using DmcLib.Logging;

namespace AlmeTro.MainShell.Windows
{
	[Export]
    public class ShellViewModel : NotifyPropertyChanged
	{
        #region Import / Export Members

        /// <summary>
        /// Lazy, so the About window is created only the first time it is shown.
        /// </summary>
        [Import]
        private Lazy<AboutWindow> _AboutWindow;

        #endregion

        #region Public Properties

        public IModuleCommunicationInfo ModuleCommunication { get; private set; }
        public IModbusCommunicationInfo ModbusCommunication { get; private set; }
        public ShellFileManager FileManager { get; private set; }
		#endregion
		#region Public Commands
		public ICommand ExitApplicationCommand { get; private set; }
        public ICommand AboutCommand { get; private set; }
        #endregion

        #region Constructors
       
        /// <summary>
        /// Chains to the importing constructor with nulls; the communication settings and recent
        /// files are then skipped when the config is loaded.
        /// </summary>
        public ShellViewModel()
            : this(null, null, null)
		{
		}

        [ImportingConstructor]
        public ShellViewModel(IModuleCommunicationInfo moduleCommunication, IModbusCommunicationInfo modbusCommunication, ShellFileManager fileManager)
		{
            
            if (moduleCommunication != null)
            {
                ModuleCommunication = moduleCommunication;
            }

            if (modbusCommunication != null)
            {
                ModbusCommunication = modbusCommunication;
            }


            this.FileManager = fileManager;
            // Runs after the dependencies are stored, because it writes config values into them.
            LoadAppConfiguration();

            AboutCommand = new RelayCommand(p => ShowAboutWindow());
            ExitApplicationCommand = new RelayCommand(p => ExitApplication());

		}
        #endregion


        #region Public Methods
		public void Initialize(Window mainWindow)
        {
            mainWindow.Loaded += new RoutedEventHandler(MainWindow_Loaded);
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.FileManager.Initialize(); 

            // Element 0 is the executable path, so a count above 1 means a file argument was
            // given; semicolons are stripped from it before opening.
            if (System.Environment.GetCommandLineArgs().Count() > 1 )
            {
                this.FileManager.OpenIcfFile(System.Environment.GetCommandLineArgs()[1].Replace(";", ""));
            }

            var intro = ServiceLocator.Current.GetInstance<IntroScreen>();
            var arraysContainer = ServiceLocator.Current.GetInstance<CompositionContainer>();
            IRegionManager manager = arraysContainer.GetExportedValue<IRegionManager>();

            if (manager != null)
            {
                manager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), intro.GetType());
                // Navigates to the intro screen only when the file manager has no open view model,
                // for example when no command-line file was opened.
                if (this.FileManager.OpenViewModel == null)
                {
                    manager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri("IntroScreen", UriKind.Relative));
                }
            }
    
        }


        public bool TryExitApplication()
        {
            DmcObject.Log.Trace("Application shutdown request received");

            // The file manager decides first, and the configuration is saved only when it allows
            // the exit.
            bool canExit = this.FileManager.TryExitApplication(); 
           
            if (!canExit)
            {
                DmcObject.Log.Trace("Shutdown was cancelled by user");
                return false;
            }

            DmcObject.Log.Trace("Shutting down...");
            SaveAppConfiguration();
            return true;
        }
        #endregion

    
        #region On Fire Commands

        void ExitApplication()
        {
            // Closing the main window raises Shell.OnClosing, which calls TryExitApplication, so
            // this command gets the same confirmation and saving as the close button.
            Application.Current.MainWindow.Close();
        }

        #endregion

        #region Private Methods
        void LoadAppConfiguration()
        {
            NameValueCollection settings = ConfigurationManager.AppSettings;
            if (ModuleCommunication != null && ModuleCommunication.SupportedDevices.Length > 0)
            {
                // A missing "commDevice" key falls back to the first supported device; the Length
                // check keeps index 0 valid.
                ModuleCommunication.Device = settings["commDevice"] ?? ModuleCommunication.SupportedDevices[0];
                try
                {
                    // A missing key (null passed to Parse) or non-numeric text throws; the warning
                    // is logged and the current baud rate is kept.
                    ModuleCommunication.BaudRate = Int32.Parse(settings["baudRate"]);
                }
                catch (Exception )
                {
                    DmcObject.Log.Warn("Invalid baud rate in app config");
                }
            }


            if (ModbusCommunication  != null && ModbusCommunication.PortName != null )
            {
                // "commDevice2" selects the Modbus device, defaulting to the first element of
                // PortName.
                ModbusCommunication.Device = settings["commDevice2"] ?? ModbusCommunication.PortName.FirstOrDefault();

                try
                {
                    ModbusCommunication.Baud= Int32.Parse(settings["ModbusBaudRate"]);
                 }
                catch (Exception)
                {
                    DmcObject.Log.Warn("Invalid baud rate in app config");
                }

                try
                {
                    // The key "Slave id" contains a space; a missing or invalid value leaves
                    // Slaveid unchanged.
                    ModbusCommunication.Slaveid = Int32.Parse(settings["Slave id"]);
                }
                catch (Exception)
                {
                    DmcObject.Log.Warn("Invalid Slave id in app config");
                }
                
            }


            if (FileManager != null)
            {
                FileManager.LoadRecentFiles(settings);
            }

        }

        void SaveAppConfiguration()
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                KeyValueConfigurationCollection settings = config.AppSettings.Settings;

                // Each key is added when absent and updated otherwise, because setting Value on a
                // missing key would dereference null.
                if (settings["commDevice"] == null)
                    settings.Add("commDevice", ModuleCommunication.Device);
                else
                    settings["commDevice"].Value = ModuleCommunication.Device;
                if (settings["baudRate"] == null)
                    settings.Add("baudRate", ModuleCommunication.BaudRate.ToString());
                else
                    settings["baudRate"].Value = ModuleCommunication.BaudRate.ToString();


                if (FileManager != null)
                {
                    FileManager.SaveRecentFiles(settings);
                }

                // Writes only modified settings; a ConfigurationErrorsException from any step is
                // logged as a warning, while other exceptions propagate.
                config.Save(ConfigurationSaveMode.Modified);
            }
            catch (ConfigurationErrorsException)
            {
                DmcObject.Log.Warn("Error saving app settings");
            }

        }

        void ShowAboutWindow()
        {
            // Reading Value creates the window on first use; a visible window is left alone, and
            // one hidden by its OnClosing is shown again.
            if (_AboutWindow != null && _AboutWindow.Value != null
                && !_AboutWindow.Value.IsVisible)
                _AboutWindow.Value.Show();
        }

        #endregion
    }
}
