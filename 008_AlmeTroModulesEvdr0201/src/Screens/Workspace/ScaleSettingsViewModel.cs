/*
 * Holds one coil configuration object for each channel, A and B. Each is created lazily on first
 * read, and the constructor flag tells them apart: false for A, true for B. The configurations
 * report back through CoilConfigurationChanged, which turns their changes into property-change
 * notifications. On project refresh, each configuration refreshes itself, and the view model
 * re-announces both configurations plus MaxScale and DecimalPlaces so that bindings read them
 * again.
 */
using System.ComponentModel.Composition;
using AlmeTro.Modules.Evdr0201.Enums;
using AlmeTro.Modules.Evdr0201.XmlSerializer;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    [Export]
    public class ScaleSettingsViewModel : Evdr0201WorkspaceBaseViewModel
    {
        private ScaleSettingsCoilConfiguration _ACoilConfiguration;
        private ScaleSettingsCoilConfiguration _BCoilConfiguration;

        public ScaleSettingsCoilConfiguration ACoilConfiguration
        {
            get
            {
                if (this._ACoilConfiguration == null) this._ACoilConfiguration = new ScaleSettingsCoilConfiguration(this, false);
                return this._ACoilConfiguration;
            }
            // Assigning null here makes the next read build a fresh A configuration.
            set { this.SetProperty(ref this._ACoilConfiguration, value, "ACoilConfiguration"); }
        }
        public ScaleSettingsCoilConfiguration BCoilConfiguration
        {
            get
            {
                if (this._BCoilConfiguration == null) this._BCoilConfiguration = new ScaleSettingsCoilConfiguration(this, true);
                return this._BCoilConfiguration;
            }
            set { this.SetProperty(ref this._BCoilConfiguration, value, "BCoilConfiguration"); }
        }

        /// <summary>
        /// Reading ACoilConfiguration here creates A if it does not exist yet. Any argument that is
        /// not the A instance, including null, is reported as a B change.
        /// </summary>
        public void CoilConfigurationChanged(ScaleSettingsCoilConfiguration coilConfiguration)
        {
            if (coilConfiguration == this.ACoilConfiguration) this.FirePropertyChanged("ACoilConfiguration");
            else this.FirePropertyChanged("BCoilConfiguration");
        }

        /// <summary>
        /// A refreshes before B. Reading the properties here creates either configuration if it has
        /// never been read.
        /// </summary>
        protected override void ProjectDataOnProjectRefresh()
        {
            this.ACoilConfiguration.ProjectRefresh();
            this.BCoilConfiguration.ProjectRefresh();
            // Needed to refresh the visualisation
            this.FirePropertyChanged("ACoilConfiguration");
            this.FirePropertyChanged("BCoilConfiguration");

            this.FirePropertyChanged("MaxScale");
            this.FirePropertyChanged("DecimalPlaces");
        }
    }
}
