using System;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.Regions;

namespace AlmeTro.Infrastructure.ModuleRequirements
{
    public interface IOpenViewModel : IViewModel, INotifyPropertyChanged
    {
        IRegionManager RegionManager { get; }
        ICommand OpenModuleCommand { get; }

        /// <summary>
        /// Part of the stateing pattern: after the save / load module 
        /// dialog the "result success" deceide the next state to proceed
        /// If the result is "success": save or load module then one of the also presented commands shell to be executet:  CloseModule
        /// otherwise do nothing.
        /// </summary>
        bool TryCloseModule();
        void CloseModule();
        void SaveModule(object filePath);

        /// <summary>
        /// Check if the "project module" is already saved.
        /// Return true in case of yes otherwise false
        /// </summary>
        /// <returns></returns>
        bool IsModuleAlreadySaved();

        event EventHandler ProjectOpened;
        bool ProjectChanged();

    }
}
