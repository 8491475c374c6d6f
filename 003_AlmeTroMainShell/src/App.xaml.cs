/*
 * Starts the application: it sets shutdown and logging options, registers the embedded UI control
 * libraries, hooks assembly resolution and then runs AlmeTroBootstrapper, which builds and shows
 * the shell. Each library is handed to EmbeddedAssembly by resource name and file name. When the
 * runtime later fails to find an assembly, CurrentDomain_AssemblyResolve asks EmbeddedAssembly for
 * it and otherwise falls back to an already loaded assembly with the same simple name.
 * CreateSplashScreen supplies the splash window to the DmcApp base.
 */
using DmcLib.Wpf;
using System;
using System.Linq;
using System.Windows;
using System.Reflection;
using DmcLib.Logging;
using AlmeTro.MainShell.Windows;

namespace AlmeTro.MainShell
{
    public partial class App : DmcApp
    {
        protected override void Start()
        {
            // Once InitializeShell makes the shell the MainWindow, closing it ends the application
            // even if other windows are still open.
            ShutdownMode = ShutdownMode.OnMainWindowClose;

            DmcObject.LogArchives = 10;
            DmcObject.DefaultDirectory = @"C:\ProgramData\Garsalix\AlmeTro\Logs\";

            // Load embedded Telerik libraries //
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Controls.Chart.dll", "Telerik.Windows.Controls.Chart.dll");
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Controls.Data.dll", "Telerik.Windows.Controls.Data.dll");
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Controls.Diagrams.dll", "Telerik.Windows.Controls.Diagrams.dll");
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Controls.Diagrams.Extensions.dll", "Telerik.Windows.Controls.Diagrams.Extensions.dll");
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Controls.dll", "Telerik.Windows.Controls.dll");
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Controls.Docking.dll", "Telerik.Windows.Controls.Docking.dll");
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Controls.GridView.dll", "Telerik.Windows.Controls.GridView.dll");
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Controls.Input.dll", "Telerik.Windows.Controls.Input.dll");
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Controls.Navigation.dll", "Telerik.Windows.Controls.Navigation.dll");
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Data.dll", "Telerik.Windows.Data.dll");
            EmbeddedAssembly.Load("AlmeTro.MainShell.Resources.Telerik.Windows.Diagrams.Core.dll", "Telerik.Windows.Diagrams.Core.dll");
      
            // Tie in the function to resolve missing assemblies //
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            // Create and run the Prism bootstrapper //
            AlmeTroBootstrapper bootstrapper = new AlmeTroBootstrapper();
            // Run composes the shell and the modules, so the resolve handler and the embedded
            // libraries are already in place when parts that reference the control libraries load.
            bootstrapper.Run();
        }

        protected override Window CreateSplashScreen()
        {
            // AlmeTroBootstrapper.InitializeShell later assigns the shell as MainWindow and shows
            // it.
            return new Windows.SplashScreen();
        }

        /// <summary>
        /// Function to handle attempts to load missing assemblies
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Look for the assembly in our list of embedded assemblies //
            Assembly assembly = EmbeddedAssembly.Get(args.Name);
            if (assembly == null)
            {
                // Look for it among the already loaded assemblies //
                assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == new AssemblyName(args.Name).Name);
            }
            // The fallback compares simple names only, so a request for version 2.0 of a library
            // is answered by a loaded 1.0 copy; returning null lets the load fail as it normally
            // would.
            return assembly;
        }
    }
}
