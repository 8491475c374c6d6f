/*
 * Composes the shell's file manager with MEF from module view models that export the same metadata
 * real modules use. Tests check how modules are grouped and sorted, and how New and Exit ask the
 * open module to close and honour a refusal. They also cover how recent files are saved, loaded,
 * capped and reordered, and that embedded assemblies load and resolve. FakeModule lets each test
 * decide whether a close request succeeds and counts the requests.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure.ProjectManagement;
using AlmeTro.MainShell.FileManager;
using AlmeTro.MainShell.Windows;
using AlmeTro.Modules.Evdr0201.XmlSerializer;
using DmcLib.Wpf.Commands;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace AlmeTro.Tests
{
    /// <summary>
    /// The shell's file manager composed by MEF with module view models as the modules export them.
    /// ShellViewModel, IntroViewModel and ShellFileManager.OpenIcfFile touch WPF types (a window field,
    /// message boxes), so they cannot load under Mono and are not driven here.
    /// </summary>
    public class ShellTests
    {
        /// <summary>
        /// TryCloseModule returns Closes and counts each call in CloseRequests, and
        /// OpenModuleCommand raises ProjectOpened with the module as sender. The other members do
        /// nothing or report the module as saved and unchanged.
        /// </summary>
        public abstract class FakeModule : IOpenViewModel
        {
            public bool Closes = true;
            public int CloseRequests;
            public event PropertyChangedEventHandler PropertyChanged;
            public event EventHandler ProjectOpened;
            public IRegionManager RegionManager => null;
            public ICommand OpenModuleCommand => new RelayCommand(p => ProjectOpened?.Invoke(this, EventArgs.Empty));
            public bool TryCloseModule() { CloseRequests++; return Closes; }
            public void CloseModule() { }
            public void SaveModule(object filePath) { }
            public bool IsModuleAlreadySaved() => true;
            public bool ProjectChanged() => false;
        }

        [Export(typeof(IOpenViewModel)), HfModuleName(HfModuleName = "EVDR-0201", HfHardwareType = "ExDR-0201")]
        public class Evdr : FakeModule { }

        [Export(typeof(IOpenViewModel)), HfModuleName(HfModuleName = "ECDR-0506A-001", HfHardwareType = "ExDR-0506A")]
        public class Ecdr : FakeModule { }

        /// <summary>
        /// Efdr shares hardware type ExDR-0201 with Evdr, so the two fall into one group.
        /// </summary>
        [Export(typeof(IOpenViewModel)), HfModuleName(HfModuleName = "EFDR-0201", HfHardwareType = "ExDR-0201")]
        public class Efdr : FakeModule { }

        /// <summary>
        /// Adds ShellFileManager to the given types in a type catalog, so the container fills its
        /// imports from those parts.
        /// </summary>
        private static ShellFileManager Compose(params Type[] parts)
        {
            var container = new CompositionContainer(new TypeCatalog(parts.Concat(new[] { typeof(ShellFileManager) })));
            return container.GetExportedValue<ShellFileManager>();
        }

        [Fact]
        public void ModulesAreListedByHardwareTypeAndName()
        {
            var fileManager = Compose(typeof(Evdr), typeof(Ecdr), typeof(Efdr));

            fileManager.Initialize();

            // Groups are ordered by hardware type and modules within a group by name, so EFDR-0201
            // precedes EVDR-0201 even though Evdr was passed first.
            Assert.Equal(new[] { "ExDR-0201", "ExDR-0506A" }, fileManager.HardwareTypes.Select(h => h.Name));
            Assert.Equal(new[] { "EFDR-0201", "EVDR-0201" }, fileManager.HardwareTypes[0].Modules.Select(m => m.Name));

            // "New" on a listed module opens it, and the shell records it as the open project.
            fileManager.HardwareTypes[1].Modules[0].NewCommand.Execute(null);
            // Executing NewCommand leaves that module's view model as the manager's OpenViewModel.
            Assert.IsType<Ecdr>(fileManager.OpenViewModel);
        }

        [Fact]
        public void NewProjectOfAnotherModuleClosesTheOpenOneFirstAndCancelKeepsIt()
        {
            var fileManager = Compose(typeof(Evdr), typeof(Ecdr));
            fileManager.Initialize();
            // Flattened in group order, so news[0] belongs to EVDR-0201 and news[1] to
            // ECDR-0506A-001.
            var news = fileManager.HardwareTypes.SelectMany(h => h.Modules).Select(m => m.NewCommand).ToList();
            news[0].Execute(null);
            var evdr = (FakeModule)fileManager.OpenViewModel;

            evdr.Closes = false; // Cancel at "Save changes?"
            news[1].Execute(null);
            // A refused close keeps the open module, and the other one is not opened.
            Assert.Same(evdr, fileManager.OpenViewModel);

            evdr.Closes = true;
            news[1].Execute(null);
            Assert.IsType<Ecdr>(fileManager.OpenViewModel);
            // Each of the two attempts to open another module asked the open one once.
            Assert.Equal(2, evdr.CloseRequests);
        }

        [Fact]
        public void ExitAsksTheModuleOfTheOpenProjectToClose()
        {
            var fileManager = Compose(typeof(Evdr), typeof(Ecdr), typeof(Evdr0201Project));
            ((Evdr0201Project)fileManager.Projects.Single().Value).CreateNewProject();
            var evdr = (FakeModule)fileManager.OpenModuleViewModels.Single(m => m.Metadata.HfModuleName == "EVDR-0201").Value;
            evdr.Closes = false;

            // The open module refuses to close, so TryExitApplication returns false.
            Assert.False(fileManager.TryExitApplication());
            // After a new project is created on the real EVDR-0201 project, the manager holds the
            // module exported as EVDR-0201 as open, and the refused exit leaves it there.
            Assert.Same(evdr, fileManager.OpenViewModel);
            // Exit asked the module to close exactly once.
            Assert.Equal(1, evdr.CloseRequests);
        }

        [Fact]
        public void RecentFilesAreKeptAndMissingOnesDroppedOnLoad()
        {
            using var kept = new TempFile(".icf", "");
            using var gone = new TempFile(".icf", "");
            var fileManager = new ShellFileManager();
            fileManager.RecentFiles = new ObservableCollection<RecentFile> { new RecentFile(gone), new RecentFile(kept) };
            // The list is saved while both files exist, and one is deleted before the next load.
            fileManager.SaveRecentFiles(null);
            File.Delete(gone);

            var nextStart = new ShellFileManager();
            // Loading drops entries whose file is gone.
            nextStart.LoadRecentFiles(null);

            Assert.Equal(new[] { kept.Name }, nextStart.RecentFiles.Select(f => f.FileName));

            // Opening or saving puts a file first (its callers show dialogs, so the list update is driven directly).
            MethodInfo add = typeof(ShellFileManager).GetMethod("AddToRecentFilesList", BindingFlags.NonPublic | BindingFlags.Instance);
            // Eleven new paths are added, then one is repeated. The list keeps 10 entries, newest
            // first, so after 0 to 10 it holds 10 down to 1, with kept and 0 pushed out. Re-adding
            // 5 moves it to the front instead of listing it twice. The paths need not exist for
            // this update.
            for (int i = 0; i < 11; i++)
                add.Invoke(nextStart, new object[] { "/p/" + i + ".icf" });
            add.Invoke(nextStart, new object[] { "/p/5.icf" });

            Assert.Equal(10, nextStart.RecentFiles.Count);
            Assert.Equal(new[] { "/p/5.icf", "/p/10.icf", "/p/9.icf" }, nextStart.RecentFiles.Take(3).Select(f => f.FileName));
            Assert.DoesNotContain(nextStart.RecentFiles, f => f.FileName == kept.Name);
        }

        [Fact]
        public void EmbeddedTelerikAssembliesLoadAndResolveByName()
        {
            string[] names = { "Telerik.Windows.Controls", "Telerik.Windows.Controls.Chart", "Telerik.Windows.Controls.Data",
                "Telerik.Windows.Controls.Diagrams", "Telerik.Windows.Controls.Diagrams.Extensions", "Telerik.Windows.Controls.Docking",
                "Telerik.Windows.Controls.GridView", "Telerik.Windows.Controls.Input", "Telerik.Windows.Controls.Navigation",
                "Telerik.Windows.Data", "Telerik.Windows.Diagrams.Core" };

            // Each DLL is loaded from the MainShell resource of that name and registered under its
            // file name.
            foreach (string name in names)
                EmbeddedAssembly.Load("AlmeTro.MainShell.Resources." + name + ".dll", name + ".dll");

            foreach (string name in names)
                Assert.Equal(name, EmbeddedAssembly.Get(name + ", Version=1.0.0.0, Culture=neutral, PublicKeyToken=null").GetName().Name);
        }
    }
}
