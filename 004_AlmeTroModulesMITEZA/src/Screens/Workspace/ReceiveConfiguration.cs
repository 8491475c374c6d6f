/*
 * Keeps the state of a 64-bit receive message test panel. It copies per-bit settings from the
 * imported project into six 64-entry collections, holds an 8-byte payload in bitMessage, and sends
 * that payload through the communication interface whenever a bit changes. LoadSwitchBits must run
 * before any bit, LED or cycle-test setter, because those setters index the collections by bit
 * number and only InitializeBits fills them. The bit setters, the LED-on and LED-off presets and
 * the cycle test all write the same bitMessage array and bitValue collection, and the cycle-test
 * flag locks out the other two while it is set. The cycle test runs on a BackgroundWorker that
 * walks the bits whose Function is 3, 8, 9 or 10 and lights one at a time through its progress
 * handler, while ID, PGN, SA, Mask and Bytes read and write the project's receive message header.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using DmcLib.Events;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.MITEZA.Device;
using AlmeTro.Modules.MITEZA.XmlSerializer;
using System.Globalization;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
    /// <summary>
    /// Exported for MEF composition, which fills the three [Import] properties. The bit, LED and
    /// cycle-test code uses ProjectData, DeviceInfo and ModuleCommunication without null checks, so
    /// it can only work after composition has supplied them.
    /// </summary>
    [Export]
    public class ReceiveConfiguration : NotifyPropertyChanged
    {
        // MITEZA Variables
        private ObservableCollection<string> _bitColor = new ObservableCollection<string>();
        /// <summary>
        /// Per-bit switch numbers, copied from ProjectData.Receive[i].SwitchNumber.
        /// </summary>
        private ObservableCollection<uint> _bitSwitchNumber = new ObservableCollection<uint>();
        /// <summary>
        /// Top and bottom entries for the same index are always written together, and at most one
        /// of the pair is Visible, chosen by the parameter's Position (0 top, 1 bottom).
        /// </summary>
        private ObservableCollection<Visibility> _buttonTopVisibility = new ObservableCollection<Visibility>();
        private ObservableCollection<Visibility> _buttonBottomVisibility = new ObservableCollection<Visibility>();
        /// <summary>
        /// Color name per bit: "Blue" when the receive parameter is inverted, otherwise "White".
        /// </summary>
        private ObservableCollection<string> _bitInvert = new ObservableCollection<string>();
        /// <summary>
        /// Displayed on/off state per bit, 0 or 1. The bit setters, the LED presets and the cycle
        /// test change it in step with bitMessage.
        /// </summary>
        private ObservableCollection<int> _bitValue = new ObservableCollection<int>();
        /// <summary>
        /// Payload sent by SendBitMessage. Bit n lives in byte n / 8 at mask 1 &lt;&lt; (n % 8), so
        /// bit 42 is byte 5, mask 0x04. The array is public and is passed by ref to writeExt, and
        /// the cycle-test worker also clears it.
        /// </summary>
        public byte[] bitMessage = new byte[8];

        /// <summary>
        /// Backing fields for the 64 BitNIsChecked properties. Only those setters change them, so
        /// the LED presets and the cycle test alter bitValue and bitMessage while these keep their
        /// old values.
        /// </summary>
        private bool _Bit0IsChecked = false;
        private bool _Bit1IsChecked = false;
        private bool _Bit2IsChecked = false;
        private bool _Bit3IsChecked = false;
        private bool _Bit4IsChecked = false;
        private bool _Bit5IsChecked = false;
        private bool _Bit6IsChecked = false;
        private bool _Bit7IsChecked = false;
        private bool _Bit8IsChecked = false;
        private bool _Bit9IsChecked = false;
        private bool _Bit10IsChecked = false;
        private bool _Bit11IsChecked = false;
        private bool _Bit12IsChecked = false;
        private bool _Bit13IsChecked = false;
        private bool _Bit14IsChecked = false;
        private bool _Bit15IsChecked = false;
        private bool _Bit16IsChecked = false;
        private bool _Bit17IsChecked = false;
        private bool _Bit18IsChecked = false;
        private bool _Bit19IsChecked = false;
        private bool _Bit20IsChecked = false;
        private bool _Bit21IsChecked = false;
        private bool _Bit22IsChecked = false;
        private bool _Bit23IsChecked = false;
        private bool _Bit24IsChecked = false;
        private bool _Bit25IsChecked = false;
        private bool _Bit26IsChecked = false;
        private bool _Bit27IsChecked = false;
        private bool _Bit28IsChecked = false;
        private bool _Bit29IsChecked = false;
        private bool _Bit30IsChecked = false;
        private bool _Bit31IsChecked = false;
        private bool _Bit32IsChecked = false;
        private bool _Bit33IsChecked = false;
        private bool _Bit34IsChecked = false;
        private bool _Bit35IsChecked = false;
        private bool _Bit36IsChecked = false;
        private bool _Bit37IsChecked = false;
        private bool _Bit38IsChecked = false;
        private bool _Bit39IsChecked = false;
        private bool _Bit40IsChecked = false;
        private bool _Bit41IsChecked = false;
        private bool _Bit42IsChecked = false;
        private bool _Bit43IsChecked = false;
        private bool _Bit44IsChecked = false;
        private bool _Bit45IsChecked = false;
        private bool _Bit46IsChecked = false;
        private bool _Bit47IsChecked = false;
        private bool _Bit48IsChecked = false;
        private bool _Bit49IsChecked = false;
        private bool _Bit50IsChecked = false;
        private bool _Bit51IsChecked = false;
        private bool _Bit52IsChecked = false;
        private bool _Bit53IsChecked = false;
        private bool _Bit54IsChecked = false;
        private bool _Bit55IsChecked = false;
        private bool _Bit56IsChecked = false;
        private bool _Bit57IsChecked = false;
        private bool _Bit58IsChecked = false;
        private bool _Bit59IsChecked = false;
        private bool _Bit60IsChecked = false;
        private bool _Bit61IsChecked = false;
        private bool _Bit62IsChecked = false;
        private bool _Bit63IsChecked = false;
        /// <summary>
        /// The cycle flag is read first by every bit and LED setter, and while it is true they
        /// return without storing anything.
        /// </summary>
        private bool _LEDOnIsChecked = false;
        private bool _LEDOffIsChecked = false;
        private bool _CycleTestIsChecked = false;

        /// <summary>
        /// Bit the cycle test will report next. The field keeps its value between runs, so a
        /// restarted test resumes where the last one stopped instead of at bit 0.
        /// </summary>
        private int index = 0;
        /// <summary>
        /// Bit last lit by CycleTestProgress, whose bitValue entry is cleared on the next step. It
        /// starts at 0.
        /// </summary>
        private int prevIndex = 0;

        // Import
        private MITEZAProject _ProjectData;
        /// <summary>
        /// Receive is indexed 0 to 63 throughout this class, so the project must hold at least 64
        /// receive parameters.
        /// </summary>
        [Import] public MITEZAProject ProjectData { get { return _ProjectData; } set { SetProperty(ref _ProjectData, value); } }

        private IModuleCommunicationInfo _ModuleCommunication;
        /// <summary>
        /// Provides writeExt for sending the payload and IsConnected for the cycle-test check.
        /// </summary>
        [Import] public IModuleCommunicationInfo ModuleCommunication { get { return _ModuleCommunication; } set { SetProperty(ref _ModuleCommunication, value); } }

        private MITEZADeviceInfo _DeviceInfo;
        /// <summary>
        /// Online gates every send and decides whether turning on the cycle test starts a worker.
        /// </summary>
        [Import] public MITEZADeviceInfo DeviceInfo { get { return _DeviceInfo; } set { SetProperty(ref _DeviceInfo, value); } }

        /// <summary>
        /// Used by Bytes to reject a value before it reaches the project. Both bounds are
        /// inclusive: with low 1 and high 8, the values 1 and 8 pass, while 0 or 9 throws
        /// ArgumentException.
        /// </summary>
        protected void CheckLimits(decimal value, decimal low, decimal high)
        {
            if (value < low || value > high) throw new ArgumentException($"Value must be between {low} and {high}.");
        }

        /// <summary>
        /// Created by StartCycleTest when none exists, and replaced when a previous run is still
        /// cancelling.
        /// </summary>
        private BackgroundWorker _CycleTestWorker;

        /// <summary>
        /// Brings the six collections to 64 neutral entries. An empty collection gets entries
        /// appended, and a non-empty one is overwritten in place at indexes 0 to 63. A non-empty
        /// collection must therefore already hold 64 entries, or the indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void InitializeBits()
        {
            // The public collection setters accept null, so each collection is recreated here
            // through its property rather than its field.
            if (bitColor == null) bitColor = new ObservableCollection<string>();
            if (bitSwitchNumber == null) bitSwitchNumber = new ObservableCollection<uint>();
            if (buttonTopVisibility == null) buttonTopVisibility = new ObservableCollection<Visibility>();
            if (buttonBottomVisibility == null) buttonBottomVisibility = new ObservableCollection<Visibility>();
            if (bitInvert == null) bitInvert = new ObservableCollection<string>();
            if (bitValue == null) bitValue = new ObservableCollection<int>();

            // Colors start as White; LoadSwitchBits then sets the real ones through SetBitColor.
            if(bitColor.Count == 0)
                for (int i = 0; i < 64; i++) bitColor.Add("White");
            else
                for (int i = 0; i < 64; i++) bitColor[i] = "White";

            // The first fill appends one entry per receive parameter, so its count follows
            // ProjectData.Receive. Later calls copy only entries 0 to 63.
            if (bitSwitchNumber.Count == 0)
                foreach (Parm parm in ProjectData.Receive) bitSwitchNumber.Add(parm.SwitchNumber);
            else
                for (int i = 0; i < 64; i++) bitSwitchNumber[i] = ProjectData.Receive[i].SwitchNumber;

            // The first fill runs only when both lists are empty, which keeps top and bottom
            // aligned by index. LoadSwitchBits overwrites every entry right afterwards through
            // SetButtonVisibility.
            if (buttonTopVisibility.Count == 0 && buttonBottomVisibility.Count == 0)
                foreach (Parm parm in ProjectData.Receive)
                {
                    if (parm.Function == 2)
                    {
                        if(parm.Position == 0)
                        {
                            buttonTopVisibility.Add(Visibility.Visible);
                            buttonBottomVisibility.Add(Visibility.Collapsed);
                        }
                        else if(parm.Position == 1)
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
            else
                for (int i = 0; i < 64; i++)
                {
                    buttonTopVisibility[i] = Visibility.Collapsed;
                    buttonBottomVisibility[i] = Visibility.Collapsed;
                }    

            // Every bit starts as not inverted; SetBitInvert applies the project's flag.
            if (bitInvert.Count == 0)
                for (int i = 0; i < 64; i++) bitInvert.Add("White");
            else
                for (int i = 0; i < 64; i++) bitInvert[i] = "White";

            // All bits are shown as off. bitMessage is not cleared here, so the payload can still
            // hold bits set before this call.
            if (bitValue.Count == 0)
                for (int i = 0; i < 64; i++) bitValue.Add(0);
            else
                for (int i = 0; i < 64; i++) bitValue[i] = 0;
        }

        /// <summary>
        /// Full refresh from the project. It resets every collection, then derives color, switch
        /// number, invert color, button visibility and custom LED color for each of the 64 bits. It
        /// must run after ProjectData is imported and before any bit setter writes bitValue.
        /// </summary>
        public void LoadSwitchBits()
        {
            InitializeBits();
            for(int i = 0; i < 64; i++)
            {
                // Each call reads only ProjectData and writes its own collection or the project's
                // CustomColor, and none reads another's output, so the order of these five calls
                // does not change the result.
                SetBitColor(i);
                SetBitSwitchNumber(i);
                SetBitInvert(i);
                SetButtonVisibility(i);
                SetCustomColor(i);
            }
        }

        /// <summary>
        /// Maps the parameter's Function to a color name: 0 and 1 give White, 2 Cyan, 3 Orange, 4
        /// and 6 Yellow, 5 and 7 Magenta, 8 Red, 9 Green and 10 Blue. Any other Function leaves the
        /// entry as it was, which after InitializeBits is White.
        /// </summary>
        public void SetBitColor(int index)
        {
            if (ProjectData.Receive[index].Function == 0)
                bitColor[index] = "White";
            else if (ProjectData.Receive[index].Function == 1)
                bitColor[index] = "White";
            else if (ProjectData.Receive[index].Function == 2)
                bitColor[index] = "Cyan";
            else if (ProjectData.Receive[index].Function == 3)
                bitColor[index] = "Orange";
            else if (ProjectData.Receive[index].Function == 4)
                bitColor[index] = "Yellow";
            else if (ProjectData.Receive[index].Function == 5)
                bitColor[index] = "Magenta";
            else if (ProjectData.Receive[index].Function == 6)
                bitColor[index] = "Yellow";
            else if (ProjectData.Receive[index].Function == 7)
                bitColor[index] = "Magenta";
            else if (ProjectData.Receive[index].Function == 8)
                bitColor[index] = "Red";
            else if (ProjectData.Receive[index].Function == 9)
                bitColor[index] = "Green";
            else if (ProjectData.Receive[index].Function == 10)
                bitColor[index] = "Blue";
        }

        public ObservableCollection<string> bitColor
        {
            get { return _bitColor; }
            set { SetProperty(ref _bitColor, value); }
        }

        /// <summary>
        /// Copies one switch number. The collection must already hold this index, so InitializeBits
        /// has to run first.
        /// </summary>
        public void SetBitSwitchNumber(int index)
        {
            bitSwitchNumber[index] = ProjectData.Receive[index].SwitchNumber;
        }

        public ObservableCollection<uint> bitSwitchNumber
        {
            get { return _bitSwitchNumber; }
            set { SetProperty(ref _bitSwitchNumber, value); }
        }

        /// <summary>
        /// Functions 3, 8, 9 and 10 get one button, on top for Position 0 and at the bottom for
        /// Position 1, and every other Function collapses both. A qualifying Function with any
        /// other Position keeps the pair's previous values.
        /// </summary>
        public void SetButtonVisibility(int index)
        {
            if (ProjectData.Receive[index].Function == 3 || ProjectData.Receive[index].Function == 8 ||
                ProjectData.Receive[index].Function == 9 || ProjectData.Receive[index].Function == 10)
            {
                if(ProjectData.Receive[index].Position == 0)
                {
                    buttonTopVisibility[index] = Visibility.Visible;
                    buttonBottomVisibility[index] = Visibility.Collapsed;
                }
                else if (ProjectData.Receive[index].Position == 1)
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

        public ObservableCollection<Visibility> buttonBottomVisibility
        {
            get { return _buttonBottomVisibility; }
            set { SetProperty(ref _buttonBottomVisibility, value); }
        }

        /// <summary>
        /// The LED presets read the same Invert flag to decide which bits they set, so this color
        /// matches their behavior.
        /// </summary>
        public void SetBitInvert(int index)
        {
            if (ProjectData.Receive[index].Invert)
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

        public ObservableCollection<int> bitValue
        {
            get { return _bitValue; }
            set { SetProperty(ref _bitValue, value); }
        }

        /// <summary>
        /// Copies into the project the color of the custom LED that belongs to this bit's switch
        /// and position. CustomLED holds two entries per switch, so switch 3 at Position 1 reads
        /// entry (3 - 1) * 2 + 1 = 5. SwitchNumber 0 is skipped, which also keeps the unsigned
        /// subtraction from wrapping, and the bit's CustomColor then stays as it was.
        /// </summary>
        public void SetCustomColor(int index)
        {
            if (ProjectData.Receive[index].SwitchNumber != 0)
            {
                ProjectData.Receive[index].CustomColor = (uint)ProjectData.CustomLED[(ProjectData.Receive[index].SwitchNumber - 1) * 2 + ProjectData.Receive[index].Position].Color;
            }
        }

        /// <summary>
        /// Reads 0 when no project is imported. The setter has no null check and needs ProjectData.
        /// PGN and SA are derived from ID, but the setter announces only IDHex.
        /// </summary>
        public decimal ID
        {
            get { return ProjectData != null ? ProjectData.ReceiveMessage.ID : 0; }
            set { ProjectData.ReceiveMessage.ID = value; FirePropertyChanged("IDHex"); }
        }

        /// <summary>
        /// Shows the low 32 bits of ID as eight uppercase hex digits, so ID 0x18FEF100 reads
        /// "18FEF100" and 0x1F reads "0000001F". The setter parses with NumberStyles.HexNumber,
        /// which allows surrounding whitespace but no 0x prefix. Non-hex text throws
        /// FormatException, and more than eight significant digits throw OverflowException. ID is
        /// written only when the parsed value differs from the current one.
        /// </summary>
        public string IDHex
        {
            get { return ((uint)ID).ToString("X8"); }
            set { uint result = uint.Parse(value, NumberStyles.HexNumber); if (ID != result) ID = result; }
        }

        /// <summary>
        /// Bits 8 to 23 of ID. For ID 0x18FEF100 the getter gives (0x18FEF100 &amp; 0xFFFF00)
        /// &gt;&gt; 8 = 0xFEF1. The setter clears those bits with the mask and adds the new value
        /// shifted left by 8, so setting 0x1234 turns 0x18FEF100 into 0x18123400 and keeps both the
        /// top byte and SA.
        /// </summary>
        public UInt16 PGN
        {
            get { return (UInt16)(((ulong)ID & 0xFFFF00) >> 8); }
            set { ID = ((ulong)ID & 0xFFFFFFFFFF0000FF) + ((ulong)value << 8); FirePropertyChanged("PGN"); }
        }

        /// <summary>
        /// Low 8 bits of ID, so 0x18FEF121 gives 0x21. The setter clears the low byte and adds the
        /// value, so setting 0x05 on 0x18FEF121 gives 0x18FEF105.
        /// </summary>
        public UInt16 SA
        {
            get { return (UInt16)((ulong)ID & 0x0000FF); }
            set { ID = ((ulong)ID & 0xFFFFFFFFFFFFFF00) + value; FirePropertyChanged("SA"); }
        }

        /// <summary>
        /// Follows the same pattern as ID, for ReceiveMessage.Mask. It reads 0 with no project, and
        /// the setter needs ProjectData.
        /// </summary>
        public decimal Mask
        {
            get { return ProjectData != null ? ProjectData.ReceiveMessage.Mask : 0; }
            set { ProjectData.ReceiveMessage.Mask = value; FirePropertyChanged("MaskHex"); }
        }

        /// <summary>
        /// Parsing follows the same rules as IDHex: eight uppercase digits out, hex text without a
        /// prefix in, and a write only when the value changes.
        /// </summary>
        public string MaskHex
        {
            get { return ((uint)Mask).ToString("X8"); }
            set { uint result = uint.Parse(value, NumberStyles.HexNumber); if (Mask != result) Mask = result; }
        }

        /// <summary>
        /// Length passed to writeExt by SendBitMessage, limited to 1 to 8 to match the eight-byte
        /// bitMessage. It reads 0 with no project, which collapses every ByteNVisibility.
        /// </summary>
        public uint Bytes
        {
            get { return ProjectData != null ? ProjectData.ReceiveMessage.Bytes : 0; }
            set
            {
                // The range check comes first, so an out-of-range value throws before the project
                // changes or any notice fires.
                CheckLimits(value, 1, 8);
                ProjectData.ReceiveMessage.Bytes = value;
                // Each ByteNVisibility is computed from Bytes and has no field of its own, so each
                // needs its own notice whenever the count changes.
                FirePropertyChanged("Bytes"); FirePropertyChanged("Byte2Visibility");
                FirePropertyChanged("Byte3Visibility"); FirePropertyChanged("Byte4Visibility"); FirePropertyChanged("Byte5Visibility");
                FirePropertyChanged("Byte6Visibility"); FirePropertyChanged("Byte7Visibility"); FirePropertyChanged("Byte8Visibility");
            }
        }

        /// <summary>
        /// Byte N is shown when Bytes is at least N. With Bytes = 3, Byte2 and Byte3 are Visible
        /// and Byte4 to Byte8 are Collapsed.
        /// </summary>
        public Visibility Byte2Visibility { get { return Bytes >= 2 ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility Byte3Visibility { get { return Bytes >= 3 ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility Byte4Visibility { get { return Bytes >= 4 ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility Byte5Visibility { get { return Bytes >= 5 ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility Byte6Visibility { get { return Bytes >= 6 ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility Byte7Visibility { get { return Bytes >= 7 ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility Byte8Visibility { get { return Bytes >= 8 ? Visibility.Visible : Visibility.Collapsed; } }

        /// <summary>
        /// Bit 0 sits in byte 0 at mask 0x01. ANDing with 0xFE clears it and keeps the other seven
        /// bits, and the OR puts it back when checked. Every BitNIsChecked property below follows
        /// this pattern, with bit N in byte N / 8 at mask 1 &lt;&lt; (N % 8).
        /// </summary>
        public bool Bit0IsChecked
        {
            get
            {
                return _Bit0IsChecked;
            }
            set
            {
                // While the cycle test runs, a toggle is dropped without being stored, so the
                // property keeps its old value.
                if (CycleTestIsChecked) return;
                // The remaining steps run whatever SetProperty does, so assigning the same value
                // again still rewrites bitValue and resends the message.
                SetProperty(ref _Bit0IsChecked, value);
                bitValue[0] = value ? 1 : 0;
                bitMessage[0] = ((byte)((bitMessage[0] & 0xFE) | (value ? 0x01 : 0x00)));
                // Sends only while the device is online. Offline changes stay in bitMessage and go
                // out with the next send.
                SendBitMessage();
            }
        }

        /// <summary>
        /// Bit 1: byte 0, mask 0x02, cleared with 0xFD.
        /// </summary>
        public bool Bit1IsChecked
        {
            get { return _Bit1IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit1IsChecked, value);
                bitValue[1] = value ? 1 : 0;
                bitMessage[0] = ((byte)((bitMessage[0] & 0xFD) | (value ? 0x02 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit2IsChecked
        {
            get { return _Bit2IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit2IsChecked, value);
                bitValue[2] = value ? 1 : 0;
                bitMessage[0] = ((byte)((bitMessage[0] & 0xFB) | (value ? 0x04 : 0x00)));
                SendBitMessage();
            }
        }

        /// <summary>
        /// Bit 3: byte 0, mask 0x08. If byte 0 is 0x01, checking this bit gives 0x09.
        /// </summary>
        public bool Bit3IsChecked
        {
            get { return _Bit3IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit3IsChecked, value);
                bitValue[3] = value ? 1 : 0;
                bitMessage[0] = ((byte)((bitMessage[0] & 0xF7) | (value ? 0x08 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit4IsChecked
        {
            get { return _Bit4IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit4IsChecked, value);
                bitValue[4] = value ? 1 : 0;
                bitMessage[0] = ((byte)((bitMessage[0] & 0xEF) | (value ? 0x10 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit5IsChecked
        {
            get { return _Bit5IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit5IsChecked, value);
                bitValue[5] = value ? 1 : 0;
                bitMessage[0] = ((byte)((bitMessage[0] & 0xDF) | (value ? 0x20 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit6IsChecked
        {
            get { return _Bit6IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit6IsChecked, value);
                bitValue[6] = value ? 1 : 0;
                bitMessage[0] = ((byte)((bitMessage[0] & 0xBF) | (value ? 0x40 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit7IsChecked
        {
            get { return _Bit7IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit7IsChecked, value);
                bitValue[7] = value ? 1 : 0;
                // Top bit of byte 0. If byte 0 is 0x81, clearing this bit gives 0x81 & 0x7F =
                // 0x01.
                bitMessage[0] = ((byte)((bitMessage[0] & 0x7F) | (value ? 0x80 : 0x00)));
                SendBitMessage();
            }
        }

        /// <summary>
        /// First bit of byte 1: 8 / 8 = 1 and 8 % 8 = 0, so mask 0x01 in bitMessage[1].
        /// </summary>
        public bool Bit8IsChecked
        {
            get { return _Bit8IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit8IsChecked, value);
                bitValue[8] = value ? 1 : 0;
                bitMessage[1] = ((byte)((bitMessage[1] & 0xFE) | (value ? 0x01 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit9IsChecked
        {
            get { return _Bit9IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit9IsChecked, value);
                bitValue[9] = value ? 1 : 0;
                bitMessage[1] = ((byte)((bitMessage[1] & 0xFD) | (value ? 0x02 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit10IsChecked
        {
            get { return _Bit10IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit10IsChecked, value);
                bitValue[10] = value ? 1 : 0;
                // Bit 10 is byte 1 at mask 0x04. An empty byte 1 becomes 0x04 when it is checked.
                bitMessage[1] = ((byte)((bitMessage[1] & 0xFB) | (value ? 0x04 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit11IsChecked
        {
            get { return _Bit11IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit11IsChecked, value);
                bitValue[11] = value ? 1 : 0;
                bitMessage[1] = ((byte)((bitMessage[1] & 0xF7) | (value ? 0x08 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit12IsChecked
        {
            get { return _Bit12IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit12IsChecked, value);
                bitValue[12] = value ? 1 : 0;
                bitMessage[1] = ((byte)((bitMessage[1] & 0xEF) | (value ? 0x10 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit13IsChecked
        {
            get { return _Bit13IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit13IsChecked, value);
                bitValue[13] = value ? 1 : 0;
                bitMessage[1] = ((byte)((bitMessage[1] & 0xDF) | (value ? 0x20 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit14IsChecked
        {
            get { return _Bit14IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit14IsChecked, value);
                bitValue[14] = value ? 1 : 0;
                bitMessage[1] = ((byte)((bitMessage[1] & 0xBF) | (value ? 0x40 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit15IsChecked
        {
            get { return _Bit15IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit15IsChecked, value);
                bitValue[15] = value ? 1 : 0;
                bitMessage[1] = ((byte)((bitMessage[1] & 0x7F) | (value ? 0x80 : 0x00)));
                SendBitMessage();
            }
        }

        /// <summary>
        /// First bit of byte 2: 16 / 8 = 2, mask 0x01.
        /// </summary>
        public bool Bit16IsChecked
        {
            get { return _Bit16IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit16IsChecked, value);
                bitValue[16] = value ? 1 : 0;
                bitMessage[2] = ((byte)((bitMessage[2] & 0xFE) | (value ? 0x01 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit17IsChecked
        {
            get { return _Bit17IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit17IsChecked, value);
                bitValue[17] = value ? 1 : 0;
                bitMessage[2] = ((byte)((bitMessage[2] & 0xFD) | (value ? 0x02 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit18IsChecked
        {
            get { return _Bit18IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit18IsChecked, value);
                bitValue[18] = value ? 1 : 0;
                bitMessage[2] = ((byte)((bitMessage[2] & 0xFB) | (value ? 0x04 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit19IsChecked
        {
            get { return _Bit19IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit19IsChecked, value);
                bitValue[19] = value ? 1 : 0;
                bitMessage[2] = ((byte)((bitMessage[2] & 0xF7) | (value ? 0x08 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit20IsChecked
        {
            get { return _Bit20IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit20IsChecked, value);
                bitValue[20] = value ? 1 : 0;
                bitMessage[2] = ((byte)((bitMessage[2] & 0xEF) | (value ? 0x10 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit21IsChecked
        {
            get { return _Bit21IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit21IsChecked, value);
                bitValue[21] = value ? 1 : 0;
                bitMessage[2] = ((byte)((bitMessage[2] & 0xDF) | (value ? 0x20 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit22IsChecked
        {
            get { return _Bit22IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit22IsChecked, value);
                bitValue[22] = value ? 1 : 0;
                bitMessage[2] = ((byte)((bitMessage[2] & 0xBF) | (value ? 0x40 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit23IsChecked
        {
            get { return _Bit23IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit23IsChecked, value);
                bitValue[23] = value ? 1 : 0;
                bitMessage[2] = ((byte)((bitMessage[2] & 0x7F) | (value ? 0x80 : 0x00)));
                SendBitMessage();
            }
        }

        /// <summary>
        /// First bit of byte 3: 24 / 8 = 3, mask 0x01.
        /// </summary>
        public bool Bit24IsChecked
        {
            get { return _Bit24IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit24IsChecked, value);
                bitValue[24] = value ? 1 : 0;
                bitMessage[3] = ((byte)((bitMessage[3] & 0xFE) | (value ? 0x01 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit25IsChecked
        {
            get { return _Bit25IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit25IsChecked, value);
                bitValue[25] = value ? 1 : 0;
                bitMessage[3] = ((byte)((bitMessage[3] & 0xFD) | (value ? 0x02 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit26IsChecked
        {
            get { return _Bit26IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit26IsChecked, value);
                bitValue[26] = value ? 1 : 0;
                bitMessage[3] = ((byte)((bitMessage[3] & 0xFB) | (value ? 0x04 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit27IsChecked
        {
            get { return _Bit27IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit27IsChecked, value);
                bitValue[27] = value ? 1 : 0;
                bitMessage[3] = ((byte)((bitMessage[3] & 0xF7) | (value ? 0x08 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit28IsChecked
        {
            get { return _Bit28IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit28IsChecked, value);
                bitValue[28] = value ? 1 : 0;
                bitMessage[3] = ((byte)((bitMessage[3] & 0xEF) | (value ? 0x10 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit29IsChecked
        {
            get { return _Bit29IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit29IsChecked, value);
                bitValue[29] = value ? 1 : 0;
                bitMessage[3] = ((byte)((bitMessage[3] & 0xDF) | (value ? 0x20 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit30IsChecked
        {
            get { return _Bit30IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit30IsChecked, value);
                bitValue[30] = value ? 1 : 0;
                bitMessage[3] = ((byte)((bitMessage[3] & 0xBF) | (value ? 0x40 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit31IsChecked
        {
            get { return _Bit31IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit31IsChecked, value);
                bitValue[31] = value ? 1 : 0;
                bitMessage[3] = ((byte)((bitMessage[3] & 0x7F) | (value ? 0x80 : 0x00)));
                SendBitMessage();
            }
        }

        /// <summary>
        /// First bit of byte 4: 32 / 8 = 4, mask 0x01.
        /// </summary>
        public bool Bit32IsChecked
        {
            get { return _Bit32IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit32IsChecked, value);
                bitValue[32] = value ? 1 : 0;
                bitMessage[4] = ((byte)((bitMessage[4] & 0xFE) | (value ? 0x01 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit33IsChecked
        {
            get { return _Bit33IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit33IsChecked, value);
                bitValue[33] = value ? 1 : 0;
                bitMessage[4] = ((byte)((bitMessage[4] & 0xFD) | (value ? 0x02 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit34IsChecked
        {
            get { return _Bit34IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit34IsChecked, value);
                bitValue[34] = value ? 1 : 0;
                bitMessage[4] = ((byte)((bitMessage[4] & 0xFB) | (value ? 0x04 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit35IsChecked
        {
            get { return _Bit35IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit35IsChecked, value);
                bitValue[35] = value ? 1 : 0;
                bitMessage[4] = ((byte)((bitMessage[4] & 0xF7) | (value ? 0x08 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit36IsChecked
        {
            get { return _Bit36IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit36IsChecked, value);
                bitValue[36] = value ? 1 : 0;
                bitMessage[4] = ((byte)((bitMessage[4] & 0xEF) | (value ? 0x10 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit37IsChecked
        {
            get { return _Bit37IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit37IsChecked, value);
                bitValue[37] = value ? 1 : 0;
                bitMessage[4] = ((byte)((bitMessage[4] & 0xDF) | (value ? 0x20 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit38IsChecked
        {
            get { return _Bit38IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit38IsChecked, value);
                bitValue[38] = value ? 1 : 0;
                bitMessage[4] = ((byte)((bitMessage[4] & 0xBF) | (value ? 0x40 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit39IsChecked
        {
            get { return _Bit39IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit39IsChecked, value);
                bitValue[39] = value ? 1 : 0;
                bitMessage[4] = ((byte)((bitMessage[4] & 0x7F) | (value ? 0x80 : 0x00)));
                SendBitMessage();
            }
        }

        /// <summary>
        /// First bit of byte 5: 40 / 8 = 5, mask 0x01.
        /// </summary>
        public bool Bit40IsChecked
        {
            get { return _Bit40IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit40IsChecked, value);
                bitValue[40] = value ? 1 : 0;
                bitMessage[5] = ((byte)((bitMessage[5] & 0xFE) | (value ? 0x01 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit41IsChecked
        {
            get { return _Bit41IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit41IsChecked, value);
                bitValue[41] = value ? 1 : 0;
                bitMessage[5] = ((byte)((bitMessage[5] & 0xFD) | (value ? 0x02 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit42IsChecked
        {
            get { return _Bit42IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit42IsChecked, value);
                bitValue[42] = value ? 1 : 0;
                // Bit 42 is byte 5 at mask 0x04, cleared with 0xFB.
                bitMessage[5] = ((byte)((bitMessage[5] & 0xFB) | (value ? 0x04 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit43IsChecked
        {
            get { return _Bit43IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit43IsChecked, value);
                bitValue[43] = value ? 1 : 0;
                bitMessage[5] = ((byte)((bitMessage[5] & 0xF7) | (value ? 0x08 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit44IsChecked
        {
            get { return _Bit44IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit44IsChecked, value);
                bitValue[44] = value ? 1 : 0;
                bitMessage[5] = ((byte)((bitMessage[5] & 0xEF) | (value ? 0x10 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit45IsChecked
        {
            get { return _Bit45IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit45IsChecked, value);
                bitValue[45] = value ? 1 : 0;
                bitMessage[5] = ((byte)((bitMessage[5] & 0xDF) | (value ? 0x20 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit46IsChecked
        {
            get { return _Bit46IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit46IsChecked, value);
                bitValue[46] = value ? 1 : 0;
                bitMessage[5] = ((byte)((bitMessage[5] & 0xBF) | (value ? 0x40 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit47IsChecked
        {
            get { return _Bit47IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit47IsChecked, value);
                bitValue[47] = value ? 1 : 0;
                bitMessage[5] = ((byte)((bitMessage[5] & 0x7F) | (value ? 0x80 : 0x00)));
                SendBitMessage();
            }
        }

        /// <summary>
        /// First bit of byte 6: 48 / 8 = 6, mask 0x01.
        /// </summary>
        public bool Bit48IsChecked
        {
            get { return _Bit48IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit48IsChecked, value);
                bitValue[48] = value ? 1 : 0;
                bitMessage[6] = ((byte)((bitMessage[6] & 0xFE) | (value ? 0x01 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit49IsChecked
        {
            get { return _Bit49IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit49IsChecked, value);
                bitValue[49] = value ? 1 : 0;
                bitMessage[6] = ((byte)((bitMessage[6] & 0xFD) | (value ? 0x02 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit50IsChecked
        {
            get { return _Bit50IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit50IsChecked, value);
                bitValue[50] = value ? 1 : 0;
                bitMessage[6] = ((byte)((bitMessage[6] & 0xFB) | (value ? 0x04 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit51IsChecked
        {
            get { return _Bit51IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit51IsChecked, value);
                bitValue[51] = value ? 1 : 0;
                bitMessage[6] = ((byte)((bitMessage[6] & 0xF7) | (value ? 0x08 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit52IsChecked
        {
            get { return _Bit52IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit52IsChecked, value);
                bitValue[52] = value ? 1 : 0;
                bitMessage[6] = ((byte)((bitMessage[6] & 0xEF) | (value ? 0x10 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit53IsChecked
        {
            get { return _Bit53IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit53IsChecked, value);
                bitValue[53] = value ? 1 : 0;
                bitMessage[6] = ((byte)((bitMessage[6] & 0xDF) | (value ? 0x20 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit54IsChecked
        {
            get { return _Bit54IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit54IsChecked, value);
                bitValue[54] = value ? 1 : 0;
                bitMessage[6] = ((byte)((bitMessage[6] & 0xBF) | (value ? 0x40 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit55IsChecked
        {
            get { return _Bit55IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit55IsChecked, value);
                bitValue[55] = value ? 1 : 0;
                bitMessage[6] = ((byte)((bitMessage[6] & 0x7F) | (value ? 0x80 : 0x00)));
                SendBitMessage();
            }
        }

        /// <summary>
        /// First bit of byte 7: 56 / 8 = 7, mask 0x01.
        /// </summary>
        public bool Bit56IsChecked
        {
            get { return _Bit56IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit56IsChecked, value);
                bitValue[56] = value ? 1 : 0;
                bitMessage[7] = ((byte)((bitMessage[7] & 0xFE) | (value ? 0x01 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit57IsChecked
        {
            get { return _Bit57IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit57IsChecked, value);
                bitValue[57] = value ? 1 : 0;
                bitMessage[7] = ((byte)((bitMessage[7] & 0xFD) | (value ? 0x02 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit58IsChecked
        {
            get { return _Bit58IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit58IsChecked, value);
                bitValue[58] = value ? 1 : 0;
                bitMessage[7] = ((byte)((bitMessage[7] & 0xFB) | (value ? 0x04 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit59IsChecked
        {
            get { return _Bit59IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit59IsChecked, value);
                bitValue[59] = value ? 1 : 0;
                bitMessage[7] = ((byte)((bitMessage[7] & 0xF7) | (value ? 0x08 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit60IsChecked
        {
            get { return _Bit60IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit60IsChecked, value);
                bitValue[60] = value ? 1 : 0;
                bitMessage[7] = ((byte)((bitMessage[7] & 0xEF) | (value ? 0x10 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit61IsChecked
        {
            get { return _Bit61IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit61IsChecked, value);
                bitValue[61] = value ? 1 : 0;
                bitMessage[7] = ((byte)((bitMessage[7] & 0xDF) | (value ? 0x20 : 0x00)));
                SendBitMessage();
            }
        }

        public bool Bit62IsChecked
        {
            get { return _Bit62IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit62IsChecked, value);
                bitValue[62] = value ? 1 : 0;
                bitMessage[7] = ((byte)((bitMessage[7] & 0xBF) | (value ? 0x40 : 0x00)));
                SendBitMessage();
            }
        }

        /// <summary>
        /// Top bit of the last byte: 63 / 8 = 7 and 63 % 8 = 7, so mask 0x80, cleared with 0x7F.
        /// </summary>
        public bool Bit63IsChecked
        {
            get { return _Bit63IsChecked; }
            set
            {
                if (CycleTestIsChecked) return;
                SetProperty(ref _Bit63IsChecked, value);
                bitValue[63] = value ? 1 : 0;
                bitMessage[7] = ((byte)((bitMessage[7] & 0x7F) | (value ? 0x80 : 0x00)));
                SendBitMessage();
            }
        }

        /// <summary>
        /// Writes the whole bitMessage under the project's receive ID, with Bytes as the length
        /// argument. The decimal ID is cast to int, so an ID above int.MaxValue throws
        /// OverflowException here. The bit setters, the LED presets and CycleTestProgress all send
        /// through this method, and nothing is sent while DeviceInfo.Online is false.
        /// </summary>
        private void SendBitMessage()
        {
            if(DeviceInfo.Online)
            {
                ModuleCommunication.writeExt((int)ProjectData.ReceiveMessage.ID, ref bitMessage, (int)ProjectData.ReceiveMessage.Bytes);
            }
        }

        /// <summary>
        /// Preset that drives every receive parameter at once. When set to true, each non-inverted
        /// parameter whose Function is 3, 8, 9 or 10 gets its bit set, every other parameter's bit
        /// is cleared, and one message is sent. Setting false only stores the flag and sends
        /// nothing, and the whole setter is ignored while the cycle test runs.
        /// </summary>
        public bool LEDOnIsChecked
        {
            get { return _LEDOnIsChecked; }
            set
            {
                if (!CycleTestIsChecked)
                {
                    SetProperty(ref _LEDOnIsChecked, value);

                    if(value)
                    {
                        // Clearing LEDOff keeps the two presets exclusive. LEDOffIsChecked with
                        // false only stores its flag, so this does not recurse back into this
                        // setter.
                        LEDOffIsChecked = false;
                        foreach (Parm parm in ProjectData.Receive)
                        {
                            if ((parm.Function == 3 || parm.Function == 8 || parm.Function == 9 || parm.Function == 10) && !parm.Invert)
                            {
                                // The % operator binds tighter than <<, so this is 1 << (Bit % 8):
                                // Bit 13 sets 0x20 in bitMessage[1]. Only bitValue and the payload
                                // change, and the BitNIsChecked fields keep their values.
                                bitMessage[parm.Bit / 8] = (byte)(bitMessage[parm.Bit / 8] | (1 << (int)parm.Bit % 8));
                                bitValue[(int)parm.Bit] = 1;
                            }
                            else
                            {
                                // ~ gives an int with only that bit clear, and the AND followed by
                                // the byte cast removes the bit and keeps the rest: 0x2F with Bit
                                // 13 becomes 0x0F.
                                bitMessage[parm.Bit / 8] = (byte)(bitMessage[parm.Bit / 8] & ~(1 << (int)parm.Bit % 8));
                                bitValue[(int)parm.Bit] = 0;
                            }
                        }
                        SendBitMessage();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of LEDOnIsChecked. When set to true, the qualifying parameters that are inverted
        /// get their bit set and every other bit is cleared, then one message is sent.
        /// </summary>
        public bool LEDOffIsChecked
        {
            get { return _LEDOffIsChecked; }
            set
            {
                if (!CycleTestIsChecked)
                {
                    SetProperty(ref _LEDOffIsChecked, value);

                    if(value)
                    {
                        // Storing false in LEDOn only sets its flag, so the two presets do not
                        // call each other in a loop.
                        LEDOnIsChecked = false;
                        foreach (Parm parm in ProjectData.Receive)
                        {
                            if ((parm.Function == 3 || parm.Function == 8 || parm.Function == 9 || parm.Function == 10) && parm.Invert)
                            {
                                bitMessage[parm.Bit / 8] = (byte)(bitMessage[parm.Bit / 8] | (1 << (int)parm.Bit % 8));
                                bitValue[(int)parm.Bit] = 1;
                            }
                            else
                            {
                                bitMessage[parm.Bit / 8] = (byte)(bitMessage[parm.Bit / 8] & ~(1 << (int)parm.Bit % 8));
                                bitValue[(int)parm.Bit] = 0;
                            }
                        }
                        SendBitMessage();
                    }
                }
            }
        }

        /// <summary>
        /// Both presets are cleared before the flag changes, because once the flag is true their
        /// setters return early and could not be reset. When value is true but the device is
        /// offline, the flag is still stored, which locks the bit and LED setters, yet only
        /// StopCycleTest runs and no worker starts.
        /// </summary>
        public bool CycleTestIsChecked
        {
            get { return _CycleTestIsChecked; }
            set
            {
                LEDOnIsChecked = false;
                LEDOffIsChecked = false;
                SetProperty(ref _CycleTestIsChecked, value);

                if (value && DeviceInfo.Online)
                {
                    // Clears every displayed bit so the previous pattern does not stay lit beside
                    // the cycling one. The worker zeroes bitMessage itself.
                    for (int i = 0; i < 64; i++)
                        if (bitValue[i] == 1) bitValue[i] = 0;
                    StartCycleTest();
                }
                else
                {
                    // Turning the test off only requests cancellation, and the worker ends at its
                    // next check of CancellationPending.
                    StopCycleTest();
                }
            }
        }

        /// <summary>
        /// The &amp;&amp; binds tighter than ||, so a new worker is made when none exists or when
        /// the old one is busy with a cancellation pending. In the second case the handlers are
        /// moved off the old worker, so its remaining progress reports no longer reach
        /// CycleTestProgress.
        /// </summary>
        private void StartCycleTest()
        {
            if (_CycleTestWorker == null || _CycleTestWorker.IsBusy && _CycleTestWorker.CancellationPending)
            {
                if (_CycleTestWorker != null)
                {
                    _CycleTestWorker.ProgressChanged -= CycleTestProgress;
                    _CycleTestWorker.DoWork -= CycleTestWork;
                }

                _CycleTestWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                _CycleTestWorker.ProgressChanged += CycleTestProgress;
                _CycleTestWorker.DoWork += CycleTestWork;
            }

            // A worker already running without a pending cancel is left alone, so repeated starts
            // never run two loops. Nothing starts without a project.
            if (ProjectData != null && !_CycleTestWorker.IsBusy)
            {
                _CycleTestWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending, which CycleTestWork checks. The method does
        /// nothing when no run is active.
        /// </summary>
        public void StopCycleTest()
        {
            if (_CycleTestWorker != null && _CycleTestWorker.IsBusy)
            {
                _CycleTestWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It clears the payload and then, while the connection
        /// reports up, repeatedly reports the current index and advances index to the next receive
        /// parameter whose Function is 3, 8, 9 or 10, pausing 400 ms per step. If IsConnected
        /// returns false, the method returns at once and the worker ends while the cycle flag stays
        /// checked.
        /// </summary>
        private void CycleTestWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            // All eight bytes are cleared so the first step starts from an empty pattern.
            // CycleTestProgress clears the array again on every step.
            bitMessage[0] = bitMessage[1] = bitMessage[2] = bitMessage[3] = bitMessage[4] = bitMessage[5] = bitMessage[6] = bitMessage[7] = 0x00;

            if (ModuleCommunication.IsConnected())
            {
                while (true)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                    // index is wrapped in a new array so the handler receives this step's value
                    // even though index keeps changing. The first report of a run uses whatever
                    // index was left from before, which need not be a qualifying bit; on the first
                    // run it is 0.
                    worker.ReportProgress(0, new[] { index });
                    // With qualifying bits 5 and 20 and index 0, the reports go 0, 5, 20, 5, 20
                    // and so on, and after 63 the modulo wraps to 0.
                    index = (index + 1) % 64;
                    var parm = ProjectData.Receive[index];
                    // When no parameter qualifies, this search keeps cycling through all 64
                    // entries, and the CancellationPending test is its only way out. With at least
                    // one qualifying parameter it stops at the next match.
                    while (!worker.CancellationPending && parm.Function != 3 && parm.Function != 8 && parm.Function != 9 && parm.Function != 10)
                    {
                        index = (index + 1) % 64;
                        parm = ProjectData.Receive[index];
                    }

                    // Pause between steps. Cancellation is noticed only after the pause, so
                    // stopping can lag by up to 400 ms.
                    Thread.Sleep(400);
                }
            }
        }

        /// <summary>
        /// BackgroundWorker raises ProgressChanged through the synchronization context captured by
        /// RunWorkerAsync, so this runs on the thread that started the worker and can update
        /// bitValue there. Each call lights exactly one bit: it zeroes the payload, sets the
        /// reported bit, clears the previous bit's display, marks the new one, and sends.
        /// </summary>
        private void CycleTestProgress(object sender, ProgressChangedEventArgs progressChangedEventArgs)
        {
            // Reports whose user state is not an int[] are ignored.
            var indexes = progressChangedEventArgs.UserState as int[];

            if (indexes != null)
            {
                bitMessage[0] = bitMessage[1] = bitMessage[2] = bitMessage[3] = bitMessage[4] = bitMessage[5] = bitMessage[6] = bitMessage[7] = 0x00;
                // Index 13 gives byte 13 / 8 = 1 and 1 << 5 = 0x20, so the payload becomes 00 20
                // 00 00 00 00 00 00.
                bitMessage[indexes[0] / 8] = (byte)(bitMessage[indexes[0] / 8] | (1 << (int)indexes[0] % 8));
                // The previous entry is cleared before prevIndex moves, so at most one bitValue
                // entry set by the cycle is 1 at a time. If the same index is reported twice, it
                // is cleared and set back to 1 immediately.
                bitValue[prevIndex] = 0;
                prevIndex = indexes[0];
                bitValue[indexes[0]] = 1;
                SendBitMessage();
            }
        }
    }

}
