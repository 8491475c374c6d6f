/*
 * Sets up the Prism MEF bootstrapper that composes the shell and its modules.
 * ConfigureAggregateCatalog fills the catalog from this assembly, the Prism assembly holding the
 * region behaviors, the assembly holding AutoPopulateExportedViewsBehavior, and a Modules folder
 * beside the executable. Prism calls it before the container is built. Prism then adds the region
 * behaviors and creates the shell from the container. Last it calls InitializeShell, which
 * registers the container, initializes the ShellViewModel and makes the shell the visible main
 * window.
 */
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Regions;
using AlmeTro.Infrastructure;
using AlmeTro.MainShell.Windows;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel.Composition;

namespace AlmeTro.MainShell
{
    public class AlmeTroBootstrapper : MefBootstrapper
    {
        protected override IRegionBehaviorFactory ConfigureDefaultRegionBehaviors()
        {
            var factory = base.ConfigureDefaultRegionBehaviors();
            // AddIfMissing leaves any behavior already registered under this key in place; the
            // registered behavior is attached to regions created afterwards.
            factory.AddIfMissing("AutoPopulateExportedViewsBehavior", typeof(AutoPopulateExportedViewsBehavior));
            return factory;
        }

        protected override DependencyObject CreateShell()
        {
            
            return Container.GetExportedValue<Shell>();
        }

        protected override void InitializeShell()
        {
            base.InitializeShell();

            // Registers the container as an export of itself, so composed parts can import the
            // CompositionContainer.
            AttributedModelServices.ComposeExportedValue(this.Container, this.Container);

            // Initialize the shell //
            ShellViewModel vm = ServiceLocator.Current.GetInstance<ShellViewModel>();
            // Runs before the reassignment below, so Initialize receives the window that is still
            // MainWindow at this point.
            vm.Initialize(App.Current.MainWindow);

            // Show the shell (and hide the splash) //
            App.Current.MainWindow = (Shell)this.Shell;
            App.Current.MainWindow.Show();
        }

        protected override void ConfigureAggregateCatalog()
        {
            base.ConfigureAggregateCatalog();

            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(AlmeTroBootstrapper).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(Microsoft.Practices.Prism.Regions.Behaviors.AutoPopulateRegionBehavior).Assembly));
            this.AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(AutoPopulateExportedViewsBehavior).Assembly));

            // Create a catalog based on a directory 
            string assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The directory of Location can be null; the fallback is then a relative path,
            // resolved against the current working directory.
            string folderPath = (assemblyLocation != null) ? Path.Combine(assemblyLocation, "Modules") : "Modules";
            
            // A missing Modules folder is not an error; only the parts in the three assemblies
            // above are then available.
            if (Directory.Exists(folderPath))
            {
                this.AggregateCatalog.Catalogs.Add(new DirectoryCatalog(folderPath));                
            }
        }
    }
}
