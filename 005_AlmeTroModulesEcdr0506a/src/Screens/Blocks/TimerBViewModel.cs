/*
 * A view model that shows the settings of one of 51 timer elements, chosen by ele, as bindable
 * properties that read and write project parameters. Each element owns five consecutive SPN
 * numbers starting at 16002 + ele * 5. The first holds the operation in its low byte and the
 * output in its high byte, and the next two hold the low and high 16-bit halves of the timeout;
 * for ele 2 these are 16012, 16013 and 16014. Every getter returns 0 while nothing is selected or
 * a parameter is missing.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel.Composition;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel;

using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.Screens.Blocks;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

using Telerik.Windows.Diagrams.Core;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export]
    public class TimerBViewModel : InformationViewModel
    {
        private int _ele = 255;     // 0-50, 255=None selected
        private readonly int _MaxElements = 51;
        public int ele              // Element to be displayed
        {
            get { return _ele; }
            set { 
                // Values outside 0-50 become 255, and every dependent property is then announced
                // so bindings read it again for the new element.
                if ((value < 0) || (value > _MaxElements - 1)) value = 255; _ele = value;
                FirePropertyChanged("TimerOp");
                FirePropertyChanged("TimerOut");
                FirePropertyChanged("Timeout");
                FirePropertyChanged("TimerOutEnable");
            }
        }

        public int TimerOp                              // Timer Operation
        {
           get
           {
                int        p  = 0;
                if (_ele != 255)
                {
                    Parm par = GetAndMonitorParameter((SPN)(16002 + _ele * 5), "TimerOp");
                    // Low byte only: a DefaultValue of 0x0102 gives operation 2.
                    if (par != null) p = (int)par.DefaultValue & 0xff;
                }
                return p;
	        }
           set
           {
                Parm par = null;
                if (_ele != 255)
                {
                    par = GetAndMonitorParameter((SPN)(16002 + _ele * 5), "TimerOp");
                }
                if (par != null)
                {
                    // Keeps the output byte and puts the new operation into the low byte, so
                    // 0x0102 with value 3 gives 0x0103.
                    var p = ((int)par.DefaultValue & 0xff00) | value;
                    // Check range 0-3
                    CheckLimits(value, 0, 3);
                    par.DefaultValue = p;
                    // Changing the operation clears the output, and TimerOutEnable is announced
                    // because it depends on the operation.
                    TimerOut = 0;
                    FirePropertyChanged("TimerOp");     //UI aktualizálása
                    FirePropertyChanged("TimerOut");       //UI aktualizálása
                    FirePropertyChanged("TimerOutEnable");       //UI aktualizálása
                }
            }
        }

        public int TimerOut                                  // Timer Output
        {
            get 
            {
                int        p = 0;
                if (_ele != 255)
                {
                    Parm par = GetAndMonitorParameter((SPN)(16002 + _ele * 5), "TimerOut");
                    // High byte only: 0x0102 gives output 1.
                    if (par != null) p = ((int)par.DefaultValue >> 8) & 0xff;
                }
                return p;
            }
            set 
            {
                if (_ele != 255)
                {
                    Parm par = GetAndMonitorParameter((SPN)(16002 + _ele * 5), "TimerOut");
                    if (par != null)
                    {
                        // Keeps the operation byte and puts the output into the high byte, so
                        // 0x0003 with value 1 gives 0x0103.
                        var p = ((int)par.DefaultValue & 0x00ff) | ((value << 8) & 0xff00);
                        // Check range 0-1
                        CheckLimits(value, 0, 1);
                        par.DefaultValue = p;
                    }
                }
            }
        }
        
        public bool TimerOutEnable                                  // Timer Output enable
        {
            get 
            {
                // Operation 3 is the only value that turns the output off.
                return (TimerOp != 3);
            }
        }

        public ulong Timeout                                  // Timeout
        {
            get 
            {
                UInt32     p = 0;
                if (_ele != 255)
                {
                    Parm par1 = GetAndMonitorParameter((SPN)(16003 + _ele * 5), "Timeout");
                    Parm par2 = GetAndMonitorParameter((SPN)(16004 + _ele * 5), "Timeout");
                    // Joins the two halves: a high half of 0x0001 and a low half of 0x86A0 give
                    // 0x000186A0, which is 100000.
                    if ((par1 != null)&&(par2 != null)) p = (((UInt32)par2.DefaultValue << 16) & 0xffff0000) | ((UInt32)par1.DefaultValue & 0xffff);
                }
                return p;
            }
            set 
            {
                if (_ele != 255)
                {
                    // Check range
                    CheckLimits(value, 0, 0xffffffff);
                    Parm par1 = GetAndMonitorParameter((SPN)(16003 + _ele * 5), "Timeout");
                    Parm par2 = GetAndMonitorParameter((SPN)(16004 + _ele * 5), "Timeout");
                    if ((par1 != null) && (par2 != null))
                    {
                        // Splits the value back into 16-bit halves, so 100000 stores 0x86A0 in the
                        // first parameter and 1 in the second.
                        par1.DefaultValue = value & 0xffff;
                        par2.DefaultValue = (value >> 16) & 0xffff;
                        
                        FirePropertyChanged("Timeout");       //UI aktualizálása
                    }
                }
            }
        }
    }
}
