/*
 * Part of the information view model that receives a module-communication object from MEF by
 * property import and stores it with the base class's SetProperty.
 */
using AlmeTro.Infrastructure;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    public partial class InformationViewModel : Evdr0201aWorkspaceBaseViewModel
    {
        private IModuleCommunicationInfo _ModuleCommunication;
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value); }
        }
    }
}
