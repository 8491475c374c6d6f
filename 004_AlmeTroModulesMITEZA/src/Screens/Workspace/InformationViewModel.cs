/*
 * Exposes the configured number of switches for binding. Reading returns
 * ProjectData.Buttons.Number. Writing passes the value to CheckLimits with 4 and 8, stores it, and
 * then asks the located ButtonVisibility to update.
 */
using Microsoft.Practices.ServiceLocation;
using System;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
    [Export]
    public class InformationViewModel : MITEZAWorkspaceBaseViewModel
    {
        #region Properties

        public ButtonVisibility ButtonVisibility
        {
            // The instance is looked up again through the service locator on every read.
            get { return ServiceLocator.Current.GetInstance<ButtonVisibility>(); }
        }

        public Int32 NumberOfSwitches
        {
            get { return ProjectData.Buttons.Number;}
            set 
            {
                CheckLimits(value, 4, 8);
                ProjectData.Buttons.Number = value;
                ButtonVisibility.UpdateButtonVisibility();
            }
        }
        #endregion

    }
}
