/*
 * Exposes one entry of a block of parameters, chosen by ele, as two bound values packed into that
 * parameter's DefaultValue. Var_ID is the low byte, and isLogged is a flag held in the high byte.
 * Setting ele picks the parameter both properties address and notifies both so bindings reread
 * them. An _ele of 255 means nothing is selected, so the accessors return 0 or false and touch no
 * parameter.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Microsoft.Practices.Prism.Regions;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export]
    public class WriteBViewModel : InformationViewModel
    {
        public int ele
        {
            get { return _ele; }
            set
            {
                // Valid indexes run from 0 to _MaxElements - 1 (0..62), and anything else, such as
                // 63 or -1, becomes the 255 sentinel.
                if (value < 0 || value > _MaxElements - 1) value = 255;
                _ele = value;
                FirePropertyChanged("Var_ID");
                FirePropertyChanged("isLogged");
            }
        }
        public int Var_ID
        {
            get
            {
                if (_ele != 255)
                {
                    // Entries sit 4 SPN numbers apart starting at 7003, so ele 2 maps to SPN 7011.
                    Parm par = GetAndMonitorParameter((SPN)((uint)7003 + _ele * 4), "Var_ID");
                    if (par != null) return (int)par.DefaultValue & 0x00FF;
                    else return 0;
                }
                return 0;
            }
            set
            {
                Parm par = null;
                if (_ele != 255)
                {
                    par = GetAndMonitorParameter((SPN)((uint)7003 + _ele * 4), "Var_ID");
                    if (par != null)
                    {
                        CheckLimits(value, par.LowLimit, par.HighLimit);
                        // Keeps the high byte, which holds the isLogged flag, and replaces only
                        // the low byte: 0x0105 with value 7 becomes 0x0107.
                        int _curdefvalue = (int)par.DefaultValue & 0xFF00;
                        par.DefaultValue = _curdefvalue + value;
                    }
                }
            }
        }
        public bool isLogged
        {
            get
            {
                if (_ele != 255)
                {
                    Parm par = GetAndMonitorParameter((SPN)((uint)7003 + _ele * 4), "isLogged");
                    if (par != null)
                    {
                        if ((int)par.DefaultValue >> 8 == 0x01)
                        {
                            return true;
                        }

                        // A high byte other than 1 is cleared here, so reading the flag can also
                        // write to the parameter.
                        par.DefaultValue = (int)par.DefaultValue & 0x00FF;
                        return false;
                    }
                    return false;
                }
                return false;
            }
            set
            {
                Parm par = null;
                if (_ele != 255)
                {
                    par = GetAndMonitorParameter((SPN)((uint)7003 + _ele * 4), "isLogged");
                    if (par != null)
                    {
                        if (!value) par.DefaultValue = (int)par.DefaultValue & 0x00FF;
                        else par.DefaultValue = ((int)par.DefaultValue & 0x00FF) | 0x0100;
                    }
                }
            }
        }

        private int _ele = 255; 
        private readonly int _MaxElements = 63; 
    }
}
