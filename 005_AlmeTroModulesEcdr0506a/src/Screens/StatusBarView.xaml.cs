using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.Device;
using System;
using AlmeTro.Infrastructure.ModuleRequirements;
using System.Windows.Threading;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens
{
    /// <summary>
    /// Object MEFed into the Ribbon based on the id.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export()]
    public partial class StatusBar : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public StatusBar()
        {
            InitializeComponent();
            this.DataContext = null;
        }

        /// <summary>
        /// ViewModel used in the user interface.
        /// </summary>
        [Import()]
        StatusBarViewModel ViewModel
        {
            get
            {
                return this.DataContext as StatusBarViewModel;
            }

            set
            {
                this.DataContext = value;
            }
        }

    }
}
