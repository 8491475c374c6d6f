/*
 * Exposes one selected CAN receive element at a time to the view. Each element is a block of six
 * SPN parameters starting at 2001 + ele*6, read and written as DefaultValue through
 * GetAndMonitorParameter. The ele setter picks the element, derives the PDU format from the stored
 * identifier and raises notifications for every dependent property, so the other properties read
 * as zeros until ele is set. Enable selects the protocol mode, and that mode decides how ID, PGN
 * and DA are range-checked, corrected and shown. Several getters rewrite out-of-range stored
 * values and notify, so reading can change the parameters.
 */
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls.Diagrams;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel.Composition;
using Telerik.Windows.Diagrams.Core;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Exported to MEF so views can import it. Slot offsets per element are Enable 0, identifier 1,
    /// start bit 2, data length 3 and timeout 4, so ele 3 uses SPNs 2019 to 2023.
    /// </summary>
    [Export]
    public class CAN_RxBViewModel : InformationViewModel
    {
        /// <summary>
        /// 255 marks that no element is selected; the parameter accessors below then read as 0 or
        /// "0" and ignore writes.
        /// </summary>
        private int _ele = 255;
        /// <summary>
        /// Valid indices are 0 to 41; the ele setter turns anything else, including 42, into the
        /// 255 sentinel.
        /// </summary>
        private readonly int _MaxElements = 42;

        public int ele
        {
            get
            {
                return _ele;
            }
            set
            {
                // Out-of-range input is not rejected but becomes "no selection", e.g. -1 and 42
                // both store 255.
                if ((value < 0) || (value > (_MaxElements - 1)))
                    value = 255;
                _ele = value;

                // The PDU flag lives in no parameter. It is recomputed here from the element's
                // identifier (SPN 2002 + ele*6), but only in the J1939 modes 1 and 3; in other
                // modes the previous flag is kept.
                if (_ele != 255) 
                { 
                    if ((Enable == 1) || (Enable == 3)) 
                    { 
                        Parm p = GetAndMonitorParameter((SPN)(2002 + _ele * 6), "ele");
                        if (p != null)
                        {
                            // Identifiers of 0xF000 and above count as PDU2, e.g. 0xF004 gives
                            // PDU2 and 0xEF00 gives PDU1.
                            if (p.DefaultValue >= 0xF000)
                                PDU = true;
                            else
                                PDU = false;
                        }
                   }
                }

                // Every listed property reads through the selected element's parameters, so each
                // is re-raised here; a property left off this list would keep showing the previous
                // element's value.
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
                FirePropertyChanged("FilterSA");
                FirePropertyChanged("SA_Val");
                FirePropertyChanged("SA_ValHex");
            }
        }

        /// <summary>
        /// Mode of the element as the flags below read it: 1 and 3 are J1939, with 3 adding the
        /// source-address filter; 2 is CANopen; 0 collapses the fields through EN_Visibility.
        /// </summary>
        public int Enable
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6), "Enable");
                    if (p != null)
                        return (int)p.DefaultValue & 0xff;
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6), "Enable");
                    if (p != null)
                    {
                        // Switching to mode 3 seeds the address byte with 0xF9, so the stored
                        // value becomes 0xF903 and SA_Val reads 249. Any other mode stores the
                        // plain number, which drops a previously set address.
                        if (value == 3)
                            p.DefaultValue = (decimal)(0xF900 | value);
                        else
                            p.DefaultValue = (decimal)value;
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
                        FirePropertyChanged("FilterSA");
                        FirePropertyChanged("SA_Val");
                        FirePropertyChanged("SA_ValHex");
                    }
                }
            }
        }

        /// <summary>
        /// Checkbox view of mode 3. True selects mode 3 and false always sets mode 1, so clearing
        /// the filter also moves a CANopen or disabled element to J1939.
        /// </summary>
        public bool FilterSA 
        {
            get
            {
                return Enable == 3;
            }
            set
            {
                if (value)
                {
                    Enable = 3;
                    FirePropertyChanged("SA_Val");
                    FirePropertyChanged("SA_ValHex");
                }
                else
                {
                    Enable = 1;
                }
            }
        }

        /// <summary>
        /// Filtered source address, kept in bits 8 to 15 of the Enable parameter. It has meaning
        /// only in mode 3; in other modes it reads 0 and writes are ignored.
        /// </summary>
        public int SA_Val
        {
            get
            {
                if (_ele != 255)
                {
                    if (Enable == 3)
                    {
                        Parm p = GetAndMonitorParameter((SPN)(2001 + _ele*6), "SA_Val");
                        if (p != null)
                            return (((int)p.DefaultValue) >> 8) & 0xff;
                    }
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    if (Enable == 3)
                    {
                        CheckLimits(value,0, 254);
                        Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6), "SA_Val");
                        if (p != null)
                            p.DefaultValue = (decimal)((value << 8) | 3);
                        FirePropertyChanged("SA_ValHex");
                    }
                }
            }
        }

        /// <summary>
        /// The setter parses with int.Parse and HexNumber, so non-hex text throws FormatException
        /// before any limit check. CheckLimitsHex then throws ArgumentException for values above
        /// FE.
        /// </summary>
        public string SA_ValHex
        {
            get
            {
                return SA_Val.ToString("X");
            }
            set
            {
                if (_ele != 255)
                {
                    int val = int.Parse(value, System.Globalization.NumberStyles.HexNumber);
                    CheckLimitsHex(val, 0, 254);
                    SA_Val = val;
                    FirePropertyChanged("SA_Val");
                }
            }
        }

        /// <summary>
        /// Always returns 0; reading it only raises change notifications for IDEnabled,
        /// IDVisibility and EcdrPDO.
        /// </summary>
        public int EcdrNodeID
        {
            get
            {
                int r = 0;
                FirePropertyChanged("IDEnabled");
                FirePropertyChanged("IDVisibility");
                FirePropertyChanged("EcdrPDO");
                return r;
            }
        }

        /// <summary>
        /// ID for CAN PDO for Standard only
        /// </summary>
        public int EcdrPDO
        {
            // Reads the identifier. If it is none of the base values 0x200, 0x300, 0x400 or 0x500
            // and IDEnabled is false, it is reset to 0x200 through the ID setter.
            get
            {
                int r = (int)ID;
                int val = 0;
                if ((r != (val | 0x200)) && (r != (val | 0x300)) && (r != (val | 0x400)) && (r != (val | 0x500)))
                {
                    if (!IDEnabled)
                    {
                        r = val | 0x200;
                        ID = (uint)r;
                    }
                }
                // Clearing the low seven bits leaves the base, e.g. 0x185 returns 0x180.
                return r & 0xff80;   // NodeID zero out
            }
            set
            {
                int val = 0;
                // Only the four base values are accepted, and only while IDEnabled is false; other
                // values are dropped without an error.
                if (((value == 0x200) || (value == 0x300) || (value == 0x400) || (value == 0x500)) && (!IDEnabled))
                {
                    ID = (uint)(value | val);
                }
            }
        }

        /// <summary>
        /// Raw identifier at SPN 2002 + ele*6. CANopen uses the whole value; J1939 treats the low
        /// byte as DA and bits 8 to 15 as the PGN byte.
        /// </summary>
        public uint ID
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6 + 1), "ID");
                    if (p != null)
                    {
                        // Adjust non J1939 or PDU adress as off values from CAN_DBC
                        if (IsCANOPEN && ((p.DefaultValue < 0x181) || (p.DefaultValue > 0x57f)))
                        {
                            // The getter repairs the stored value: in CANopen, anything outside
                            // 0x181 to 0x57F is replaced by 0x181 (e.g. 0x600 becomes 0x181), and
                            // dependent views are notified.
                            p.DefaultValue = 0x181;
                            FirePropertyChanged("ID");
                            FirePropertyChanged("DA");
                            FirePropertyChanged("PGN");
                            FirePropertyChanged("IDhex");
                            FirePropertyChanged("DAhex");
                            FirePropertyChanged("PGNhex");
                            FirePropertyChanged("EcdrPDO");
                        }
                        else if (IsJ1939 && IsPDU_2 && (p.DefaultValue < 0xF000))
                        {
                            // For J1939 PDU2, an identifier below 0xF000 is raised to 0xF000, the
                            // lowest value the setter accepts for PDU2.
                            p.DefaultValue = 0xF000;
                            FirePropertyChanged("ID");
                            FirePropertyChanged("DA");
                            FirePropertyChanged("PGN");
                            FirePropertyChanged("IDhex");
                            FirePropertyChanged("DAhex");
                            FirePropertyChanged("PGNhex");
                        }
                        return (uint)p.DefaultValue;
                    }
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6 + 1), "ID");
                    if (p != null)
                    {
                        // Limits depend on the current mode: J1939 PDU2 needs 0xF000 to 0xFFFF and
                        // CANopen needs 0x181 to 0x57F. J1939 PDU1 and mode 0 pass any value.
                        if (IsJ1939 && IsPDU_2)
                            CheckLimits((decimal)value, 0xF000, 0xFFFF);
                        else if (IsCANOPEN)
                            CheckLimits((decimal)value, 0x181, 0x57F);
                        
                        p.DefaultValue = (decimal)value;
                        FirePropertyChanged("ID");
                        FirePropertyChanged("DA");
                        FirePropertyChanged("PGN");
                        FirePropertyChanged("IDhex");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("PGNhex");
                        // EcdrPDO is refreshed only when it can follow the identifier, which is in
                        // CANopen with IDEnabled false.
                        if (IsCANOPEN && !IDEnabled)
                            FirePropertyChanged("EcdrPDO");
                    }
                }
            }
        }

        /// <summary>
        /// Hex text of the stored identifier, without the repairs the ID getter applies; e.g. 0x181
        /// reads as 181.
        /// </summary>
        public string IDhex
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6 + 1), "IDhex");
                    if (p != null)
                    {
                        return ((int)p.DefaultValue).ToString("X");
                    }
                }
                return (0).ToString("X");
            }
            set
            {
                if (_ele != 255)
                {
                    // Parsing comes before the parameter lookup, so bad hex text throws
                    // FormatException even when the parameter is missing. A range failure throws
                    // ArgumentException from CheckLimitsHex before anything is stored.
                    int val = Int32.Parse(value, System.Globalization.NumberStyles.HexNumber);
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6 + 1), "IDhex");
                    if (p != null)
                    {
                        if (IsJ1939 && IsPDU_2)
                            CheckLimitsHex(val, 0xF000, 0xFFFF);
                        else if (IsCANOPEN)
                            CheckLimitsHex(val, 0x181, 0x57F);
                        p.DefaultValue = (decimal)(uint)val;
                        FirePropertyChanged("ID");
                        FirePropertyChanged("DA");
                        FirePropertyChanged("PGN");
                        FirePropertyChanged("IDhex");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("PGNhex");
                    }
                }
            }
        }

        /// <summary>
        /// PGN for J1939 only
        ///     PF is MSB of Byte 2
        ///     PS is MSB of Byte 1
        /// </summary>
        public uint PGN
        {
            // Returns bits 8 to 15 of the element's identifier.
            get
            {
                uint r = 0;
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6 + 1), "PGN");
                    if (p != null)
                    {
                        r = (uint)p.DefaultValue;
                        if (IsPDU_1 && IsJ1939)
                        {
                            // In J1939 PDU1 this byte must be 0 to 239. A larger byte is cleared
                            // in the stored value, e.g. 0xF512 becomes 0x0012 and the getter
                            // returns 0.
                            uint psGroup = (r >> 8) & 0xFF;// PS MSB
                            if (psGroup > 239)
                            {
                                r = r & 0xFFFF00FF;
                                p.DefaultValue = (decimal)r;
                                FirePropertyChanged("ID");
                                FirePropertyChanged("DA");
                                FirePropertyChanged("PGN");
                                FirePropertyChanged("IDhex");
                                FirePropertyChanged("DAhex");
                                FirePropertyChanged("PGNhex");
                            }
                        }
                    }
                }
                return ((r >> 8) & 0xff) ;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6 + 1), "PGN");
                    if (p != null)
                    {
                        uint r = (uint)p.DefaultValue;
                        // Before writing, the low byte is refreshed from the node's J1939Address
                        // parameter so DA matches it. E.g. stored 0x1234, address 0x21 and value
                        // 0xEF give 0xEF21.
                        Parm da = GetAndMonitorParameter(SPN.J1939Address, "PGN");
                        if (da != null)
                            r = (r & 0xFFFFFF00) | ((uint)da.DefaultValue & 0xFF);
                        // The 0 to 239 range matches the limit the getter enforces for PDU1; the
                        // value is masked to one byte and placed in bits 8 to 15.
                        CheckLimits((decimal)value, 0, 239);
                        p.DefaultValue = (decimal)((r & 0xFFFF00FF) | ((value & 0xFF) << 8));
                        FirePropertyChanged("ID");
                        FirePropertyChanged("IDhex");
                        FirePropertyChanged("DA");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("PGNhex");
                    }
                }
            }
        }

        /// <summary>
        /// Hex form of the PGN byte. The getter skips the PDU1 clearing. The setter repeats PGN's
        /// address refresh and 0 to 239 check, using hex parsing and CheckLimitsHex, which throws
        /// before the write on failure.
        /// </summary>
        public string PGNhex
        {
            get
            {
                uint r = 0;
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6 + 1), "PGNhex");
                    if (p != null)
                    {
                        r = (uint)p.DefaultValue;
                        r = (r >> 8) & 0xff;
                    }
                }
                return r.ToString("X");
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6 + 1), "PGNhex");
                    if (p != null)
                    {
                        uint val = UInt32.Parse(value, System.Globalization.NumberStyles.HexNumber);
                        uint r = (uint)p.DefaultValue;
                        Parm sa = GetAndMonitorParameter(SPN.J1939Address, "PGNhex");
                        if (sa != null)
                            r = (r & 0xFFFFFF00) |((uint)sa.DefaultValue & 0xFF);
                        CheckLimitsHex((int)val, 0, 239);
                        p.DefaultValue = (decimal)((r & 0xFFFF00FF) | ((val & 0xFF) << 8));
                        FirePropertyChanged("ID");
                        FirePropertyChanged("DA");
                        FirePropertyChanged("PGN");
                        FirePropertyChanged("IDhex");
                        FirePropertyChanged("DAhex");
                        FirePropertyChanged("PGNhex");
                    }
                }
            }
        }

        /// <summary>
        /// Destination byte, the low eight bits of the identifier. It is read-only, and in J1939
        /// PDU1 it follows J1939Address.
        /// </summary>
        public uint DA
        {
            get
            {
                uint r = 0;
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6 + 1), "DA");
                    if (p != null)
                    {
                        r = (uint)p.DefaultValue;
                        // Adjust at visual time in case JA changed and we don't know it !!!
                        if (IsPDU_1 && IsJ1939)
                        {
                            Parm sa = GetAndMonitorParameter(SPN.J1939Address, "DA");
                            if (sa != null)
                            {
                                // Any mismatch is written back, e.g. stored 0xEF10 with address
                                // 0x21 becomes 0xEF21 and the getter returns 0x21.
                                if (sa.DefaultValue != (r & 0xff))
                                {
                                    r = (r & 0xFFFFFF00) | ((uint)sa.DefaultValue & 0xFF);
                                    p.DefaultValue = (decimal)r;
                                    FirePropertyChanged("ID");
                                    FirePropertyChanged("DA");
                                    FirePropertyChanged("PGN");
                                    FirePropertyChanged("IDhex");
                                    FirePropertyChanged("DAhex");
                                    FirePropertyChanged("PGNhex");
                                }
                            }
                        }
                    }
                }
                return r & 0xff;
            }
        }

        /// <summary>
        /// Hex low byte of the stored identifier, without DA's address correction.
        /// </summary>
        public string DAhex
        {
            get
            {
                uint r = 0;
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2001 + _ele * 6 + 1), "DAhex");
                    if (p != null)
                    {
                        r = (uint)p.DefaultValue;
                        r = r & 0xff;
                    }
                }
                return r.ToString("X");
            }
        }

        /// <summary>
        /// Position where the element's data starts, stored at SPN 2003 + ele*6.
        /// </summary>
        public uint StartBit
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2002 + _ele * 6 + 1), "StartBit");
                    if (p != null)
                        return (uint)p.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2002 + _ele * 6 + 1), "StartBit");
                    if (p != null)
                    {
                        // The upper limit keeps the field inside 64 bits: with DataLength 16 the
                        // start bit may be 0 to 48, and DataLength 0 allows up to 63.
                        uint high = ((DataLength == 0) ? (uint)63 : ((uint)64 - DataLength));
                        CheckLimits((decimal)value, 0, (decimal)high);
                        p.DefaultValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Field length at SPN 2004 + ele*6, in the same units as StartBit.
        /// </summary>
        public uint DataLength
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2004 + _ele * 6), "DataLength");
                    if (p != null)
                        return (uint)p.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2004 + _ele * 6), "DataLength");
                    if (p != null)
                    {
                        // The maximum is the smaller of 16 and the bits left after StartBit:
                        // StartBit 56 allows up to 8, StartBit 10 allows 16. Since each setter
                        // checks against the other's current value, lengthening a field near the
                        // end may need StartBit lowered first.
                        uint high = (uint)(((64 - StartBit) < 16) ? (64 - (int)StartBit) : 16);
                        CheckLimits((decimal)value, p.LowLimit, (decimal)high);
                        p.DefaultValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Timeout at SPN 2005 + ele*6, checked against the parameter's own LowLimit and HighLimit.
        /// </summary>
        public uint TimeOut
        {
            get
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2005 + _ele * 6), "TimeOut");
                    if (p != null)
                        return (uint)p.DefaultValue;
                }
                return 0;
            }
            set
            {
                if (_ele != 255)
                {
                    Parm p = GetAndMonitorParameter((SPN)(2005 + _ele * 6), "TimeOut");
                    if (p != null)
                    {
                        CheckLimits((decimal)value, p.LowLimit, p.HighLimit);
                        p.DefaultValue = (decimal)value;
                    }
                }
            }
        }

        /// <summary>
        /// True means PDU2. The ele setter sets it from the identifier and IsPDU_1/IsPDU_2 toggle
        /// it; it is never written to a parameter.
        /// </summary>
        private bool PDU = true;

        /// <summary>
        /// Radio-button pair over the shared PDU field: setting either one flips the field and
        /// notifies the other. ID, DA and PGN are re-raised so their getters reapply the new
        /// format's repairs.
        /// </summary>
        public bool IsPDU_1
        {
            get
            {
                return !PDU;
            }
            set
            {
                PDU = !value;
                FirePropertyChanged("ID");
                FirePropertyChanged("DA");
                FirePropertyChanged("PGN");
                FirePropertyChanged("IsPDU_2");
                FirePropertyChanged("PDU1_Visibility");
                FirePropertyChanged("PDU2_Visibility");
            }
        }

        public Visibility PDU1_Visibility { get { return (IsPDU_1 && IsJ1939) ? Visibility.Visible : Visibility.Collapsed; } }

        public bool IsPDU_2
        {
            get
            {
                return PDU;
            }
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
        public Visibility EN_Visibility { get { return (Enable == 0) ? Visibility.Collapsed : Visibility.Visible; } }
        /// <summary>
        /// PDU1 fields show only in J1939, while PDU2 fields also show in CANopen.
        /// </summary>
        public Visibility PDU2_Visibility { get { return ((IsPDU_2 && IsJ1939) || IsCANOPEN) ? Visibility.Visible : Visibility.Collapsed; } }

        /// <summary>
        /// Modes 1 and 3 are both J1939; mode 3 only adds the source-address filter.
        /// </summary>
        public bool IsJ1939 { get { return ((Enable == 1) || (Enable == 3)); } }
        /// <summary>
        /// Hidden keeps the layout space while invisible, whereas the C variant collapses it.
        /// </summary>
        public Visibility J1939Visibility { get { return IsJ1939 ? Visibility.Visible : Visibility.Hidden; } }
        public Visibility J1939VisibilityC { get { return IsJ1939 ? Visibility.Visible : Visibility.Collapsed; } }

        public bool IsCANOPEN { get { return Enable == 2; } }
        public Visibility CANOPENVisibility { get { return IsCANOPEN ? Visibility.Visible : Visibility.Hidden; } }

        /// <summary>
        /// Returns true, which makes IDVisibility Collapsed.
        /// </summary>
        public bool IDEnabled { get { bool r = true; return r; } }
        public Visibility IDVisibility { get { return IDEnabled ? Visibility.Collapsed : Visibility.Visible; } }

        /// <summary>
        /// Throws ArgumentException when value is outside low to high inclusive, with the bounds
        /// shown in hex, e.g. 181 and 57F for the CANopen identifier range.
        /// </summary>
        private void CheckLimitsHex(int value, int low, int high)
        {
            if ((value < low) || (value > high))
                throw new ArgumentException(string.Format("Value must be \nbetween \n{0} and {1} HEX.", low.ToString("X"),high.ToString("X")));
        }
    }
}
