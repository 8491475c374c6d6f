/*
 * Exposes one constant value per element, stored in the parameter with SPN 8001 + 2n, so element 3
 * uses SPN 8007. Setting ele selects the element and raises a notification so bound views reread
 * Constant_Value.
 */
using System.ComponentModel.Composition;
using System.Xml.Serialization;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export]
    public class VariableBViewModel : InformationViewModel
    {
        #region Private Properties
        private int _ele = 255;
        private readonly int _MaxElements = 127;
        #endregion
        #region Public Properties
        //# Element
        public int ele
        {
            // Element Number
            get { return _ele; }
            set
            {
                // Valid elements run from 0 to 126; anything else becomes 255, and Constant_Value
                // then reads 0 and ignores writes.
                if (value < 0 || value > _MaxElements - 1)
                    value = 255;		// Abort
                _ele = value;
                FirePropertyChanged("Constant_Value");
            }
        }
// Constant Value
        public int Constant_Value
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (8001 + (_ele*2)), "Constant_Value");
                    if (p != null)
                        return ((int) p.DefaultValue);
                    else
                        return (0);
                }
                else
                    return (0);
            }
            set
            {
                Parm p = null;
                if (_ele != 255)
                {
                    // Find Parm in list
                    p = GetAndMonitorParameter((SPN) (8001 + (_ele*2)), "Constant_Value");
                }
                if (p != null)
                {
                    // The new value is checked against that parameter's own low and high limits
                    // before it is stored.
                    CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = value;
                }
            }
        }
        #endregion
	}
}
