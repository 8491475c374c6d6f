/*
 * Holds the transmit side of a project as a view model that screens bind to. Values are read from
 * and written to the imported project's transmit message, which covers its ID, timing, byte count,
 * power-up frame and status flags. Setters raise change notifications so that derived views
 * refresh: hex text, the PGN and SA fields packed into the ID, per-byte visibility, and power-up
 * bytes sliced from one 64-bit number. A separate set of six parallel 64-entry collections holds
 * display state for each transmit bit. InitializeBits must run first so the collections exist and
 * have their slots, and LoadSwitchBits does that before refreshing every slot from the project's
 * transmit parameters.
 */
using System;
using System.Globalization;
using System.Windows;
using AlmeTro.Modules.MITEZA.XmlSerializer;
using DmcLib.Events;
using System.Collections.ObjectModel;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
    /// <summary>
    /// Exported for composition, so the container supplies ProjectData through the Import on the
    /// property below rather than through a constructor.
    /// </summary>
    [System.ComponentModel.Composition.Export]
    public class TransmitConfiguration : NotifyPropertyChanged
    {
        private MITEZAProject _ProjectData;
        [System.ComponentModel.Composition.Import]
        public MITEZAProject ProjectData
        {
            get { return _ProjectData; }
            set { SetProperty(ref _ProjectData, value); }
        }
        
        /// <summary>
        /// Both bounds are inclusive, so value == low and value == high pass; anything outside
        /// throws ArgumentException before the caller writes to the project.
        /// </summary>
        protected void CheckLimits(decimal value, decimal low, decimal high)
        {
            if (value < low || value > high)
                throw new ArgumentException(string.Format("Value must be between {0} and {1}.", low, high));
        }

        /// <summary>
        /// Creates any collection that is null and then either fills it or resets it to defaults,
        /// so it can run on a fresh instance or again after a reload. The reset branches index
        /// slots 0 to 63 directly, so they assume a collection already has at least 64 entries from
        /// an earlier fill.
        /// </summary>
        public void InitializeBits()
        {
            if (bitColor == null)
                bitColor = new ObservableCollection<string>();
            if (bitSwitchNumber == null)
                bitSwitchNumber = new ObservableCollection<uint>();
            if (buttonTopVisibility == null)
                buttonTopVisibility = new ObservableCollection<Visibility>();
            if (buttonBottomVisibility == null)
                buttonBottomVisibility = new ObservableCollection<Visibility>();
            if (bitInvert == null)
                bitInvert = new ObservableCollection<string>();
            if (bitValue == null)
                bitValue = new ObservableCollection<int>();

            // Colour and invert use the name "White" as the neutral default; the Set methods then
            // replace it per slot.
            if (bitColor.Count == 0)
            {
                for (int i = 0; i < 64; i++)
                    bitColor.Add("White");
            }
            else
            {
                for (int i = 0; i < 64; i++)
                    bitColor[i] = "White";
            }

            // The first fill copies one switch number per transmit parameter, so this collection's
            // length follows ProjectData.Transmit rather than the fixed 64. Later calls overwrite
            // 64 slots, which needs at least 64 transmit entries and requires ProjectData to be
            // set.
            if (bitSwitchNumber.Count == 0)
            {
                foreach (Parm parm in ProjectData.Transmit)
                    bitSwitchNumber.Add(parm.SwitchNumber);
            }
            else
            {
                for (int i = 0; i < 64; i++)
                    bitSwitchNumber[i] = ProjectData.Transmit[i].SwitchNumber;
            }

            // Both visibility lists are filled together, so they are only built when both are
            // empty; on later calls every slot is collapsed and SetButtonVisibility reapplies the
            // real state.
            if ((buttonTopVisibility.Count == 0) && (buttonBottomVisibility.Count == 0))
            {
                foreach (Parm parm in ProjectData.Transmit)
                {
                    if (parm.Function == 2)
                    {
                        if (parm.Position == 0)
                        {
                            buttonTopVisibility.Add(Visibility.Visible);
                            buttonBottomVisibility.Add(Visibility.Collapsed);
                        }
                        else if (parm.Position == 1)
                        {
                            buttonTopVisibility.Add(Visibility.Collapsed);
                            buttonBottomVisibility.Add(Visibility.Visible);
                        }
                    }
                    else
                    {
                        buttonTopVisibility.Add(Visibility.Collapsed);
                        buttonBottomVisibility.Add(Visibility.Collapsed);
                    }
                }
            }
            else
            {
                for (int i = 0; i < 64; i++)
                {
                    buttonTopVisibility[i] = Visibility.Collapsed;
                    buttonBottomVisibility[i] = Visibility.Collapsed;
                }
            }

            if (bitInvert.Count == 0)
            {
                for (int i = 0; i < 64; i++)
                    bitInvert.Add("White");
            }
            else
            {
                for (int i = 0; i < 64; i++)
                    bitInvert[i] = "White";
            }

            if (bitValue.Count == 0)
            {
                for (int i = 0; i < 64; i++)
                    bitValue.Add(0);
            }
            else
            {
                for (int i = 0; i < 64; i++)
                    bitValue[i] = 0;
            }
        }

        /// <summary>
        /// Rebuilds all per-bit display state from the project. Each of the 64 indices gets its
        /// colour, switch number, invert marker and button visibility from the transmit parameter
        /// at the same index.
        /// </summary>
        public void LoadSwitchBits()
        {
            // Must come first: the Set methods below assign by index and would fail on empty
            // collections.
            InitializeBits();

            for (int index = 0; index < 64; index++)
            {
                SetBitColor(index);
                SetBitSwitchNumber(index);
                SetBitInvert(index);
                SetButtonVisibility(index);
            }
        }

        /// <summary>
        /// Maps the parameter's function code to a colour name. For example, function 2 gives
        /// "Cyan" and 8 gives "Red", while codes 0 and 1 stay "White". A code not listed leaves
        /// whatever the slot already held, which after InitializeBits is "White".
        /// </summary>
        public void SetBitColor(int index)
        {
            if (ProjectData.Transmit[index].Function == 0)
                bitColor[index] = "White";
            else if (ProjectData.Transmit[index].Function == 1)
                bitColor[index] = "White";
            else if (ProjectData.Transmit[index].Function == 2)
                bitColor[index] = "Cyan";
            else if (ProjectData.Transmit[index].Function == 3)
                bitColor[index] = "Orange";
            else if (ProjectData.Transmit[index].Function == 4)
                bitColor[index] = "Yellow";
            else if (ProjectData.Transmit[index].Function == 5)
                bitColor[index] = "Magenta";
            else if (ProjectData.Transmit[index].Function == 6)
                bitColor[index] = "Yellow";
            else if (ProjectData.Transmit[index].Function == 7)
                bitColor[index] = "Magenta";
            else if (ProjectData.Transmit[index].Function == 8)
                bitColor[index] = "Red";
            else if (ProjectData.Transmit[index].Function == 9)
                bitColor[index] = "Green";
            else if (ProjectData.Transmit[index].Function == 10)
                bitColor[index] = "Blue";
        }

        /// <summary>
        /// One colour name per transmit bit, indexed like ProjectData.Transmit; replacing the whole
        /// collection raises a change notification, while per-slot edits notify through the
        /// collection itself.
        /// </summary>
        public ObservableCollection<string> bitColor
        {
            get { return _bitColor; }
            set { SetProperty(ref _bitColor, value); }
        }
        ObservableCollection<string> _bitColor = new ObservableCollection<string>();

        /// <summary>
        /// Copies the switch number straight from the parameter at the same index; no range check
        /// is made on index.
        /// </summary>
        public void SetBitSwitchNumber(int index)
        {
            bitSwitchNumber[index] = ProjectData.Transmit[index].SwitchNumber;
        }

        public ObservableCollection<uint> bitSwitchNumber
        {
            get { return _bitSwitchNumber; }
            set { SetProperty(ref _bitSwitchNumber, value); }
        }
        ObservableCollection<uint> _bitSwitchNumber = new ObservableCollection<uint>();

        /// <summary>
        /// Only function 2 shows a button, on top for position 0 and on the bottom for position 1.
        /// Any other function collapses both.
        /// </summary>
        public void SetButtonVisibility(int index)
        {
            if (ProjectData.Transmit[index].Function == 2)
            {
                if (ProjectData.Transmit[index].Position == 0)
                {
                    buttonTopVisibility[index] = Visibility.Visible;
                    buttonBottomVisibility[index] = Visibility.Collapsed;
                }
                else if (ProjectData.Transmit[index].Position == 1)
                {
                    buttonTopVisibility[index] = Visibility.Collapsed;
                    buttonBottomVisibility[index] = Visibility.Visible;
                }
            }
            else
            {
                buttonTopVisibility[index] = Visibility.Collapsed;
                buttonBottomVisibility[index] = Visibility.Collapsed;
            }
        }

        public ObservableCollection<Visibility> buttonTopVisibility
        {
            get { return _buttonTopVisibility; }
            set { SetProperty(ref _buttonTopVisibility, value); }
        }
        ObservableCollection<Visibility> _buttonTopVisibility = new ObservableCollection<Visibility>();

        public ObservableCollection<Visibility> buttonBottomVisibility
        {
            get { return _buttonBottomVisibility; }
            set { SetProperty(ref _buttonBottomVisibility, value); }
        }
        ObservableCollection<Visibility> _buttonBottomVisibility = new ObservableCollection<Visibility>();

        /// <summary>
        /// The invert marker is "Blue" when the parameter's Invert flag is set and "White"
        /// otherwise, giving a colour the view can bind to directly.
        /// </summary>
        public void SetBitInvert(int index)
        {
            if (ProjectData.Transmit[index].Invert == true)
            {
                bitInvert[index] = "Blue";
            }
            else
            {
                bitInvert[index] = "White";
            }
        }

        public ObservableCollection<string> bitInvert
        {
            get { return _bitInvert; }
            set { SetProperty(ref _bitInvert, value); }
        }
        ObservableCollection<string> _bitInvert = new ObservableCollection<string>();

        /// <summary>
        /// InitializeBits only resets these values to 0; nothing else in this class writes them.
        /// </summary>
        public ObservableCollection<int> bitValue
        {
            get { return _bitValue; }
            set { SetProperty(ref _bitValue, value); }
        }
        ObservableCollection<int> _bitValue = new ObservableCollection<int>();

        // Transmit

        public decimal ID
        {
            get
            {
                // Each getter here returns a default (0 or false) while ProjectData is unset, so
                // bindings can read before composition, but setters dereference ProjectData and
                // need it assigned.
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.ID;

                return 0;
            }
            set
            {
                // Notifies IDHex only; PGN and SA read from ID but get no notification from this
                // setter.
                ProjectData.TransmitMessage.ID = value;
                FirePropertyChanged("IDHex");
            }
        }

        /// <summary>
        /// Shows the ID as eight uppercase hex digits, e.g. 418312613 shows as "18EEF1A5". The cast
        /// to uint keeps only IDs that fit in 32 bits.
        /// </summary>
        public string IDHex
        {
            get
            {
                return ((uint)ID).ToString("X8");
            }
            set
            {
                // Parsing fails with an exception on text that is not hex or exceeds 32 bits; the
                // compare skips the write, and its notification, when the value is unchanged.
                uint num = uint.Parse(value, NumberStyles.HexNumber);
                if (ID != num)
                    ID = num;
            }
        }

        /// <summary>
        /// Treats ID as a packed 29-bit CAN identifier with the PGN in bits 8 to 23 and the source
        /// address in bits 0 to 7.
        /// </summary>
        public ushort PGN
        {
            get
            {
                // For ID 0x18FEF1A5, masking leaves 0x00FEF100 and the shift gives PGN 0xFEF1.
                return (ushort)(((ulong)ID & 0x00FFFF00) >> 8);
            }
            set
            {
                // Clears bits 8 to 23 and adds the new value shifted into place, keeping the
                // priority bits above and the SA below. Setting PGN 0xF004 on 0x18FEF1A5 gives
                // 0x18F004A5.
                ID = ((ulong)ID & 0xFFFFFFFFFF0000FF) + ((ulong)value << 8);
                FirePropertyChanged("PGN");
            }
        }

        /// <summary>
        /// SA is the low byte of ID; for 0x18FEF1A5 it returns 0xA5.
        /// </summary>
        public ushort SA
        {
            get
            {
                return (ushort)((ulong)ID & 0x000000FF);
            }
            set
            {
                // Only the low byte is cleared before adding, so a value above 0xFF adds into the
                // PGN bits as well.
                ID = ((ulong)ID & 0xFFFFFFFFFFFFFF00) + value;
                FirePropertyChanged("SA");
            }
        }

        public uint Period
        {
            get
            {
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.Period;

                return 0;
            }
            set
            {
                ProjectData.TransmitMessage.Period = value;
                FirePropertyChanged("Period");
            }
        }

        public uint Minimum
        {
            get
            {
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.Minimum;

                return 0;
            }
            set
            {
                ProjectData.TransmitMessage.Minimum = value;
                FirePropertyChanged("Minimum");
            }
        }

        /// <summary>
        /// Message length in bytes. Its setter refuses values outside 1 to 8 before storing.
        /// </summary>
        public uint Bytes
        {
            get
            {
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.Bytes;

                return 0;
            }
            set
            {
                CheckLimits(value, 1, 8);
                ProjectData.TransmitMessage.Bytes = value;
                FirePropertyChanged("Bytes");
                // Each ByteNVisibility is computed from Bytes, so all of them are re-announced
                // whenever the count changes.
                FirePropertyChanged("Byte2Visibility");
                FirePropertyChanged("Byte3Visibility");
                FirePropertyChanged("Byte4Visibility");
                FirePropertyChanged("Byte5Visibility");
                FirePropertyChanged("Byte6Visibility");
                FirePropertyChanged("Byte7Visibility");
                FirePropertyChanged("Byte8Visibility");
            }
        }

        /// <summary>
        /// Byte N is shown only when the length reaches N. For example, with Bytes = 3, Byte2 and
        /// Byte3 are Visible and Byte4 to Byte8 are Collapsed. Byte 1 has no visibility property.
        /// </summary>
        public Visibility Byte2Visibility
        {
            get
            {
                if (Bytes >= 2)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility Byte3Visibility
        {
            get
            {
                if (Bytes >= 3)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility Byte4Visibility
        {
            get
            {
                if (Bytes >= 4)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility Byte5Visibility
        {
            get
            {
                if (Bytes >= 5)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility Byte6Visibility
        {
            get
            {
                if (Bytes >= 6)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility Byte7Visibility
        {
            get
            {
                if (Bytes >= 7)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility Byte8Visibility
        {
            get
            {
                if (Bytes >= 8)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Plain pass-through to the project; the setter raises no notification.
        /// </summary>
        public bool PowerUpEnabled
        {
            get
            {
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.PowerUpEnabled;

                return false;
            }
            set
            {
                ProjectData.TransmitMessage.PowerUpEnabled = value;
            }
        }

        /// <summary>
        /// Power-up frame identifier, kept in decimal but limited to the 32-bit unsigned range.
        /// </summary>
        public decimal PowerUpID
        {
            get
            {
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.PowerUpID;

                return 0;
            }
            set
            {
                // The upper bound is the largest uint, so the uint cast in PowerUpIDHex never sees
                // an out-of-range value set through here.
                CheckLimits(value, 0, 4294967295);
                ProjectData.TransmitMessage.PowerUpID = value;
                FirePropertyChanged("PowerUpIDHex");
            }
        }

        /// <summary>
        /// Same eight-digit hex view and parse-then-compare write as IDHex, applied to PowerUpID.
        /// </summary>
        public string PowerUpIDHex
        {
            get
            {
                return ((uint)PowerUpID).ToString("X8");
            }
            set
            {
                uint num = uint.Parse(value, NumberStyles.HexNumber);
                if (PowerUpID != num)
                    PowerUpID = num;
            }
        }

        public uint PowerUpBytes
        {
            get
            {
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.PowerUpBytes;

                return 0;
            }
            set
            {
                ProjectData.TransmitMessage.PowerUpBytes = value;
            }
        }

        /// <summary>
        /// Holds the power-up payload as one 64-bit number; the Byte1 to Byte8 properties read and
        /// write its bytes, with Byte1 as the least significant.
        /// </summary>
        public decimal PowerUpMessage
        {
            get
            {
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.PowerUpMessage;

                return 0;
            }
            set
            {
                ProjectData.TransmitMessage.PowerUpMessage = value;
            }
        }

        /// <summary>
        /// Each ByteN getter masks out one byte and shifts it down to two hex digits. For
        /// PowerUpMessage 0x0102, Byte1 is "02" and Byte2 is "01".
        /// </summary>
        public string Byte1
        {
            get
            {
                return ((ulong)PowerUpMessage & 0x00000000000000FFUL).ToString("X2");
            }
            set
            {
                ulong num = ulong.Parse(value, NumberStyles.HexNumber);
                // Clears the target byte and adds the parsed value, leaving the other bytes
                // intact. Text above FF would add into the next byte. These setters raise no
                // change notification.
                PowerUpMessage = ((ulong)PowerUpMessage & 0xFFFFFFFFFFFFFF00UL) + num;
            }
        }

        public string Byte2
        {
            get
            {
                return (((ulong)PowerUpMessage & 0x000000000000FF00UL) >> 8).ToString("X2");
            }
            set
            {
                ulong num = ulong.Parse(value, NumberStyles.HexNumber);
                PowerUpMessage = ((ulong)PowerUpMessage & 0xFFFFFFFFFFFF00FFUL) + (num << 8);
            }
        }

        public string Byte3
        {
            get
            {
                return (((ulong)PowerUpMessage & 0x0000000000FF0000UL) >> 16).ToString("X2");
            }
            set
            {
                ulong num = ulong.Parse(value, NumberStyles.HexNumber);
                PowerUpMessage = ((ulong)PowerUpMessage & 0xFFFFFFFFFF00FFFFUL) + (num << 16);
            }
        }

        public string Byte4
        {
            get
            {
                return (((ulong)PowerUpMessage & 0x00000000FF000000UL) >> 24).ToString("X2");
            }
            set
            {
                ulong num = ulong.Parse(value, NumberStyles.HexNumber);
                PowerUpMessage = ((ulong)PowerUpMessage & 0xFFFFFFFF00FFFFFFUL) + (num << 24);
            }
        }

        public string Byte5
        {
            get
            {
                return (((ulong)PowerUpMessage & 0x000000FF00000000UL) >> 32).ToString("X2");
            }
            set
            {
                ulong num = ulong.Parse(value, NumberStyles.HexNumber);
                PowerUpMessage = ((ulong)PowerUpMessage & 0xFFFFFF00FFFFFFFFUL) + (num << 32);
            }
        }

        public string Byte6
        {
            get
            {
                return (((ulong)PowerUpMessage & 0x0000FF0000000000UL) >> 40).ToString("X2");
            }
            set
            {
                ulong num = ulong.Parse(value, NumberStyles.HexNumber);
                PowerUpMessage = ((ulong)PowerUpMessage & 0xFFFF00FFFFFFFFFFUL) + (num << 40);
            }
        }

        public string Byte7
        {
            get
            {
                return (((ulong)PowerUpMessage & 0x00FF000000000000UL) >> 48).ToString("X2");
            }
            set
            {
                ulong num = ulong.Parse(value, NumberStyles.HexNumber);
                PowerUpMessage = ((ulong)PowerUpMessage & 0xFF00FFFFFFFFFFFFUL) + (num << 48);
            }
        }

        /// <summary>
        /// Byte8 is the most significant byte, bits 56 to 63, so its setter shifts by 56.
        /// </summary>
        public string Byte8
        {
            get
            {
                return (((ulong)PowerUpMessage & 0xFF00000000000000UL) >> 56).ToString("X2");
            }
            set
            {
                ulong num = ulong.Parse(value, NumberStyles.HexNumber);
                PowerUpMessage = ((ulong)PowerUpMessage & 0x00FFFFFFFFFFFFFFUL) + (num << 56);
            }
        }

        /// <summary>
        /// The three status flags below follow the same pattern as PowerUpEnabled: they read false
        /// without a project and their setters only store the value.
        /// </summary>
        public bool DM1StatusMessageEnabled
        {
            get
            {
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.DM1StatusMessageEnabled;

                return false;
            }
            set
            {
                ProjectData.TransmitMessage.DM1StatusMessageEnabled = value;
            }
        }

        public bool DynamicAddressingEnabled
        {
            get
            {
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.DynamicAddressingEnabled;

                return false;
            }
            set
            {
                ProjectData.TransmitMessage.DynamicAddressingEnabled = value;
            }
        }

        public bool VersionStatusMessageEnabled
        {
            get
            {
                if (ProjectData != null)
                    return ProjectData.TransmitMessage.VersionStatusMessageEnabled;

                return false;
            }
            set
            {
                ProjectData.TransmitMessage.VersionStatusMessageEnabled = value;
            }
        }
    }
}
