/*
 * Edits the contiguous run of transmit bits assigned to one selected switch side, meaning a switch
 * number and a top or bottom position, and tells the bound view which related values changed.
 * Sixteen IsChecked flags, one for the top and bottom of each of switches 1 to 8, behave as a
 * single-choice group. Every flag change calls ToggleSettings, whose first notification is
 * ButtonMessageText, and that getter records the chosen SwitchNum, SwitchPos and settings column.
 * StartBit, MessageLength and Invert read their values from ProjectData.Transmit for that side.
 * Each setter releases the side's bits outside the new range, rewrites the range, and passes every
 * touched bit number to TransmitConfiguration.
 */
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel.Composition;
using AlmeTro.Modules.MITEZA.Enums;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
    [Export]
    public class SwitchSettingsViewModel : MITEZAWorkspaceBaseViewModel
    {
        #region Properties

        /// <summary>
        /// Fetched from the service locator on every access; the setters below call it several
        /// times for each bit they touch.
        /// </summary>
        public TransmitConfiguration TransmitConfiguration
        {
            get { return ServiceLocator.Current.GetInstance<TransmitConfiguration>(); }
        }

        public ButtonVisibility ButtonVisibility
        {
            get { return ServiceLocator.Current.GetInstance<ButtonVisibility>(); }
        }

        // toggle settings when changing selections
        private void ToggleSettings()
        {
            // ButtonMessageText is announced first because its getter updates SwitchNum and
            // SwitchPos, which the later values read. If the view re-reads each value as it is
            // announced, this order makes the start bit, length and invert flag reflect the new
            // selection.
            FirePropertyChanged("ButtonMessageText");
            FirePropertyChanged("MessageSettingsVisibility");
            FirePropertyChanged("StartBit");
            FirePropertyChanged("MessageLength");
            FirePropertyChanged("Invert");
            FirePropertyChanged("ButtonInvertColor");
        }

        private int _ButtonSettingsColumn;
        /// <summary>
        /// Set only as a side effect of reading ButtonMessageText, from the selected switch number
        /// and ProjectData.Buttons.Number.
        /// </summary>
        public int ButtonSettingsColumn
        {
            get { return _ButtonSettingsColumn; }
            set { SetProperty(ref _ButtonSettingsColumn, value); }
        }

        // Select the button (no message will be shown if none is selected)
        public AlmeTro.Modules.MITEZA.Enums.SwitchNumber SwitchNum = Enums.SwitchNumber.None;
        /// <summary>
        /// Together with SwitchNum, this selects which Transmit entries the bit properties below
        /// read and rewrite. Within this class both are changed only by the ButtonMessageText
        /// getter, and they keep their last values when no button is checked.
        /// </summary>
        public AlmeTro.Modules.MITEZA.Enums.SwitchPosition SwitchPos = Enums.SwitchPosition.Top; 

        // displays the switch number and position with its corresponding information
        public string ButtonMessageText
        {
            // Reading this property is what applies the selection. The first checked flag in the
            // order 1 Top, 1 Bottom, 2 Top through 8 Bottom wins, and its branch stores the switch
            // number, position and column before returning its message. When no flag is checked
            // the result is the empty string. For switch n the column is 2n + 7 minus the number
            // of switches, so each switch sits two columns right of the previous one and more
            // switches shift all of them left.
            get
            {
                if (Button1TopIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch1;
                    SwitchPos = Enums.SwitchPosition.Top;
                    // For switch 1 the column is 9 - Number: column 1 with eight switches and
                    // column 5 with four.
                    ButtonSettingsColumn = 9 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button1TopMessage;
                }
                else if (Button1BottomIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch1;
                    SwitchPos = Enums.SwitchPosition.Bottom;
                    ButtonSettingsColumn = 9 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button1BottomMessage;
                }
                else if (Button2TopIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch2;
                    SwitchPos = Enums.SwitchPosition.Top;
                    ButtonSettingsColumn = 11 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button2TopMessage;
                }
                else if (Button2BottomIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch2;
                    SwitchPos = Enums.SwitchPosition.Bottom;
                    ButtonSettingsColumn = 11 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button2BottomMessage;
                }
                else if (Button3TopIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch3;
                    SwitchPos = Enums.SwitchPosition.Top;
                    // For example, switch 3 with eight switches gives 13 - 8 = 5, and with four
                    // switches gives 13 - 4 = 9.
                    ButtonSettingsColumn = 13 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button3TopMessage;
                }
                else if (Button3BottomIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch3;
                    SwitchPos = Enums.SwitchPosition.Bottom;
                    ButtonSettingsColumn = 13 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button3BottomMessage;
                }
                else if (Button4TopIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch4;
                    SwitchPos = Enums.SwitchPosition.Top;
                    ButtonSettingsColumn = 15 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button4TopMessage;
                }
                else if (Button4BottomIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch4;
                    SwitchPos = Enums.SwitchPosition.Bottom;
                    ButtonSettingsColumn = 15 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button4BottomMessage;
                }
                else if (Button5TopIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch5;
                    SwitchPos = Enums.SwitchPosition.Top;
                    ButtonSettingsColumn = 17 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button5TopMessage;
                }
                else if (Button5BottomIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch5;
                    SwitchPos = Enums.SwitchPosition.Bottom;
                    ButtonSettingsColumn = 17 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button5BottomMessage;
                }
                else if (Button6TopIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch6;
                    SwitchPos = Enums.SwitchPosition.Top;
                    ButtonSettingsColumn = 19 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button6TopMessage;
                }
                else if (Button6BottomIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch6;
                    SwitchPos = Enums.SwitchPosition.Bottom;
                    ButtonSettingsColumn = 19 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button6BottomMessage;
                }
                else if (Button7TopIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch7;
                    SwitchPos = Enums.SwitchPosition.Top;
                    ButtonSettingsColumn = 21 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button7TopMessage;
                }
                else if (Button7BottomIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch7;
                    SwitchPos = Enums.SwitchPosition.Bottom;
                    ButtonSettingsColumn = 21 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button7BottomMessage;
                }
                else if (Button8TopIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch8;
                    SwitchPos = Enums.SwitchPosition.Top;
                    // For example, switch 8 with eight switches gives 23 - 8 = 15, the rightmost
                    // column of this sequence.
                    ButtonSettingsColumn = 23 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button8TopMessage;
                }
                else if (Button8BottomIsChecked)
                {
                    SwitchNum = Enums.SwitchNumber.Switch8;
                    SwitchPos = Enums.SwitchPosition.Bottom;
                    ButtonSettingsColumn = 23 - ProjectData.Buttons.Number;
                    return Resources.Strings.MITEZAText.SwitchScreen_Button8BottomMessage;
                }
                else

                    return "";
            }
        }

        // Displays/hides the settings panel if there is a message or not
        public Visibility MessageSettingsVisibility
        {
            get
            {
                // Empty text means no flag is checked. Reading ButtonMessageText here also
                // reapplies its selection side effects.
                if (ButtonMessageText == "")
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The getter falls back to this field only when there is no project data or transmit list.
        /// </summary>
        private uint _StartBit;
        public uint StartBit
        {
            get
            {
                // The start is the first Transmit entry, in list order, that is a Switch bit of
                // the selected switch and position. For example, with bits 10 to 13 assigned to
                // switch 2 top, selecting 2 top yields 10.
                if (ProjectData != null && ProjectData.Transmit != null)
                {
                    foreach (var Bit in ProjectData.Transmit)
                    {
                        if ((Bit.Function == (uint)Function.Switch) &&
                            (Bit.SwitchNumber == (uint)SwitchNum) &&
                            (Bit.Position == (uint)SwitchPos))
                            return Bit.Bit;
                    }
                    // If the side has no bits, the first free (False) entry is offered as its
                    // start, so an unassigned side points at the first free slot.
                    foreach (var Bit in ProjectData.Transmit)
                    {
                        if (Bit.Function == (uint)Function.False)
                            return Bit.Bit;
                    }
                }
                return _StartBit;
            }
            set
            {
                // The new start is stored first, but the length and invert flag are then read from
                // Transmit before any bit changes. They therefore describe the side's current run,
                // and the getter still returns the old start at this point. When the side has no
                // run, the captured length is 0 and the assigning loop below claims no bits.
                SetProperty(ref _StartBit, value);
                var _MessageLength = MessageLength;
                var _Invert = Invert;

                // clear all bits of this switch and set off-screen bits back to none
                foreach (var XBit in ProjectData.Transmit)
                {
                    // Matching is on switch number and position only, so every bit of this side
                    // outside [value, value + length) is released. For example, with a run at 10
                    // to 13 and a new start of 12, bits 10 and 11 are released. A released bit
                    // gets Function False, SwitchNumber None and Invert false, but keeps its
                    // Position.
                    if (XBit.SwitchNumber == (uint) SwitchNum && XBit.Position == (uint) SwitchPos)
                    {
                        if(XBit.Bit < value || XBit.Bit >= (value + _MessageLength))
                        {
                            XBit.Function = (uint)Function.False;
                            XBit.SwitchNumber = (uint) Enums.SwitchNumber.None;
                            XBit.Invert = false;
                            TransmitConfiguration.SetBitColor((int)XBit.Bit);
                            TransmitConfiguration.SetBitSwitchNumber((int)XBit.Bit);
                            TransmitConfiguration.SetButtonVisibility((int)XBit.Bit);
                        }
                    }
                }

                // set new bits to switch including Message Length, back ground color and text
                for (int i = (int)value; i < ( (value + _MessageLength) <= 64 ? (value + _MessageLength) : 64); i++)
                {
                    // The run is rewritten from the new start for the captured length and stops
                    // before 64. Continuing the example, length 4 assigns bits 12 to 15, while a
                    // start of 62 would assign only 62 and 63. Entries in the range that belonged
                    // to another switch are taken over by this one.
                    ProjectData.Transmit[i].Function = (uint)Function.Switch;
                    ProjectData.Transmit[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Transmit[i].Position = (uint)SwitchPos;
                    ProjectData.Transmit[i].Invert = _Invert;
                    TransmitConfiguration.SetBitColor(i);
                    TransmitConfiguration.SetBitSwitchNumber(i);
                    TransmitConfiguration.SetBitInvert(i);
                    TransmitConfiguration.SetButtonVisibility(i);
                }
            }
        }

        /// <summary>
        /// The getter never reads this field; the length is recounted from Transmit every time.
        /// </summary>
        private uint _MessageLength;
        public uint MessageLength
        {
            get
            {
                // Counts the contiguous run beginning at StartBit. The start entry counts 1, each
                // following entry of this switch side adds 1, and the first other entry after the
                // start ends the count. A free start entry gives 0. For example, bits 10 to 13 for
                // this side and bit 14 for another side give 4. StartBit is re-evaluated at every
                // comparison.
                bool hasStart = false;
                uint countLength = 0;
                if (ProjectData != null && ProjectData.Transmit != null)
                {
                    foreach (var Bit in ProjectData.Transmit)
                    {
                        if (Bit.Bit == StartBit && Bit.Function == (uint)Function.False)
                            break;
                        else if (Bit.Bit == StartBit)
                        {
                            countLength = 1;
                            hasStart = true;
                        }
                        else if ((Bit.Function == (uint)Function.Switch) &&
                            (Bit.SwitchNumber == (uint)SwitchNum) &&
                            (Bit.Position == (uint)SwitchPos))
                            countLength++;
                        else if (hasStart == true)
                            break;
                    }
                }
                return countLength;
            }
            set
            {
                // The start and invert flag are taken from Transmit before any change. Shrinking a
                // run at 10 to 13 to length 2 releases 12 and 13 and rewrites 10 and 11, while
                // growing it to 6 assigns 10 to 15. With no current run the start is the first
                // free bit, so setting a length creates a run from there. A length of 0 releases
                // every bit of the side.
                SetProperty(ref _MessageLength, value);
                var _StartBit = StartBit;
                var _Invert = Invert;

                // clear all bits of this switch and set off-screen bits back to none
                foreach (var Bit in ProjectData.Transmit)
                {
                    if (Bit.SwitchNumber == (uint)SwitchNum && Bit.Position == (uint)SwitchPos)
                    {
                        if (Bit.Bit < _StartBit || Bit.Bit >= (_StartBit + value))
                        {
                            Bit.Function = (uint)Function.False;
                            Bit.SwitchNumber = (uint)Enums.SwitchNumber.None;
                            Bit.Invert = false;
                            TransmitConfiguration.SetBitColor((int)Bit.Bit);
                            TransmitConfiguration.SetBitSwitchNumber((int)Bit.Bit);
                            TransmitConfiguration.SetButtonVisibility((int)Bit.Bit);
                        }
                    }
                }

                //set new bits to switch including Message Length, back ground color and text
                for (int i = (int)_StartBit; i < ((_StartBit + value) <= 64 ? (_StartBit + value) : 64); i++)
                {
                    ProjectData.Transmit[i].Function = (uint)Function.Switch;
                    ProjectData.Transmit[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Transmit[i].Position = (uint)SwitchPos;
                    ProjectData.Transmit[i].Invert = _Invert;
                    TransmitConfiguration.SetBitColor(i);
                    TransmitConfiguration.SetBitSwitchNumber(i);
                    TransmitConfiguration.SetBitInvert(i);
                    TransmitConfiguration.SetButtonVisibility(i);
                }
            }
        }

        // Invert
        private bool _Invert;
        public bool Invert
        {
            get
            {
                // Returns the flag of the Transmit entry at the StartBit index: the first bit of
                // the run, or the first free entry when the side has no run.
                if (ProjectData != null && ProjectData.Transmit != null)
                {
                    return ProjectData.Transmit[StartBit].Invert;
                }
                return false;
            }
            set
            {
                // The start and length are captured first, and the run is rewritten in place with
                // the new flag, while bits of this side outside the run are released as in the
                // other setters. With no run the length is 0, no entry receives the flag, and the
                // getter keeps returning the free entry's own flag.
                SetProperty(ref _Invert, value);
                var _StartBit = StartBit;
                var _MessageLength = MessageLength;

                // clear all bits of this switch and set off-screen bits back to none
                foreach (var Bit in ProjectData.Transmit)
                {
                    if (Bit.SwitchNumber == (uint)SwitchNum && Bit.Position == (uint)SwitchPos)
                    {
                        if (Bit.Bit < _StartBit || Bit.Bit >= (_StartBit + _MessageLength))
                        {
                            Bit.Function = (uint)Function.False;
                            Bit.SwitchNumber = (uint)Enums.SwitchNumber.None;
                            Bit.Invert = false;
                            TransmitConfiguration.SetBitColor((int)Bit.Bit);
                            TransmitConfiguration.SetBitSwitchNumber((int)Bit.Bit);
                            TransmitConfiguration.SetButtonVisibility((int)Bit.Bit);
                        }
                    }
                }

                // set new bits to switch including Message Length, back ground color and text
                for (int i = (int)_StartBit; i < ((_StartBit + _MessageLength) <= 64 ? (_StartBit + _MessageLength) : 64); i++)
                {
                    ProjectData.Transmit[i].Function = (uint)Function.Switch;
                    ProjectData.Transmit[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Transmit[i].Position = (uint)SwitchPos;
                    ProjectData.Transmit[i].Invert = value;
                    TransmitConfiguration.SetBitColor(i);
                    TransmitConfiguration.SetBitSwitchNumber(i);
                    TransmitConfiguration.SetBitInvert(i);
                    TransmitConfiguration.SetButtonVisibility(i);
                }
                // ButtonInvertColor reads Invert, so it is announced only after the bits have been
                // rewritten.
                FirePropertyChanged("ButtonInvertColor");
            }
        }

        public string ButtonInvertColor
        {
            get
            {
                // This follows the flag stored at the start bit, not the _Invert field.
                if (Invert) return "Blue";
                else return "White";
            }
        }

        // used in the buttons IsChecked setter to set all other buttons to false
        private void SetButtonsFalse()
        {
            // Flags are cleared through their setters rather than their fields, so each cleared
            // flag raises its own change and calls ToggleSettings. Flags that are already false
            // are skipped so they do not repeat that work. If the caller's own flag was already
            // true, it is cleared here and then set again by the caller.
            if (Button1TopIsChecked) Button1TopIsChecked = false;
            if (Button1BottomIsChecked) Button1BottomIsChecked = false;
            if (Button2TopIsChecked) Button2TopIsChecked = false;
            if (Button2BottomIsChecked) Button2BottomIsChecked = false;
            if (Button3TopIsChecked) Button3TopIsChecked = false;
            if (Button3BottomIsChecked) Button3BottomIsChecked = false;
            if (Button4TopIsChecked) Button4TopIsChecked = false;
            if (Button4BottomIsChecked) Button4BottomIsChecked = false;
            if (Button5TopIsChecked) Button5TopIsChecked = false;
            if (Button5BottomIsChecked) Button5BottomIsChecked = false;
            if (Button6TopIsChecked) Button6TopIsChecked = false;
            if (Button6BottomIsChecked) Button6BottomIsChecked = false;
            if (Button7TopIsChecked) Button7TopIsChecked = false;
            if (Button7BottomIsChecked) Button7BottomIsChecked = false;
            if (Button8TopIsChecked) Button8TopIsChecked = false;
            if (Button8BottomIsChecked) Button8BottomIsChecked = false;
        }

        //Select button
        private bool _Button1TopIsChecked = false;
        public bool Button1TopIsChecked
        {
            get
            { return _Button1TopIsChecked; }
            set
            {
                // The other flags are cleared before this one is stored, so at most one flag is
                // true afterwards. Setting false clears nothing else and can leave no button
                // checked, which gives an empty message and a hidden settings panel.
                if (value) SetButtonsFalse();
                // ToggleSettings runs after the store, so ButtonMessageText sees the new
                // selection.
                SetProperty(ref _Button1TopIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button1BottomIsChecked = false;
        /// <summary>
        /// Every one of the sixteen flag setters follows the same pattern as Button1TopIsChecked.
        /// </summary>
        public bool Button1BottomIsChecked
        {
            get
            { return _Button1BottomIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button1BottomIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button2TopIsChecked = false;
        public bool Button2TopIsChecked
        {
            get
            { return _Button2TopIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button2TopIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button2BottomIsChecked = false;

        public bool Button2BottomIsChecked
        {
            get
            { return _Button2BottomIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button2BottomIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button3TopIsChecked = false;
        public bool Button3TopIsChecked
        {
            get
            { return _Button3TopIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button3TopIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button3BottomIsChecked = false;
        public bool Button3BottomIsChecked
        {
            get
            { return _Button3BottomIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button3BottomIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button4TopIsChecked = false;
        public bool Button4TopIsChecked
        {
            get
            { return _Button4TopIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button4TopIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button4BottomIsChecked = false;

        public bool Button4BottomIsChecked
        {
            get
            { return _Button4BottomIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button4BottomIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button5TopIsChecked = false;
        public bool Button5TopIsChecked
        {
            get
            { return _Button5TopIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button5TopIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button5BottomIsChecked = false;
        public bool Button5BottomIsChecked
        {
            get
            { return _Button5BottomIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button5BottomIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button6TopIsChecked = false;
        public bool Button6TopIsChecked
        {
            get
            { return _Button6TopIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button6TopIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button6BottomIsChecked = false;
        public bool Button6BottomIsChecked
        {
            get
            { return _Button6BottomIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button6BottomIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button7TopIsChecked = false;
        public bool Button7TopIsChecked
        {
            get
            { return _Button7TopIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button7TopIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button7BottomIsChecked = false;
        public bool Button7BottomIsChecked
        {
            get
            { return _Button7BottomIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button7BottomIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button8TopIsChecked = false;
        public bool Button8TopIsChecked
        {
            get
            { return _Button8TopIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button8TopIsChecked, value); ToggleSettings();
            }
        }
        private bool _Button8BottomIsChecked = false;
        /// <summary>
        /// This is the last flag ButtonMessageText tests, so it takes effect only when no other
        /// flag is true, which the single-choice setters ensure.
        /// </summary>
        public bool Button8BottomIsChecked
        {
            get
            { return _Button8BottomIsChecked; }
            set
            {
                if (value) SetButtonsFalse();
                SetProperty(ref _Button8BottomIsChecked, value); ToggleSettings();
            }
        }
        #endregion

    }
}
