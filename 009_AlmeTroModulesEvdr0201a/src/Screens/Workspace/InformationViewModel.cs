namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    using System.ComponentModel.Composition;
    using System.Windows;

    using AlmeTro.Infrastructure;

    using AlmeTro.Modules.Evdr0201a.Enums;
    using AlmeTro.Modules.Evdr0201a.Resources.Strings;
    using AlmeTro.Modules.Evdr0201a.XmlSerializer;

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class InformationViewModel : Evdr0201aWorkspaceBaseViewModel
    {
    }
}
