/*
 * Gives every configuration view model a shared, imported Project. It re-announces all bound
 * properties whenever that project raises ProjectRefreshed, so screens redraw after a reload
 * without each view model handling the event.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    using System;
    using System.ComponentModel.Composition;
    using AlmeTro.Infrastructure.ModuleRequirements;
    using AlmeTro.Modules.Ecuxxxx.XmlSerializer;

    /// <summary>
    /// Provides a base view model for configuration panels.
    /// </summary>
    public abstract class EcuxxxxConfigurationBaseViewModel : WorkspaceBaseViewModel
    {
        private Project _ProjectData;

        [Import]
        public Project ProjectData
        {
            get
            {
                return _ProjectData;
            }
            set
            {
                // Detach from the previous project first, so a replaced project no longer drives
                // this view model and the handler is never attached twice.
                if (_ProjectData != null)
                {
                    _ProjectData.ProjectRefreshed -= ProjectDataOnProjectRefresh;
                }
                SetProperty(ref _ProjectData, value);
                _ProjectData.ProjectRefreshed += ProjectDataOnProjectRefresh;
            }
        }

        /// <summary>
        /// Handler for Project Refreshed Event
        /// </summary>
        /// <param name="sender">Object sender</param>
        /// <param name="e">EventArgs parameter</param>
        protected virtual void ProjectDataOnProjectRefresh(object sender, EventArgs e)
        {
            // An empty property name tells WPF bindings that every property changed.
            FirePropertyChanged(string.Empty);
        }
    }
}
