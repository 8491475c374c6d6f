/*
 * Status bar view, shared as one MEF part, whose data context is the status bar view model that
 * MEF injects.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Practices.Prism.Regions;

using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Modules.MITEZA.Device;

namespace AlmeTro.Modules.MITEZA.Screens
{
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public partial class StatusBar : UserControl
	{
		public StatusBar()
		{
			InitializeComponent();
			this.DataContext = null;
		}

		/// <summary>
		/// MEF sets this after construction, replacing the null data context set in the
		/// constructor.
		/// </summary>
		[Import]
		StatusBarViewModel ViewModel
		{
			get { return this.DataContext as StatusBarViewModel; }
			set { this.DataContext = value; }
		}
	}
}
