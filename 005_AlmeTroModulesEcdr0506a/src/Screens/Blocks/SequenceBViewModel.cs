/*
 * A view model that holds one coil configuration for each element chosen by ele from 0 to 17, plus
 * a separate configuration for the 255 "none selected" value. Each configuration is created the
 * first time TimerBlock is read while its element is selected. A change of ele, of a configuration
 * or of project data raises a TimerBlock change, so bindings read the current configuration again.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel.Composition;
using Microsoft.Practices.ServiceLocation;

using Telerik.Windows.Diagrams.Core;

using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;


namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export]
    public class SequenceBViewModel : InformationViewModel
    {
        private int _ele = 255;     // 0-17, 255=None selected
        private readonly int _MaxElements = 18;
        public int ele              // Element to be displayed
        {
            get { return _ele; }
            set { 
                // Out-of-range input such as 18 or -1 becomes 255, and _ele is assigned in every
                // case.
                if ((value < 0) || (value > _MaxElements - 1)) value = 255; _ele = value;
                FirePropertyChanged("TimerBlock");
            }
        }

        SequenceBCoilConfiguration TimerBlockNo = null;         // Instance for ele == 255
        private SequenceBCoilConfiguration[] _TimerBlock = new SequenceBCoilConfiguration[21];       // Array of coil configurations

        public SequenceBCoilConfiguration TimerBlock 
        { 
            get 
            {
                if (_ele != 255)
                {
                    if (_TimerBlock[_ele] == null) _TimerBlock[_ele] = new SequenceBCoilConfiguration(this, (uint)_ele);
                    return _TimerBlock[_ele]; 
                }
                else
                {
                    // 255 cannot index the array, so the none-selected case keeps its own
                    // instance, also created on first read.
                    if (TimerBlockNo == null) TimerBlockNo = new SequenceBCoilConfiguration(this, (uint)_ele);
                    return TimerBlockNo;
                }
            } 
            set 
            {
                // Assignments made while nothing is selected are ignored.
                if (_ele != 255)
                {
                    if (_TimerBlock[_ele] == null) _TimerBlock[_ele] = new SequenceBCoilConfiguration(this, (uint)_ele);
                    SetProperty(ref _TimerBlock[_ele], value);
                    FirePropertyChanged("TimerBlock");
                }
            } 
        }

        public void CoilConfigurationChanged(SequenceBCoilConfiguration coilConfiguration)
        {
            FirePropertyChanged("TimerBlock");
        }

        public void CheckLimits(decimal v, decimal mx, decimal mn) { base.CheckLimits(v, mx, mn); }

        public SequenceBViewModel()
        {
        }

        protected override void ProjectDataOnProjectRefresh(object sender, EventArgs e)
        {
            // Only the currently selected configuration is refreshed here.
            TimerBlock.ProjectRefresh();
            FirePropertyChanged("TimerBlock");
        }
  }
}
