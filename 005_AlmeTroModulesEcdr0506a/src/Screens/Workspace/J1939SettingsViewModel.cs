/*
 * Exposes communication settings as bindable properties. Each property is backed by a Parm that
 * GetAndMonitorParameter fetches by its SPN and property name. Getters translate the stored
 * DefaultValue or bring it back into range. Setters run CheckLimits before storing. CanOpenNodeID
 * and CanOpenHeartbeatTO are linked: setting node ID 0 also zeroes the heartbeat, and every node
 * ID change raises a change for HBEnable, which is computed from the node ID.
 */
namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using Telerik.Windows.Data;

    using AlmeTro.Modules.Ecdr0506a.Enums;
    using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

    [Export]
    public class J1939SettingsViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        
        public byte J1939Address
        {
            get
            {
                Parm p = this.GetAndMonitorParameter(SPN.J1939Address, "J1939Address");

                // A missing parameter, or a stored value of 255 or more, reads as 0, so the byte
                // cast only happens below 255.
                if (p != null && p.DefaultValue < 255)
                    return (byte)p.DefaultValue;
                return 0;
            }
            set
            {
                Parm p = this.GetAndMonitorParameter(SPN.J1939Address, "J1939Address");
                if (p != null)
                {
                    CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = value;
                }
            }
        }

        public int BaudRate
        {
            get
            {
                Parm p = this.GetAndMonitorParameter(SPN.BaudRate, "BaudRate");
                if (p != null)
                {
                    // Stored code 2 maps to 500. Any other code, or a missing parameter, reads as
                    // 250.
                    if (p.DefaultValue == 2)
                        return 500;
                }
                return 250;
            }
            set
            {
                Parm p = this.GetAndMonitorParameter(SPN.BaudRate, "BaudRate");
                if (p != null)
                {
                    // Any value other than 500, for example 125, is stored as code 3 and so reads
                    // back as 250.
                    if (value == 500)
                        p.DefaultValue = 2;
                    else
                        p.DefaultValue = 3; //250k
                }
            }
        }

        public decimal CanOpenNodeID
        {
            get
            {
                decimal CurValue = 0;
                Parm p = this.GetAndMonitorParameter(SPN.CanOpenNodeID, "CanOpenNodeID");
                if (p != null)
                {
                    // A stored value outside the limits is reset to LowLimit during the read, so
                    // this getter can change the parameter.
                    if ((p.DefaultValue > p.HighLimit) || (p.DefaultValue < p.LowLimit))
                        p.DefaultValue = p.LowLimit;

                    CurValue = p.DefaultValue;
                }
                return CurValue;
            }
            set
            {
                Parm p = this.GetAndMonitorParameter(SPN.CanOpenNodeID, "CanOpenNodeID");
                if (p != null)
                {
                    CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = value;
                    // Node ID 0 forces the heartbeat to 0 through its own setter, which skips the
                    // limit check for 0.
                    if (value == 0)
                        this.CanOpenHeartbeatTO = 0;

                    base.FirePropertyChanged("HBEnable");
                }
            }
        }

        public decimal CanOpenHeartbeatTO
        {
            get
            {
                decimal CurValue = 0;
                Parm p = this.GetAndMonitorParameter(SPN.CanOpenHeartbeatTime, "CanOpenHeartbeatTO");
                if (p != null)
                {
                    // A value of 0 is kept even when it lies outside the limits. Any other
                    // out-of-range value is reset to 0 during the read.
                    if (((p.DefaultValue > p.HighLimit) || (p.DefaultValue < p.LowLimit)) && (p.DefaultValue != 0))
                        p.DefaultValue = 0;

                    CurValue = p.DefaultValue;
                }
                return CurValue;
            }
            set
            {
                Parm p = this.GetAndMonitorParameter(SPN.CanOpenHeartbeatTime, "CanOpenHeartbeatTO");
                if (p != null)
                {
                    if (value != 0)
                        CheckLimits(value, p.LowLimit, p.HighLimit);
                    p.DefaultValue = value;
                    base.FirePropertyChanged("CanOpenHeartbeatTO");
                }
            }
        }

        public bool HBEnable
        {
            get
            {
                // True for node IDs above 0 and below 128, such as 1 to 127. It is refreshed when
                // the CanOpenNodeID setter raises HBEnable.
                return CanOpenNodeID > 0 && CanOpenNodeID < 128;
            }
        }
    }
}
