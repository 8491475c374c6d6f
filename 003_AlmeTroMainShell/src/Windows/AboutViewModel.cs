using System;
using System.IO;
using System.Reflection;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using DmcLib.Events;

using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure.ProjectManagement;
using DmcLib.Logging;

namespace AlmeTro.MainShell.Windows
{
    [Export]
    public class AboutViewModel : NotifyPropertyChanged
    {
        #region Private Members
        /// <summary>
        /// Stays null until Modules is first read, when LoadModules fills it.
        /// </summary>
        private ObservableCollection<AboutModuleInfo> _Modules;

        [Import]
        IModuleCommunicationInfo _ModuleCommunication;

        [Import]
        IModbusCommunicationInfo _ModbusCommunication;

        /// <summary>
        /// Each element carries module metadata; reading Value creates the view model, which
        /// LoadModules does to find its assembly.
        /// </summary>
        [ImportMany]
        Lazy<IOpenViewModel, IModuleMetaData>[] OpenModuleViewModels { get; set; }
        #endregion
        #region Public Properites
        public string ProductName
        {
            get
            {
                return "AlmeTro";
            }
        }

        public string Version
        {
            get
            {
                // Uses the assembly of the runtime type, so a subclass defined in another assembly
                // reports that assembly's version.
                return this.GetType().Assembly.GetName().Version.ToString();
            }
        }

        public string Copyright
        {
            get
            {
                // Returns the first attribute's text, or an empty string when the assembly
                // declares none.
                object[] attributes = this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
                if (attributes.Length > 0)
                {
                    return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
                }

                return string.Empty;
            }
        }

        public string CompanyName
        {
            get
            {
                object[] attributes = this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
                if (attributes.Length > 0)
                {
                    return ((AssemblyCompanyAttribute)attributes[0]).Company;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Built on first read. If there is no module communication import and no open-view-model,
        /// LoadModules creates no collection, so the getter returns null and tries again on each
        /// later read.
        /// </summary>
        public ObservableCollection<AboutModuleInfo> Modules
        {
            get
            {
                if (_Modules == null)
                    LoadModules();
                return _Modules;
            }
            set { SetProperty(ref _Modules, value); }
        }
        #endregion

        private void LoadModules()
        {
            if (OpenModuleViewModels.Length > 0 || _ModuleCommunication != null)
                _Modules = new ObservableCollection<AboutModuleInfo>();

            if (_ModuleCommunication != null)
            {
                _Modules.Add(new AboutModuleInfo() { Name = _ModuleCommunication.GetType().Assembly.GetName().Name, Version = _ModuleCommunication.GetType().Assembly.GetName().Version.ToString(), Path = _ModuleCommunication.GetType().Assembly.Location });
            }

            if (OpenModuleViewModels.Length > 0 || _ModbusCommunication != null)
                if (_ModbusCommunication != null)
                {
                    _Modules.Add(new AboutModuleInfo() { Name = _ModbusCommunication.GetType().Assembly.GetName().Name, Version = _ModbusCommunication.GetType().Assembly.GetName().Version.ToString(), Path = _ModbusCommunication.GetType().Assembly.Location });
                }

            if (OpenModuleViewModels.Length > 0)
            {
                foreach (Lazy<IOpenViewModel, IModuleMetaData> vm in OpenModuleViewModels)
                {
                    // The name comes from the export metadata rather than the assembly name,
                    // unlike the two communication entries.
                    _Modules.Add(new AboutModuleInfo() { Name = vm.Metadata.HfModuleName, Version = vm.Value.GetType().Assembly.GetName().Version.ToString(), Path = vm.Value.GetType().Assembly.Location });
                }
            }

        }
    }
}
