/*
 * Edits one CAN transmit element's settings (mode, identifier, start bit, data length, timeout) by
 * reading and writing parameters found by element number; element n's values sit at SPNs 10002 +
 * 7n through 10006 + 7n. The element number must be set through ele first: until it holds a valid
 * element, getters return zero and setters do nothing. ID, IDhex, PGN, PGNhex, DA, DAhex and
 * EcdrPDO are all views of bit fields within the one stored identifier, so each setter raises
 * change notifications for the other views. Enable chooses J1939 (1) or CANopen (2), which changes
 * range checks and visibility. A PDU flag picks the J1939 PDU1 or PDU2 layout, and a nonzero
 * CANopen node ID makes the ID derived rather than typed.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Serialization;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using System.Windows;
using System.Globalization;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    [Export]
    public class CAN_TxBViewModel : InformationViewModel
    {
        #region Private Properties
        /// <summary>
        /// 255 marks no element selected; every accessor checks it before looking up a parameter,
        /// so until ele is set, getters give 0 (or "0") and setters do nothing.
        /// </summary>
        private int _ele = 255;
        /// <summary>
        /// Valid element numbers run from 0 to 35; any other value passed to ele becomes 255.
        /// </summary>
        private readonly int _MaxElements = 36;
        #endregion
        #region Public Properties
        // Element #
        public int ele
        {
            // Element #
            get { return _ele; }
            // The element is stored before Enable and the ID lookup are read, because both index
            // their parameters by _ele; the notifications then make bound views reread every field
            // for the new element, including after an abort to 255.
            set
            {
                if (value < 0 || value > _MaxElements - 1)
                    value = 255;		// Abort
                _ele = value;
                if (_ele != 255)
                {
                    if (Enable == 1)
                    {
                        // Element n's identifier is SPN 10003 + 7n, so element 2 reads SPN 10017;
                        // an ID of 0xF000 or above selects PDU2 and a lower ID selects PDU1. In
                        // any other mode the PDU flag keeps its value from the previous element.
                        Parm p = GetAndMonitorParameter((SPN) (10003 + _ele*7), "ele");
                        if (p != null)
                        {
                            if (p.DefaultValue >= 0xF000)
                                PDU = true;
                            else
                                PDU = false;
                        }
                    }
                }
                FirePropertyChanged("Enable");
                FirePropertyChanged("EN_Visibility");
                FirePropertyChanged("ID");
                FirePropertyChanged("IDhex");
                FirePropertyChanged("StartBit");
                FirePropertyChanged("DataLength");
                FirePropertyChanged("TimeOut");
                FirePropertyChanged("PGN");
                FirePropertyChanged("DA");
                FirePropertyChanged("PGNhex");
                FirePropertyChanged("DAhex");
                FirePropertyChanged("IsPDU_1");
                FirePropertyChanged("IsPDU_2");
                FirePropertyChanged("IsJ1939");
                FirePropertyChanged("IsCANOPEN");
                FirePropertyChanged("J1939Visibility");
                FirePropertyChanged("J1939VisibilityC");
                FirePropertyChanged("CANOPENVisibility");
                FirePropertyChanged("PDU1_Visibility");
                FirePropertyChanged("PDU2_Visibility");
                FirePropertyChanged("EcdrNodeID");
                FirePropertyChanged("IDEnabled");
                FirePropertyChanged("IDVisibility");
            }
        }
        // Enable
        public int Enable
        {
            // Mode code from SPN 10002 + 7n: 1 is J1939, 2 is CANopen; 0 comes back when no
            // element is selected or the parameter is missing.
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(10002 + _ele*7), "Enable");
                    if (p != null)
                        return (int) p.DefaultValue;
                }
                return 0;
            }
            // Stored without a range check; the notifications follow because the mode decides ID
            // validation, PDU and ID visibility, and the EcdrPDO view.
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10002 + _ele*7), "Enable");
                    if (p != null)
                    {
                        p.DefaultValue = value;
                        FirePropertyChanged("EN_Visibility");
                        FirePropertyChanged("IsJ1939");
                        FirePropertyChanged("IsCANOPEN");
                        FirePropertyChanged("J1939Visibility");
                        FirePropertyChanged("J1939VisibilityC");
                        FirePropertyChanged("CANOPENVisibility");
                        FirePropertyChanged("PDU1_Visibility");
                        FirePropertyChanged("PDU2_Visibility");
                        FirePropertyChanged("IsPDU_1");
                        FirePropertyChanged("IsPDU_2");
                        FirePropertyChanged("ID");
                        FirePropertyChanged("DA");
                        FirePropertyChanged("PGN");
                        FirePropertyChanged("IDhex");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("PGNhex");
                        FirePropertyChanged("EcdrPDO");
                        FirePropertyChanged("IDEnabled");
                        FirePropertyChanged("IDVisibility");
                    }
                }
            }
        }
        // CAN Open Node ID
        public int EcdrNodeID
        {
            // When the stored node ID lies outside its parameter limits, the low limit is written
            // back into the parameter, so reading this getter can change stored data; each read
            // also raises notifications for IDEnabled, IDVisibility and EcdrPDO.
            get
            {
                int nodeid = 0;

                Parm p = GetAndMonitorParameter(SPN.CanOpenNodeID, "EcdrNodeID");
                if(p != null)
                {
                    if (p.DefaultValue > p.HighLimit || p.DefaultValue < p.LowLimit)
                        p.DefaultValue = p.LowLimit;
                    nodeid = (int) p.DefaultValue;
                }
                FirePropertyChanged("IDEnabled");
                FirePropertyChanged("IDVisibility");
                FirePropertyChanged("EcdrPDO");
                return (nodeid);
            }
        }
        // Arbitration ID
        public int EcdrPDO
        {
            // Gives the PDO base of the identifier with the node ID removed: masking with 0xFF80
            // clears the low seven bits, so ID 0x285 yields 0x280.
            get
            {
                // Erase node id
                int _id = (int)ID;
                int nodeid = 0;

                Parm p = GetAndMonitorParameter(SPN.CanOpenNodeID, "EcdrPDO");
                if (p != null)
                {
                    if (p.DefaultValue > p.HighLimit || p.DefaultValue < p.LowLimit)
                        p.DefaultValue = p.LowLimit;
                    nodeid = (int)p.DefaultValue;
                }
                // If node ID changed in ECDr or PDO wrong
                if (_id != (0x180 | nodeid) &&
                    _id != (0x280 | nodeid) &&
                    _id != (0x380 | nodeid) &&
                    _id != (0x480 | nodeid) && 
                    !IDEnabled)										// And we are enabled
                {
                    // Reached only in CANopen mode with a nonzero node ID (IDEnabled false) when
                    // the ID is not one of the four bases ORed with that node; for example, node 5
                    // with ID 0x300 is rewritten to 0x185 and the getter returns 0x180. Writing
                    // through ID also runs its range check and notifications.
                    _id = 0x180 | nodeid;							// Set PDO
                    ID = (uint)_id;
                }
                return (_id & 0xff80);
            }
            // Only the four PDO bases 0x180, 0x280, 0x380 and 0x480 are accepted, ORed with the
            // node ID, so 0x380 with node 0x12 stores 0x392; other values, or an ID the user may
            // edit, leave the stored ID as it is.
            set
            {
                // Get node id
                int nodeid = 0;
                Parm np = GetAndMonitorParameter(SPN.CanOpenNodeID, "EcdrPDO");
                if (np != null)
                {
                    if (np.DefaultValue > np.HighLimit || np.DefaultValue < np.LowLimit)
                        np.DefaultValue = np.LowLimit;
                    nodeid = (int)np.DefaultValue;
                }

                switch(value)
                {
                    case 0x180:
                    case 0x280:
                    case 0x380:
                    case 0x480:
                        if (!IDEnabled)										// And we are enabled
                        {
                            ID = (uint)(value | nodeid);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        // 29 or 11 bit identifier
        public uint ID
        {
            // Before returning, the stored identifier is repaired when it breaks the current mode:
            // in CANopen a nonzero ID outside 385..1407 (0x181..0x57F) is reset to 385, and in
            // J1939 PDU2 an ID below 0xF000 is raised to 0xF000, with notifications for the views
            // that read it. Zero is allowed in CANopen.
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10003 + _ele*7), "ID");
                    if (p != null)
                    {
                        if (IsCANOPEN && p.DefaultValue != 0 && (p.DefaultValue < 385 || p.DefaultValue > 1407))
                        {
                            p.DefaultValue = 385;
                            FirePropertyChanged("PGN");
                            FirePropertyChanged("PGNhex");
                            FirePropertyChanged("DA");
                            FirePropertyChanged("DAhex");
                            FirePropertyChanged("IDhex");
                            FirePropertyChanged("EcdrPDO");
                        }
						else if (IsJ1939 && IsPDU_2 && p.DefaultValue < 0xf000)
						{
							p.DefaultValue = 0xf000;
							FirePropertyChanged("PGN");
							FirePropertyChanged("PGNhex");
							FirePropertyChanged("DA");
							FirePropertyChanged("DAhex");
							FirePropertyChanged("IDhex");
						}
                        return ((uint) p.DefaultValue);
                    }
                }
                return (0);
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10003 + _ele*7), "ID");
                    if (p != null)
                    {
                        // The same mode ranges as the getter are passed to CheckLimits before
                        // storing; a zero CANopen ID skips the check, and J1939 PDU1 and mode 0
                        // get no check here.
                        if (IsJ1939 && IsPDU_2)
                            CheckLimits(value, 0xf000, 0xffff);
                        else if (IsCANOPEN && value != 0)
                            CheckLimits(value, 385, 1407);
                        p.DefaultValue = value;
                        FirePropertyChanged("PGN");
                        FirePropertyChanged("PGNhex");
                        FirePropertyChanged("DA");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("IDhex");
                    }
                }
            }
        }
        // 29 or 11 bit identifier - Hex string
        public string IDhex
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10003 + _ele*7), "IDhex");
                    if (p != null)
                    {
                        // Uppercase hex with no prefix, and without the mode repairs that the ID
                        // getter applies.
                        return (((int) p.DefaultValue).ToString("X"));
                    }
                }
                return (0.ToString("X"));
            }
            set
            {
                if (_ele != 255)
                {
                    // int.Parse with HexNumber accepts bare hex digits only, so a 0x prefix or a
                    // non-hex character throws FormatException before anything is stored.
                    int temp = int.Parse(value, NumberStyles.HexNumber);
                    Parm p = GetAndMonitorParameter((SPN) (10003 + _ele*7), "IDhex");
                    if (p != null)
                    {
						// Same ranges as the ID setter, but CheckLimitsHex throws
						// ArgumentException with the bounds in hex, and the throw happens before
						// the parameter is written.
						if (IsJ1939 && IsPDU_2)
							CheckLimitsHex(temp, 0xf000, 0xffff);
						else if (IsCANOPEN && temp != 0)
							CheckLimitsHex(temp, 385, 1407);
                        p.DefaultValue = (uint) temp;
                        FirePropertyChanged("PGN");
                        FirePropertyChanged("PGNhex");
                        FirePropertyChanged("DA");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("ID");
                    }
                }
            }
        }
        // Parameter Group Number
        public uint PGN
        {
            // Returns bits 8..15 of the stored ID. In J1939 PDU1 a byte above 0xEF is cleared and
            // written back, so a stored 0xF123 becomes 0x0023 and PGN reads 0.
            get
            {
                uint value = 0;
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10003 + _ele*7), "PGN");
                    if (p != null)
                    {
                        value = (uint) p.DefaultValue;
                        if (IsPDU_1 && IsJ1939)
                        {
                            uint pgn = (value >> 8) & 0xFF;
                            if (pgn > 0xef)
                            {
                                value &= 0xffff00ff;
                                p.DefaultValue = value;
                                FirePropertyChanged("ID");
                                FirePropertyChanged("IDhex");
                                FirePropertyChanged("DA");
                                FirePropertyChanged("DAhex");
                                FirePropertyChanged("PGNhex");
                            }
                        }
                    }
                }
                return ((value >> 8) & 0xff);
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10003 + _ele*7), "PGN");
                    if (p != null)
                    {
                        // Outside J1939 PDU1, the low byte is replaced by the low byte of the
                        // J1939Address parameter; in PDU1 the low byte stays as the destination
                        // address. The new value then goes into bits 8..15: stored 0x1234, address
                        // 0x21 and value 0x56 give 0x5621.
                        uint pgn = (uint) p.DefaultValue;
						Parm pj = GetAndMonitorParameter(SPN.J1939Address, "PGN");
						if (pj != null && !(IsPDU_1 && IsJ1939))
							pgn = (pgn & 0xffffff00) | ((uint) pj.DefaultValue & 0xff);
                        // The 0..0xEF range is checked after the address merge but before anything
                        // is written.
                        CheckLimits(value, 0, 0xef);
                        p.DefaultValue = (pgn & 0xffff00ff) | ((value & 0xff) << 8);
                        FirePropertyChanged("ID");
                        FirePropertyChanged("IDhex");
                        FirePropertyChanged("DA");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("PGNhex");
                    }
                }
            }
        }
        // Parameter Group Number HEX String
        public string PGNhex
        {
            get
            {
                uint value = 0;
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(10003 + _ele * 7), "PGNhex");
                    if (p != null)
                    {
                        value = (uint)p.DefaultValue;
                        // Reads the same byte as PGN but without the PDU1 repair, so it can show a
                        // byte above EF that PGN would clear.
                        value = (value >> 8) & 0xff;
                    }
                }
                return (value.ToString("X"));
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(10003 + _ele * 7), "PGNhex");
                    if (p != null)
                    {
                        // uint.Parse with HexNumber throws FormatException on non-hex text before
                        // the limits are checked; the rest mirrors the PGN setter.
                        uint temp = uint.Parse(value, NumberStyles.HexNumber);
                        uint pgn = (uint)p.DefaultValue;
						Parm pj = GetAndMonitorParameter(SPN.J1939Address, "PGNhex");
						if (pj != null && !(IsPDU_1 && IsJ1939))
							pgn = (pgn & 0xffffff00) | ((uint) pj.DefaultValue & 0xff);
                        CheckLimitsHex((int)temp, 0, 0xef);
                        p.DefaultValue = (pgn & 0xffff00ff) | ((temp & 0xff) << 8);
                        FirePropertyChanged("ID");
                        FirePropertyChanged("IDhex");
                        FirePropertyChanged("DA");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("PGN");
                        FirePropertyChanged("IDhex");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("PGNhex");
                    }
                }
            }
        }
        // Destination Address
        public uint DA
        {
            get
            {
                uint value = 0;
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10003 + _ele*7), "DA");
                    if (p != null)
                    {
                        value = (uint) p.DefaultValue;
                    }
                }
                // The destination address is the low byte of the stored ID; for example, 0x18FE21
                // gives 0x21.
                return (value & 0xFF);
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10003 + _ele*7), "DA");
                    if (p != null)
                    {
                        // The upper 24 bits are kept and only the low byte is replaced; unlike the
                        // PGN setter, the J1939Address parameter is not folded in.
                        uint pgn = (uint) p.DefaultValue & 0xffffff00;
                        CheckLimits(value, 0, 0xff);
                        p.DefaultValue = pgn | value;
                        FirePropertyChanged("ID");
                        FirePropertyChanged("IDhex");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("PGN");
                        FirePropertyChanged("PGNhex");
                    }
                }
            }
        }
        // Destination Address HEX String
        public string DAhex
        {
            get
            {
                uint value = 0;
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(10003 + _ele * 7), "DAhex");
                    if (p != null)
                    {
                        value = (uint)p.DefaultValue & 0xff;
                    }
                }
                return (value.ToString("X"));
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(10003 + _ele * 7), "DAhex");
                    if (p != null)
                    {
                        // The text is parsed before the limit check, so a string that is not hex
                        // throws FormatException rather than the range message.
                        uint temp = uint.Parse(value, NumberStyles.HexNumber);
                        uint pgn = (uint)p.DefaultValue & 0xffffff00;
                        CheckLimitsHex((int)temp, 0, 0xff);
                        p.DefaultValue = pgn | temp;
                        FirePropertyChanged("ID");
                        FirePropertyChanged("IDhex");
                        FirePropertyChanged("DA");
                        FirePropertyChanged("PGN");
                        FirePropertyChanged("PGNhex");
                    }
                }
            }
        }
        // Start Bit
        public uint StartBit
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10004 + _ele*7), "StartBit");
                    if (p != null)
                        return ((uint) p.DefaultValue);
                }
                return (0);
            }
            // Start bit and data length each cap the other, so order of edits matters: with length
            // 16 the start bit may go up to 48, with length 0 up to 63, and moving a 16-bit field
            // to start bit 56 needs the length cut to 8 first.
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10004 + _ele*7), "StartBit");
                    if (p != null)
                    {
                        uint data_length = DataLength == 0 ? 63 : 64 - DataLength;
                        CheckLimits(value, 0, data_length);
                        p.DefaultValue = value;
                    }
                }
            }
        }
        // Data Length - use function to adjust startbit high limit
        public uint DataLength
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10005 + _ele*7), "DataLength");
                    if (p != null)
                        return ((uint) p.DefaultValue);
                }
                return (0);
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10005 + _ele*7), "DataLength");
                    if (p != null)
                    {
                        // The upper bound is the bits left after the start bit, capped at 16:
                        // start bit 56 allows 8, start bit 10 allows 16; the lower bound is the
                        // parameter's own low limit.
                        uint start_bit = (uint) ((64 - StartBit < 16) ? 64 - (int) StartBit : 16);
                        CheckLimits(value, p.LowLimit, start_bit);
                        p.DefaultValue = value;
                    }
                }
            }
        }
        // Timeout
        public uint TimeOut
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10006 + _ele*7), "TimeOut");
                    if (p != null)
                        return ((uint) p.DefaultValue);
                }
                return (0);
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN) (10006 + _ele*7), "TimeOut");
                    if (p != null)
                    {
                        // TimeOut lives at SPN 10006 + 7n and is bounded only by that parameter's
                        // own limits.
                        CheckLimits(value, p.LowLimit, p.HighLimit);
                        p.DefaultValue = value;
                    }
                }
            }
        }
        // Draw a red circle on "bad" values outside the limits - throw on bad value.
        private void CheckLimitsHex(int value, int low, int high)
        {
            // Used by the hex-string setters; the message prints the bounds in hex, so 385 and
            // 1407 appear as 181 and 57F.
            if (value < low || value > high)
                throw new ArgumentException(String.Format("Value must be \nbetween \n{0} and {1} HEX.",
                    low.ToString("X"), high.ToString("X")));
        }

		/// <summary>
		/// One flag backs both IsPDU_1 and IsPDU_2, and true means PDU2. It belongs to the view
		/// model rather than to an element, and ele resets it from the ID only in J1939 mode.
		/// </summary>
		private bool PDU = true;
		// PDU1 or PDU2
		public bool IsPDU_1
		{
			get { return (!PDU); }
			set
			{
				// ID, DA and PGN are notified because their getters repair values differently for
				// PDU1 and PDU2.
				PDU = !value;
				FirePropertyChanged("ID");
				FirePropertyChanged("DA");
				FirePropertyChanged("PGN");
				FirePropertyChanged("IsPDU_2");
				FirePropertyChanged("PDU1_Visibility");
				FirePropertyChanged("PDU2_Visibility");
			}
		}
		// PDU Visibility
		public Visibility PDU1_Visibility
		{
			get { return ((IsPDU_1 && IsJ1939) ? Visibility.Visible : Visibility.Collapsed); }
		}
		// PDU1 or PDU2
		public bool IsPDU_2
		{
			get { return (PDU); }
			set
			{
				PDU = value;
				FirePropertyChanged("ID");
				FirePropertyChanged("DA");
				FirePropertyChanged("PGN");
				FirePropertyChanged("IsPDU_1");
				FirePropertyChanged("PDU1_Visibility");
				FirePropertyChanged("PDU2_Visibility");
			}
		}
        // Enable Visibility
        public Visibility EN_Visibility
        {
            get { return (Enable != 0 ? Visibility.Visible : Visibility.Collapsed); }
        }
        // PDU Visibility
        public Visibility PDU2_Visibility
        {
	        // Visible for J1939 PDU2 or for any CANopen element, since && binds tighter than ||.
	        get { return ((IsPDU_2 && IsJ1939 || IsCANOPEN) ? Visibility.Visible : Visibility.Collapsed); }
        }
        // Return if J1939 transmit
        public bool IsJ1939
        {
            // Only mode 1 counts as J1939 and only mode 2 as CANopen; any other nonzero mode still
            // shows EN_Visibility but matches neither.
            get { return (Enable == 1); }
        }
        // J1939 Visibility
        public Visibility J1939Visibility
        {
            // Hidden keeps the controls' layout space, whereas J1939VisibilityC collapses it.
            get { return (IsJ1939 ? Visibility.Visible : Visibility.Hidden); }
        }
        // J1939 Visibility
        public Visibility J1939VisibilityC
        {
            get { return (IsJ1939 ? Visibility.Visible : Visibility.Collapsed); }
        }
        // Return if CAN OPEN transmit
        public bool IsCANOPEN
        {
            get { return (Enable == 2); }
        }
        // CANOPEN Visibility
        public Visibility CANOPENVisibility
        {
            get { return (IsCANOPEN ? Visibility.Visible : Visibility.Hidden); }
        }
        // Return if 11-bit ID is modifiable
        public bool IDEnabled
        {
            // The ID stays editable unless the element is in CANopen mode with a nonzero node ID;
            // with node ID 0 the user types the ID, and otherwise EcdrPDO derives it.
            get
            {
                bool id_enabled = true;
                if (Enable == 2)
                {
                    Parm p = GetAndMonitorParameter(SPN.CanOpenNodeID, "IDEnabled");
                    if (p != null)
                    {
                        id_enabled = (p.DefaultValue == 0);
                    }
                }
                return (id_enabled);
            }
        }
        // ID Hidden Visibility
        public Visibility IDVisibility
        {
            // Inverse of IDEnabled: shown when the ID is derived from the node ID rather than
            // typed.
            get { return (IDEnabled ? Visibility.Collapsed : Visibility.Visible); }
        }
        #endregion
	}
}
