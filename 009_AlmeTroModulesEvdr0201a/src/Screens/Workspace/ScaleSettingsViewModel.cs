/*
 * Holds two coil configurations, created lazily on first read: A with false and B with true, each
 * given this view model. A configuration reports its own changes through CoilConfigurationChanged,
 * which raises a change notice for the matching property. On a project refresh both configurations
 * are reloaded, then notices are raised for them and for MaxScale and DecimalPlaces.
 */
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
	[Export]
	public class ScaleSettingsViewModel : Evdr0201aWorkspaceBaseViewModel
	{
		ScaleSettingsCoilConfiguration _ACoilConfiguration = null;
		public ScaleSettingsCoilConfiguration ACoilConfiguration
		{
			get
			{
				if (_ACoilConfiguration == null)
					_ACoilConfiguration = new ScaleSettingsCoilConfiguration(this, false);
				return _ACoilConfiguration;
			}
			// Setting null is allowed; the next read then builds a fresh configuration.
			set { SetProperty(ref this._ACoilConfiguration, value, "ACoilConfiguration"); }
		}

		ScaleSettingsCoilConfiguration _BCoilConfiguration = null;
		public ScaleSettingsCoilConfiguration BCoilConfiguration
		{
			get
			{
				if (_BCoilConfiguration == null)
					_BCoilConfiguration = new ScaleSettingsCoilConfiguration(this, true);
				return _BCoilConfiguration;
			}
			set { SetProperty(ref this._BCoilConfiguration, value, "BCoilConfiguration"); }
		}

		public void CoilConfigurationChanged(ScaleSettingsCoilConfiguration coilConfiguration)
		{
			// Reading ACoilConfiguration may create it here, and any argument other than A, null
			// included, is reported as B.
			if (coilConfiguration == ACoilConfiguration)
				this.FirePropertyChanged("ACoilConfiguration");
			else
				this.FirePropertyChanged("BCoilConfiguration");
		}

		protected override void ProjectDataOnProjectRefresh()
		{
			// Both configurations are refreshed before any notice, so bindings read the reloaded
			// data.
			ACoilConfiguration.ProjectRefresh();
			BCoilConfiguration.ProjectRefresh();

			this.FirePropertyChanged("ACoilConfiguration");
			this.FirePropertyChanged("BCoilConfiguration");
			this.FirePropertyChanged("MaxScale");
			this.FirePropertyChanged("DecimalPlaces");
		}
	}
}
