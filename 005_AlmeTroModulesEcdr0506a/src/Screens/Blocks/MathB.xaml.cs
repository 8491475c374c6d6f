/*
 * Backs the settings view for one math block picked by ele, exposing its output-limit setting as a
 * bool over a numeric parameter. The shared MathB control forwards ele to its imported
 * MathBViewModel; changing ele raises change notices for the operation, limit and input-visibility
 * properties so bindings re-read them for the new block.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using DmcLib;
using Microsoft.Practices.Prism.MefExtensions;
using DmcLib.Wpf.Commands;
using NLog;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class MathB : UserControl
    {
        public int ele
        {
            get
            {
                return ViewModel.ele;
            }
            set
            {
                ViewModel.ele = value;
            }
        }

        public MathB()
        {
            InitializeComponent();
            this.DataContext = null;
        }

        [Import]
        private MathBViewModel ViewModel
        {
            get { return this.DataContext as MathBViewModel; }
            set { this.DataContext = value; }
        }
    }

    [Export]
    public class MathBViewModel : InformationViewModel
    {
        private int _ele = 255;
        private readonly int _MaxElements = 51;

        public int ele
        {
            get { return _ele; }
            set
            {
                // Indices 0 to 50 are kept; any other value becomes 255, which makes LimitOutput
                // read false and ignore writes.
                if (value < 0 || value > _MaxElements - 1)
                    value = 255; 

                _ele = value;

                // Update this combo box as the operation may have changed underneath it
                //
                FirePropertyChanged("MathOperation");
                FirePropertyChanged("LimitOutput");
                FirePropertyChanged("In1_Visibility");
                FirePropertyChanged("In1_Visibility2");
            }
        }

        public bool LimitOutput
        {
            get
            {
                if (_ele != 255)
                {
                    // Each math block spans five SPN entries, so block e uses
                    // MathBlock1LimitOutput + e * 5, and block 3 gives an offset of 15. A stored 0
                    // reads as false and anything else as true.
                    int parmSequence = (int)SPN.MathBlock1LimitOutput + (_ele * 5);
                    Parm p = this.GetAndMonitorParameter((SPN)parmSequence, "LimitOutput");
                    if (p != null)
                        return p.DefaultValue == 0 ? false : true;
                    else
                        return false;
                }
                else
                    return false;
            }
            set
            {
                Parm p = null;

                if (_ele != 255)
                {
                    int parmSequence = (int)SPN.MathBlock1LimitOutput + (_ele * 5);
                    p = this.GetAndMonitorParameter((SPN)parmSequence, "LimitOutput");
                }

                if (p != null)
                {
                    // Stores 1 for true and 0 for false, and raises the change notice only after a
                    // parameter was found.
                    p.DefaultValue = (decimal)(value == false ? 0 : 1);
                    FirePropertyChanged("LimitOutput");
                }
            }
        }
    }
}
