/*
 * Exposes device configuration parameters, each found by an SPN enum value, as typed properties
 * for a screen to bind to. The groups are transmit settings for an external input, two input
 * message channels A and B, and the network address and baud rate. Every accessor calls
 * GetAndMonitorParameter with the SPN and its own property name, then reads or writes that
 * parameter's DefaultValue. When no parameter comes back, getters fall back to 0, false or 250 and
 * setters change nothing. Most numeric setters check the value against the parameter's own
 * LowLimit and HighLimit, but the A and B PGN setters use CheckPGNLimits with the current
 * J1939Address.
 */
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    [Export]
    public class J1939MessageViewModel : Evdr0201WorkspaceBaseViewModel
    {
        /// <summary>
        /// Stored as 1 for true and 0 for false. Any stored value other than 1, such as 2, reads as
        /// false, and the setter writes without any limit check.
        /// </summary>
        public bool TransmitEnabled
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.TxExternalInputEnable, "TransmitEnabled");
                if(parm!=null) return parm.DefaultValue == 1;
                return false;
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.TxExternalInputEnable, "TransmitEnabled");
                if (parm != null) parm.DefaultValue = value?1:0;
            }
        }

        public uint TxExternalInputPGN
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.TxExternalInputPGN, "TxExternalInputPGN");
                // A missing parameter reads as 0, and otherwise DefaultValue is cast to uint.
                return (uint)(parm == null ? 0 : parm.DefaultValue);
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.TxExternalInputPGN, "TxExternalInputPGN");
                if (parm != null)
                {
                    // The check runs before the assignment and uses the limits carried by the
                    // parameter itself, not fixed bounds.
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
            }
        }

        public uint TxExternalInputStartBit
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.TxExternalInputStartBit, "TxExternalInputStartBit");
                return (uint)(parm == null ? 0 : parm.DefaultValue);
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.TxExternalInputStartBit, "TxExternalInputStartBit");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
            }
        }

        public uint TxExternalInputTransmissionRate
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.TxExternalInputTransmissionRate, "TxExternalInputTransmissionRate");
                return (uint)(parm == null ? 0 : parm.DefaultValue);
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.TxExternalInputTransmissionRate, "TxExternalInputTransmissionRate");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
            }
        }

        #region J1939 Input Messages

        /// <summary>
        /// This is read-only and true only when the input mode parameter equals 2, so a mode of 1
        /// or 3 reads as false. The mode cannot be changed through this view model.
        /// </summary>
        public bool AEnabled
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.AInputMode, "AEnabled");
                if (parm != null) return parm.DefaultValue == 2;
                return false;
            }
        }

        public uint APGN
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.APGN, "APGN");
                return (uint)(parm == null ? 0 : parm.DefaultValue);
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.APGN, "APGN");
                if (parm != null)
                {
                    // The PGN is validated against the current J1939Address rather than the
                    // parameter's own limits. Reading J1939Address here makes a second
                    // GetAndMonitorParameter call, for the address SPN.
                    CheckPGNLimits((decimal)value, J1939Address);
                    parm.DefaultValue = value;
                }
            }
        }

        public uint AStartBit
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.AStartBit, "AStartBit");
                return (uint)(parm == null ? 0 : parm.DefaultValue);
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.AStartBit, "AStartBit");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
            }
        }

        public uint ATimeout
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.ATimeout, "ATimeout");
                return (uint)(parm == null ? 0 : parm.DefaultValue);
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.ATimeout, "ATimeout");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
            }
        }

        public bool BEnabled
        {
            get
            {
                // This follows the same rule as AEnabled: only input mode 2 counts as enabled.
                var parm = GetAndMonitorParameter(Enums.SPN.BInputMode, "BEnabled");
                if (parm != null) return parm.DefaultValue == 2;
                return false;
            }
        }

        public uint BPGN
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.BPGN, "BPGN");
                return (uint)(parm == null ? 0 : parm.DefaultValue);
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.BPGN, "BPGN");
                if (parm != null)
                {
                    // Like APGN, the value is checked through CheckPGNLimits with the current
                    // address before it is stored.
                    CheckPGNLimits((decimal)value, J1939Address);
                    parm.DefaultValue = value;
                }
            }
        }

        public uint BStartBit
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.BStartBit, "BStartBit");
                return (uint)(parm == null ? 0 : parm.DefaultValue);
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.BStartBit, "BStartBit");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
            }
        }

        public uint BTimeout
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.BTimeout, "BTimeout");
                return (uint)(parm == null ? 0 : parm.DefaultValue);
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.BTimeout, "BTimeout");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
            }
        }
        #endregion

        #region Network Layer

        public byte J1939Address
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.J1939Address, "J1939Address");
                // A stored value of 255 or more reads as 0, so 254 reads as 254 but 255 reads as
                // 0. This keeps the byte cast in range, and a missing parameter also reads as 0.
                return (byte)((parm != null && parm.DefaultValue < 255) ? parm.DefaultValue : 0);
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.J1939Address, "J1939Address");
                if (parm != null)
                {
                    CheckLimits(value, parm.LowLimit, parm.HighLimit);
                    parm.DefaultValue = value;
                }
            }
        }

        public int BaudRate
        {
            get
            {
                var parm = GetAndMonitorParameter(Enums.SPN.BaudRate, "BaudRate");
                if (parm != null)
                {
                    // Code 2 means 500 and every other code maps to 250, including 3, unexpected
                    // codes and a missing parameter.
                    if (parm.DefaultValue == 2) return 500;
                }
                return 250;
            }
            set
            {
                var parm = GetAndMonitorParameter(Enums.SPN.BaudRate, "BaudRate");
                if (parm != null)
                {
                    // 500 is stored as code 2 and any other value as code 3. Setting 1000
                    // therefore stores 3 and reads back as 250.
                    if (value == 500)
                        parm.DefaultValue = 2;
                    else
                        parm.DefaultValue = 3;
                }
            }
        }

        #endregion
    }
}
