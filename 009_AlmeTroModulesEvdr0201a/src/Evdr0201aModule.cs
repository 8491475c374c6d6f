/*
 * Registers this class as a Prism module through a MEF export so a module catalog can find it. Its
 * Initialize method is empty, so loading the module registers no views or services.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using AlmeTro.Modules.Evdr0201a.Enums;
using AlmeTro.Modules.Evdr0201a.Screens;
using AlmeTro.Modules.Evdr0201a.XmlSerializer;

namespace AlmeTro.Modules.Evdr0201a
{
	[ModuleExport(typeof(Evdr0201aModule))]
	public class Evdr0201aModule : IModule
	{
		public void Initialize()
		{ }
	}
}
