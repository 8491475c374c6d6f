/*
 * Shows and edits one retained value at a time from 127 entries, each stored at SPN 19001 + ele*2,
 * and mirrors every accepted edit into the matching ServiceToolData.Retain entry.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel.Composition;
using Microsoft.Practices.ServiceLocation;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Microsoft.Win32;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;
using System.Windows.Threading;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export]
    public class RetainBViewModel : InformationViewModel
    {
        private int _ele = 255;
        private readonly int _MaxElements = 127;
        public RetainBViewModel()
        {
        }

        public int ele
        {
            get
            {
                return _ele;
            }
            set
            {
                // Indices 0 to 126 are valid; any other value becomes 255, which reads as 0 and
                // ignores writes.
                if ((value < 0) || (value > (_MaxElements - 1)))
                    value = 255;
                _ele = value;
                FirePropertyChanged("Restore_Value");
            }
        }
        public int Restore_Value 
        { 
            get
            {
                if (_ele != 255) 
                {
                    Parm p = GetAndMonitorParameter((SPN)(19001 + _ele*2), "Restore_Value");
                    if (p != null)
                        return (int)p.DefaultValue;
                    else
                        return 0;
                }
                else
                    return 0;
            }
            set
            {
                Parm p = null;
                if (_ele != 255)
                    p = GetAndMonitorParameter((SPN)(19001 + _ele*2), "Restore_Value");
                if (p != null)
                {
                    CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = (decimal)value;
                    // Retain entries are numbered from 1, so ele 5 writes SPN 19011 and Retain
                    // Index 6. First throws InvalidOperationException if no entry has that Index,
                    // after the parameter has already been updated.
                    ServiceToolData.Retain.First(p1 => p1.Index == (_ele + 1)).DefaultValue = (decimal)value;
                }
            }
        }
    }
}
