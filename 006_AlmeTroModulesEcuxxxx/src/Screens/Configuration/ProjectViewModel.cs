/*
 * Exposes the project description to the configuration screen. It also carries the imported
 * module-communication and settings view models, which MEF assigns through the [Import] setters;
 * SetProperty raises change notification for both.
 */
using System.ComponentModel.Composition;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecuxxxx.Resources.Strings;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    [Export]
    public class ProjectViewModel : EcuxxxxConfigurationBaseViewModel
    {
        private IModuleCommunicationInfo _ModuleCommunication;
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value); }
        }

        private SettingsViewModel _SettingsView;
        [Import]
        public SettingsViewModel SettingsView
        {
            get { return _SettingsView; }
            set { SetProperty(ref _SettingsView, value); }
        }

        public string Description
        {
            get
            {
                // Reads Description.Info of the loaded project, or an empty string while
                // ProjectData is null.
                if(ProjectData != null)
                    return ProjectData.Description.Info;
                return "";
            }
            set
            {
                // Writes into ProjectData rather than a backing field, so no change notification
                // is raised here.
                ProjectData.Description.Info = value;
            }
        }
    }
}
