/*
 * Backs the light-settings screen. The user checks one of sixteen switch/position buttons, and for
 * that selection the view model exposes four bit ranges (custom, green, red and blue) inside the
 * shared ProjectData.Receive table, each with a start bit, a length, an invert flag and an enable
 * flag. Checking a button clears the others and calls ToggleSettings, which reads
 * ButtonMessageText to set SwitchNum, SwitchPos and ButtonSettingsColumn, then rebuilds every
 * start bit and length from the Receive entries. The StartBit, MessageLength and Invert setters
 * work the other way: they release this selection's entries outside the new range, write the range
 * (clipped at bit 64) and ask ReceiveConfiguration to refresh each touched bit. The start and
 * length setters also reload the other channels, because their writes can overwrite those
 * channels' entries. Start bits must always be reloaded before lengths, since each length scan
 * begins at the stored start bit.
 */
using System.ComponentModel.Composition;

using Microsoft.Practices.ServiceLocation;

using AlmeTro.Modules.MITEZA.Enums;
using AlmeTro.Modules.MITEZA.Resources.Strings;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
    /// <summary>
    /// Exported through MEF so the composition container can create this view model. It keeps no
    /// fields for its services and resolves them each time they are used.
    /// </summary>
    [Export]
    public class LightSettingsViewModel : MITEZAWorkspaceBaseViewModel
    {
        public LightSettingsViewModel()
        {

        }
        
        /// <summary>
        /// Fetched from the service locator on every read rather than cached. The setters below use
        /// it several times per bit, so each use is a fresh lookup.
        /// </summary>
        public ReceiveConfiguration ReceiveConfiguration
        {
            get { return ServiceLocator.Current.GetInstance<ReceiveConfiguration>(); }
        }
        
        /// <summary>
        /// Resolved the same way as ReceiveConfiguration, on every read.
        /// </summary>
        public ButtonVisibility ButtonVisibility
        {
            get { return ServiceLocator.Current.GetInstance<ButtonVisibility>(); }
        }

        /// <summary>
        /// On log-off, any cycle test running in the shared ReceiveConfiguration is stopped. No
        /// Receive entries are changed here.
        /// </summary>
        public override void LoggedOff()
        {
            this.ReceiveConfiguration.StopCycleTest();
        }

        /// <summary>
        /// The current selection. In this file these fields are written only as a side effect of
        /// reading ButtonMessageText. Every scan and write below compares Receive entries against
        /// these two values, so they must match the checked button before any channel property is
        /// read or set. Until a button is checked they keep these defaults.
        /// </summary>
        public SwitchNumber SwitchNum = SwitchNumber.None;
        public SwitchPosition SwitchPos = SwitchPosition.Top;

        /// <summary>
        /// Called by every button setter after the checked flags change. It refreshes the panel
        /// text and visibility and, when a button is checked, reloads all four channels for that
        /// button from ProjectData.Receive. With no button checked it leaves the channel fields as
        /// they were and only hides the panel.
        /// </summary>
        public void ToggleSettings()
        {
            // These notifications come first so the bound text and visibility follow the new
            // checked state even when the reload below is skipped.
            FirePropertyChanged("ButtonMessageText");
            FirePropertyChanged("MessageSettingsVisibility");
            // This read is more than a test. The getter also sets SwitchNum, SwitchPos and
            // ButtonSettingsColumn for the checked button, and every update below depends on those
            // values.
            if (ButtonMessageText != "")
            {
                // Start bits are loaded before lengths because each UpdateMessageLength scan
                // begins at the start bit stored here. The Update methods write backing fields
                // directly, so the Receive-rewriting setters stay out of the way. The exception is
                // the EnableX assignments inside them, which go through their setters.
                UpdateStartBitCustom();
                UpdateStartBitGreen();
                UpdateStartBitRed();
                UpdateStartBitBlue();
                UpdateMessageLengthCustom();
                UpdateMessageLengthGreen();
                UpdateMessageLengthRed();
                UpdateMessageLengthBlue();
                // The Invert getters read Receive at the newly loaded start bits, so they are
                // announced only after those start bits are in place.
                FirePropertyChanged("InvertCustom");
                FirePropertyChanged("InvertGreen");
                FirePropertyChanged("InvertRed");
                FirePropertyChanged("InvertBlue");
                // ButtonColor depends on CustomColor, which UpdateStartBitCustom may just have
                // changed.
                FirePropertyChanged("ButtonColor");
            }
        }

        /// <summary>
        /// Finds where the custom range of the current selection begins. The first pass looks for
        /// an entry already carrying Function 3 for this switch and position; if one exists, the
        /// range is taken as existing and enabled. Otherwise the start is placed on the first entry
        /// with Function 0, the value the setters write when they release an entry, and the range
        /// is marked disabled. With no ProjectData or Receive, the start falls back to bit 0 and
        /// the range is disabled.
        /// </summary>
        private void UpdateStartBitCustom()
        {
            if (this.ProjectData != null && ProjectData.Receive != null)
            {
                foreach (var msg in ProjectData.Receive)
                {
                    // The first match in list order wins, which is the lowest bit when entries are
                    // ordered by bit. The start is therefore the first bit of the range.
                    if (msg.Function == 3 && msg.SwitchNumber == (uint)SwitchNum && msg.Position == (uint)SwitchPos)
                    {
                        // Loads the colour stored for this switch and position. Each switch has
                        // two CustomLED slots, one per position: a switch value of 3 and a
                        // position value of 1 give index (3-1)*2+1 = 5. Assigning through the
                        // CustomColor property writes the same value back into that slot and
                        // announces ButtonColor.
                        this.CustomColor = this.ProjectData.CustomLED[((uint)SwitchNum - 1) * 2 + (uint)SwitchPos].Color;
                        // The field is set directly so the StartBitCustom setter, which rewrites
                        // Receive entries, does not run during a refresh.
                        _StartBitCustom = msg.Bit;
                        this.FirePropertyChanged("StartBitCustom");
                        // This goes through the EnableCustom setter; with true, that setter only
                        // stores the flag.
                        this.EnableCustom = true;
                        return;
                    }
                }
                // No existing range, so the start is offered on the first free entry, where a new
                // range would begin.
                foreach (var msg in ProjectData.Receive)
                {
                    if (msg.Function == 0)
                    {
                        // Assigning 7 through CustomColor also writes 7 into this selection's
                        // CustomLED slot, and ButtonColor shows 7 as White.
                        this.CustomColor = 7;
                        _StartBitCustom = msg.Bit;
                        this.FirePropertyChanged("StartBitCustom");
                        // This goes through the EnableCustom setter. If a nonzero length is still
                        // stored, for example from the previously checked button, that setter sets
                        // MessageLengthCustom to 0. That releases any Function 3 entries of this
                        // selection and reloads the other channels.
                        this.EnableCustom = false;
                        return;
                    }
                }
            }
            // Reached with no ProjectData or Receive, or when Receive holds neither a matching
            // entry nor a free one.
            this.CustomColor = 7;
            _StartBitCustom = 0;
            this.FirePropertyChanged("StartBitCustom");
            this.EnableCustom = false;
        }

        /// <summary>
        /// Same search as UpdateStartBitCustom, for the green range, whose entries carry Function
        /// 9; it does not touch any colour. EnableGreen ends true when a range exists, and false
        /// otherwise, with the start on the first free entry or on 0.
        /// </summary>
        private void UpdateStartBitGreen()
        {
            if (this.ProjectData != null && ProjectData.Receive != null)
            {
                foreach (var msg in ProjectData.Receive)
                {
                    // Matches on switch and position as well as function, so the green range of
                    // another selection is ignored.
                    if (msg.Function == 9 && msg.SwitchNumber == (uint)SwitchNum && msg.Position == (uint)SwitchPos)
                    {
                        _StartBitGreen = msg.Bit;
                        this.FirePropertyChanged("StartBitGreen");
                        this.EnableGreen = true;
                        return;
                    }
                }
                // Fallback start on the first free entry. Disabling here can cascade through the
                // EnableGreen setter, as described for the custom channel.
                foreach (var msg in ProjectData.Receive)
                {
                    if (msg.Function == 0)
                    {
                        _StartBitGreen = msg.Bit;
                        this.FirePropertyChanged("StartBitGreen");
                        this.EnableGreen = false;
                        return;
                    }
                }
            }
            _StartBitGreen = 0;
            this.FirePropertyChanged("StartBitGreen");
            this.EnableGreen = false;
        }

        /// <summary>
        /// Red counterpart of UpdateStartBitGreen, keyed on Function 8.
        /// </summary>
        private void UpdateStartBitRed()
        {
            if (this.ProjectData != null && ProjectData.Receive != null)
            {
                foreach (var msg in ProjectData.Receive)
                {
                    if (msg.Function == 8 && msg.SwitchNumber == (uint)SwitchNum && msg.Position == (uint)SwitchPos)
                    {
                        _StartBitRed = msg.Bit;
                        this.FirePropertyChanged("StartBitRed");
                        this.EnableRed = true;
                        return;
                    }
                }
                foreach (var msg in ProjectData.Receive)
                {
                    if (msg.Function == 0)
                    {
                        _StartBitRed = msg.Bit;
                        this.FirePropertyChanged("StartBitRed");
                        this.EnableRed = false;
                        return;
                    }
                }
            }
            _StartBitRed = 0;
            this.FirePropertyChanged("StartBitRed");
            this.EnableRed = false;
        }

        /// <summary>
        /// Blue counterpart of UpdateStartBitGreen, keyed on Function 10.
        /// </summary>
        private void UpdateStartBitBlue()
        {
            if (this.ProjectData != null && ProjectData.Receive != null)
            {
                foreach (var msg in ProjectData.Receive)
                {
                    if (msg.Function == 10 && msg.SwitchNumber == (uint)SwitchNum && msg.Position == (uint)SwitchPos)
                    {
                        _StartBitBlue = msg.Bit;
                        this.FirePropertyChanged("StartBitBlue");
                        this.EnableBlue = true;
                        return;
                    }
                }
                foreach (var msg in ProjectData.Receive)
                {
                    if (msg.Function == 0)
                    {
                        _StartBitBlue = msg.Bit;
                        this.FirePropertyChanged("StartBitBlue");
                        this.EnableBlue = false;
                        return;
                    }
                }
            }
            _StartBitBlue = 0;
            this.FirePropertyChanged("StartBitBlue");
            this.EnableBlue = false;
        }

        /// <summary>
        /// Measures the custom range as the run of consecutive entries, from the stored start bit,
        /// that belong to this selection. It reads _StartBitCustom, so UpdateStartBitCustom must
        /// run first. Example: entries 10, 11 and 12 carry Function 3 for the current switch and
        /// position, and the start is 10. Entry 10 sets the length to 1, entries 11 and 12 raise it
        /// to 3, and entry 13, which does not match, ends the scan.
        /// </summary>
        private void UpdateMessageLengthCustom()
        {
            bool found = false;
            uint msgLength = 0;
            if (this.ProjectData != null && ProjectData.Receive != null)
            {
                foreach (var msg in ProjectData.Receive)
                {
                    // A free entry at the start bit is the fallback start from
                    // UpdateStartBitCustom. There is no range, so the length stays 0.
                    if (msg.Bit == _StartBitCustom && msg.Function == 0)
                        break;

                    // The start entry is recognised by bit and switch number only. Reaching it
                    // resets the count to 1, even if earlier matching entries had already been
                    // counted.
                    if (msg.Bit == _StartBitCustom && msg.SwitchNumber == (uint)SwitchNum)
                    {
                        msgLength = 1;
                        // Once the run has begun, the first entry that is neither the start nor a
                        // match ends it. A second, separate run for the same selection is
                        // therefore not added.
                        found = true;
                    }
                    else if (msg.SwitchNumber == (uint)SwitchNum && msg.Position == (uint)SwitchPos && msg.Function == 3)
                        msgLength++;
                    else if (found)
                        break;
                }
            }
            // Written to the field, not the property, so the length setter does not rewrite
            // Receive while the view is only being refreshed.
            _MessageLengthCustom = msgLength;
            this.FirePropertyChanged("MessageLengthCustom");
        }

        /// <summary>
        /// Green counterpart of UpdateMessageLengthCustom, counting Function 9 entries from
        /// _StartBitGreen.
        /// </summary>
        private void UpdateMessageLengthGreen()
        {
            bool found = false;
            uint msgLength = 0;
            if (this.ProjectData != null && ProjectData.Receive != null)
            {
                foreach (var msg in ProjectData.Receive)
                {
                    if (msg.Bit == _StartBitGreen && msg.Function == 0)
                        break;

                    if (msg.Bit == _StartBitGreen && msg.SwitchNumber == (uint)SwitchNum)
                    {
                        msgLength = 1;
                        found = true;
                    }
                    else if (msg.SwitchNumber == (uint)SwitchNum && msg.Position == (uint)SwitchPos && msg.Function == 9)
                        msgLength++;
                    else if (found)
                        break;
                }
            }
            _MessageLengthGreen = msgLength;
            this.FirePropertyChanged("MessageLengthGreen");
        }

        /// <summary>
        /// Red counterpart of UpdateMessageLengthCustom, counting Function 8 entries from
        /// _StartBitRed.
        /// </summary>
        private void UpdateMessageLengthRed()
        {
            bool found = false;
            uint msgLength = 0;
            if (this.ProjectData != null && ProjectData.Receive != null)
            {
                foreach (var msg in ProjectData.Receive)
                {
                    if (msg.Bit == _StartBitRed && msg.Function == 0)
                        break;

                    if (msg.Bit == _StartBitRed && msg.SwitchNumber == (uint)SwitchNum)
                    {
                        msgLength = 1;
                        found = true;
                    }
                    else if (msg.SwitchNumber == (uint)SwitchNum && msg.Position == (uint)SwitchPos && msg.Function == 8)
                        msgLength++;
                    else if (found)
                        break;
                }
            }
            _MessageLengthRed = msgLength;
            this.FirePropertyChanged("MessageLengthRed");
        }

        /// <summary>
        /// Blue counterpart of UpdateMessageLengthCustom, counting Function 10 entries from
        /// _StartBitBlue.
        /// </summary>
        private void UpdateMessageLengthBlue()
        {
            bool found = false;
            uint msgLength = 0;
            if (this.ProjectData != null && ProjectData.Receive != null)
            {
                foreach (var msg in ProjectData.Receive)
                {
                    if (msg.Bit == _StartBitBlue && msg.Function == 0)
                        break;

                    if (msg.Bit == _StartBitBlue && msg.SwitchNumber == (uint)SwitchNum)
                    {
                        msgLength = 1;
                        found = true;
                    }
                    else if (msg.SwitchNumber == (uint)SwitchNum && msg.Position == (uint)SwitchPos && msg.Function == 10)
                        msgLength++;
                    else if (found)
                        break;
                }
            }
            _MessageLengthBlue = msgLength;
            this.FirePropertyChanged("MessageLengthBlue");
        }
        
        /// <summary>
        /// In this file the value is set only by the ButtonMessageText getter. It goes through
        /// SetProperty so the view is notified.
        /// </summary>
        private int _ButtonSettingsColumn = 0;
        
        public int ButtonSettingsColumn
        {
            get
            {
                return this._ButtonSettingsColumn;
            }
            set
            {
                this.SetProperty(ref this._ButtonSettingsColumn, value, "ButtonSettingsColumn");
            }
        }

        /// <summary>
        /// Returns the resource text for the checked button, or an empty string when none is
        /// checked. As a side effect it records the switch and position of that button and sets
        /// ButtonSettingsColumn. The tests run from switch 1 top to switch 8 bottom, and the first
        /// checked flag wins. The button setters clear the others before storing true, so normally
        /// only one flag is set. Once a button is checked, reading this needs ProjectData.Buttons.
        /// </summary>
        public string ButtonMessageText
        {
            get
            {
                if (this.Button1TopIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch1;
                    SwitchPos = SwitchPosition.Top;
                    // For switch n the column is 2n+7 minus the button count. Switch 1 gives 9
                    // minus the count and switch 8 gives 23 minus it, so with a count of 8 the
                    // columns run from 1 to 15 in steps of 2.
                    ButtonSettingsColumn = (9 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button1TopMessage; 
                }

                else if (this.Button1BottomIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch1;
                    SwitchPos = SwitchPosition.Bottom;
                    // Top and bottom of the same switch share a column; only SwitchPos differs.
                    ButtonSettingsColumn = (9 - (int)this.ProjectData.Buttons.Number); 
                    return MITEZAText.LightScreen_Button1BottomMessage;
                }

                else if (this.Button2TopIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch2;
                    SwitchPos = SwitchPosition.Top; 
                    ButtonSettingsColumn = (11 - (int)this.ProjectData.Buttons.Number); 
                    return MITEZAText.LightScreen_Button2TopMessage;
                }

                else if (this.Button2BottomIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch2;
                    SwitchPos = SwitchPosition.Bottom;
                    ButtonSettingsColumn = (11 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button2BottomMessage;
                }

                else if (this.Button3TopIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch3;
                    SwitchPos = SwitchPosition.Top;
                    ButtonSettingsColumn = (13 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button3TopMessage;
                }

                else if (this.Button3BottomIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch3;
                    SwitchPos = SwitchPosition.Bottom;
                    ButtonSettingsColumn = (13 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button3BottomMessage;
                }

                else if (this.Button4TopIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch4;
                    SwitchPos = SwitchPosition.Top;
                    ButtonSettingsColumn = (15 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button4TopMessage;
                }

                else if (this.Button4BottomIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch4;
                    SwitchPos = SwitchPosition.Bottom;
                    ButtonSettingsColumn = (15 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button4BottomMessage;
                }

                else if (this.Button5TopIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch5;
                    SwitchPos = SwitchPosition.Top;
                    ButtonSettingsColumn = (17 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button5TopMessage;
                }

                else if (this.Button5BottomIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch5;
                    SwitchPos = SwitchPosition.Bottom;
                    ButtonSettingsColumn = (17 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button5BottomMessage;
                }

                else if (this.Button6TopIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch6;
                    SwitchPos = SwitchPosition.Top;
                    ButtonSettingsColumn = (19 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button6TopMessage;
                }

                else if (this.Button6BottomIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch6;
                    SwitchPos = SwitchPosition.Bottom;
                    ButtonSettingsColumn = (19 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button6BottomMessage;
                }

                else if (this.Button7TopIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch7;
                    SwitchPos = SwitchPosition.Top;
                    ButtonSettingsColumn = (21 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button7TopMessage;
                }

                else if (this.Button7BottomIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch7;
                    SwitchPos = SwitchPosition.Bottom;
                    ButtonSettingsColumn = (21 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button7BottomMessage;
                }

                else if (this.Button8TopIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch8;
                    SwitchPos = SwitchPosition.Top;
                    ButtonSettingsColumn = (23 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button8TopMessage;
                }

                else if (this.Button8BottomIsChecked)
                {
                    SwitchNum = SwitchNumber.Switch8;
                    SwitchPos = SwitchPosition.Bottom;
                    ButtonSettingsColumn =(23 - (int)this.ProjectData.Buttons.Number);
                    return MITEZAText.LightScreen_Button8BottomMessage;
                }

                else return "";
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so WPF keeps the panel's layout space when no button is
        /// checked. Reading ButtonMessageText here repeats its side effects on the selection
        /// fields.
        /// </summary>
        public System.Windows.Visibility MessageSettingsVisibility
        {
            get
            {
                if (ButtonMessageText == "")
                { 
                    return System.Windows.Visibility.Hidden;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Colour code of the current selection's custom LED, which ButtonColor turns into a name.
        /// </summary>
        private int _CustomColor = 0;
        /// <summary>
        /// Receive entries pick up this colour only when a StartBit, MessageLength or Invert setter
        /// rewrites a range. Setting it alone changes only the CustomLED slot and ButtonColor.
        /// </summary>
        public int CustomColor
        {
            get
            {
                return this._CustomColor;
            }
            set
            {
                this.SetProperty(ref this._CustomColor, value, "CustomColor");
                // Uses the same (switch-1)*2+position index as UpdateStartBitCustom. The value
                // lands in the slot of the current selection, so SwitchNum must already be set.
                this.ProjectData.CustomLED[((uint)SwitchNum - 1) * 2 + (uint)SwitchPos].Color = value;
                this.FirePropertyChanged("ButtonColor");
            }
        }
        
        /// <summary>
        /// Start bits of the four ranges for the current selection. They are loaded by the
        /// UpdateStartBit methods and changed by the user through the properties below.
        /// </summary>
        private uint _StartBitCustom = 0;
        private uint _StartBitGreen = 0;
        private uint _StartBitRed = 0;
        private uint _StartBitBlue = 0;

        /// <summary>
        /// Moves the custom range. The new start is stored, entries of this selection outside the
        /// new range are released, and the bits from value up to value plus MessageLengthCustom are
        /// claimed, stopping at bit 64. Example: a range of length 3 moving from 10 to 12 releases
        /// 10 and 11 and writes 12, 13 and 14. The other three channels are reloaded afterwards
        /// because the write can overwrite their entries.
        /// </summary>
        public uint StartBitCustom
        {
            get
            {
                return this._StartBitCustom;
            }
            set
            {
                this.SetProperty(ref this._StartBitCustom, value, "StartBitCustom");
                // Read after SetProperty, so this is the Invert flag of the entry at the new start
                // bit. The whole moved range takes that flag.
                bool inv = InvertCustom;

                // Only entries of the current switch and position with Function 3 are released.
                // Entries of other selections or other channels stay as they are.
                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        if (((msg.Bit < value) || (msg.Bit >= (value + MessageLengthCustom))) && (msg.Function == 3))
                        {
                            // A released entry gets Function 0, which the UpdateStartBit scans
                            // treat as free. Its Position is left unchanged.
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            // Each changed bit is passed to ReceiveConfiguration by its Bit value
                            // so its display can be refreshed.
                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                // The upper bound is clipped at 64, so Receive is indexed only up to 63. The loop
                // indexes Receive by bit number, so it relies on entry i carrying Bit i. Entries
                // in the range are overwritten whatever selection or channel held them.
                for (int i = (int)value; i < ((value + MessageLengthCustom) <= 64 ? (value + MessageLengthCustom) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 3;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = inv;
                    // Every claimed entry also takes the current CustomColor; this is where the
                    // colour reaches Receive.
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                }

                // The write may have taken bits from the green, red or blue range, so those
                // channels are reloaded, start bits before lengths. The custom channel is not
                // reloaded because its fields already hold the new values.
                UpdateStartBitGreen();
                UpdateStartBitRed();
                UpdateStartBitBlue();
                UpdateMessageLengthGreen();
                UpdateMessageLengthRed();
                UpdateMessageLengthBlue();
            }
        }

        /// <summary>
        /// Same as StartBitCustom for the green range, writing Function 9. The reload afterwards
        /// covers custom, red and blue.
        /// </summary>
        public uint StartBitGreen
        {
            get
            {
                return this._StartBitGreen;
            }
            set
            {
                this.SetProperty(ref this._StartBitGreen, value, "StartBitGreen");
                // The Invert flag of the entry at the new start, as in StartBitCustom.
                bool inv = InvertGreen;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        if (((msg.Bit < value) || (msg.Bit >= (value + MessageLengthGreen))) && (msg.Function == 9))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                for (int i = (int)value; i < ((value + MessageLengthGreen) <= 64 ? (value + MessageLengthGreen) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 9;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = inv;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                }

                // Reloading the custom channel also reloads CustomColor from its CustomLED slot
                // and may change EnableCustom.
                UpdateStartBitCustom();
                UpdateStartBitRed();
                UpdateStartBitBlue(); 
                UpdateMessageLengthCustom();
                UpdateMessageLengthRed();
                UpdateMessageLengthBlue();
            }
        }

        /// <summary>
        /// Same as StartBitCustom for the red range, writing Function 8 and reloading the other
        /// three channels.
        /// </summary>
        public uint StartBitRed
        {
            get
            {
                return this._StartBitRed;
            }
            set
            {
                this.SetProperty(ref this._StartBitRed, value, "StartBitRed");
                bool inv = InvertRed;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        if (((msg.Bit < value) || (msg.Bit >= (value + MessageLengthRed))) && (msg.Function == 8))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                for (int i = (int)value; i < ((value + MessageLengthRed) <= 64 ? (value + MessageLengthRed) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 8;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = inv;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                }

                UpdateStartBitCustom();
                UpdateStartBitGreen();
                UpdateStartBitBlue();
                UpdateMessageLengthCustom();
                UpdateMessageLengthGreen();
                UpdateMessageLengthBlue();
            }
        }

        /// <summary>
        /// Same as StartBitCustom for the blue range, writing Function 10 and reloading the other
        /// three channels.
        /// </summary>
        public uint StartBitBlue
        {
            get
            {
                return this._StartBitBlue;
            }
            set
            {
                this.SetProperty(ref this._StartBitBlue, value, "StartBitBlue");
                bool inv = InvertBlue;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        if (((msg.Bit < value) || (msg.Bit >= (value + MessageLengthBlue))) && (msg.Function == 10))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                for (int i = (int)value; i < ((value + MessageLengthBlue) <= 64 ? (value + MessageLengthBlue) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 10;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = inv;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                }

                UpdateStartBitCustom();
                UpdateStartBitGreen();
                UpdateStartBitRed();
                UpdateMessageLengthCustom();
                UpdateMessageLengthGreen();
                UpdateMessageLengthRed();
            }
        }

        /// <summary>
        /// Lengths in bits of the four ranges for the current selection. A length of 0 means the
        /// range holds no entries.
        /// </summary>
        private uint _MessageLengthCustom = 0;
        private uint _MessageLengthGreen = 0;
        private uint _MessageLengthRed = 0;
        private uint _MessageLengthBlue = 0;

        /// <summary>
        /// Resizes the custom range from the current StartBitCustom. Entries of this selection with
        /// Function 3 outside start to start plus value are released, the range is written up to
        /// bit 64, and the stored length is corrected to what fitted. Setting 0 releases every
        /// Function 3 entry of this selection, which is how EnableCustom clears the range.
        /// </summary>
        public uint MessageLengthCustom
        {
            get
            {
                return this._MessageLengthCustom;
            }
            set
            {
                this.SetProperty(ref this._MessageLengthCustom, value, "MessageLengthCustom");
                bool inv = InvertCustom;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        // An entry is released when Bit is below the start or at or beyond the
                        // start plus value. With value 0 every entry meets one of the two tests,
                        // so all of this selection's custom entries go.
                        if (((msg.Bit < StartBitCustom) || (msg.Bit >= (StartBitCustom + value))) && (msg.Function == 3))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                // Counts the bits actually written. This is less than value only when the range
                // would pass bit 64.
                int actualLength = 0;
                for (int i = (int)StartBitCustom; i < ((StartBitCustom + value) <= 64 ? (StartBitCustom + value) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 3;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = inv;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                    actualLength++;
                }
                // Example: start 60 and value 8 write bits 60 to 63, so the stored length becomes
                // 4 and the view is notified to show it.
                if (actualLength != value)
                {
                    this._MessageLengthCustom = (uint)actualLength;
                    this.FirePropertyChanged("MessageLengthCustom");
                }
                // The other channels are reloaded for the same reason as in the start setters.
                UpdateStartBitGreen();
                UpdateStartBitRed();
                UpdateStartBitBlue();
                UpdateMessageLengthGreen();
                UpdateMessageLengthRed();
                UpdateMessageLengthBlue();
            }
        }

        /// <summary>
        /// Same as MessageLengthCustom for the green range, writing Function 9 from StartBitGreen
        /// and reloading custom, red and blue.
        /// </summary>
        public uint MessageLengthGreen
        {
            get
            {
                return this._MessageLengthGreen;
            }
            set
            {
                this.SetProperty(ref this._MessageLengthGreen, value, "MessageLengthGreen");
                bool inv = InvertGreen;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        if (((msg.Bit < StartBitGreen) || (msg.Bit >= (StartBitGreen + value))) && (msg.Function == 9))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                int actualLength = 0;
                for (int i = (int)StartBitGreen; i < ((StartBitGreen + value) <= 64 ? (StartBitGreen + value) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 9;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = inv;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                    actualLength++;
                }
                if (actualLength != value)
                {
                    this._MessageLengthGreen = (uint)actualLength;
                    this.FirePropertyChanged("MessageLengthGreen");
                }
                UpdateStartBitCustom();
                UpdateStartBitRed();
                UpdateStartBitBlue();
                UpdateMessageLengthCustom();
                UpdateMessageLengthRed();
                UpdateMessageLengthBlue();
            }
        }

        /// <summary>
        /// Same as MessageLengthCustom for the red range, writing Function 8 from StartBitRed.
        /// </summary>
        public uint MessageLengthRed
        {
            get
            {
                return this._MessageLengthRed;
            }
            set
            {
                this.SetProperty(ref this._MessageLengthRed, value, "MessageLengthRed");
                bool inv = InvertRed;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        if (((msg.Bit < StartBitRed) || (msg.Bit >= (StartBitRed + value))) && (msg.Function == 8))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                int actualLength = 0;
                for (int i = (int)StartBitRed; i < ((StartBitRed + value) <= 64 ? (StartBitRed + value) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 8;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = inv;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                    actualLength++;
                }
                if (actualLength != value)
                {
                    this._MessageLengthRed = (uint)actualLength;
                    this.FirePropertyChanged("MessageLengthRed");
                }
                UpdateStartBitCustom();
                UpdateStartBitGreen();
                UpdateStartBitBlue();
                UpdateMessageLengthCustom();
                UpdateMessageLengthGreen();
                UpdateMessageLengthBlue();
            }
        }

        /// <summary>
        /// Same as MessageLengthCustom for the blue range, writing Function 10 from StartBitBlue.
        /// </summary>
        public uint MessageLengthBlue
        {
            get
            {
                return this._MessageLengthBlue;
            }
            set
            {
                this.SetProperty(ref this._MessageLengthBlue, value, "MessageLengthBlue");
                bool inv = InvertBlue;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        if (((msg.Bit < StartBitBlue) || (msg.Bit >= (StartBitBlue + value))) && (msg.Function == 10))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                int actualLength = 0;
                for (int i = (int)StartBitBlue; i < ((StartBitBlue + value) <= 64 ? (StartBitBlue + value) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 10;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = inv;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                    actualLength++;
                }
                if (actualLength != value)
                {
                    this._MessageLengthBlue = (uint)actualLength;
                    this.FirePropertyChanged("MessageLengthBlue");
                }
                UpdateStartBitCustom();
                UpdateStartBitGreen();
                UpdateStartBitRed();
                UpdateMessageLengthCustom();
                UpdateMessageLengthGreen();
                UpdateMessageLengthRed();
            }
        }

        /// <summary>
        /// Updated through SetProperty by the Invert setters. The Invert getters take their value
        /// from Receive instead.
        /// </summary>
        private bool _InvertCustom = false;
        private bool _InvertGreen = false;
        private bool _InvertRed = false;
        private bool _InvertBlue = false;

        /// <summary>
        /// Whether the custom range is inverted, as stored on the Receive entry at StartBitCustom.
        /// The setter applies the new flag to every entry of the range.
        /// </summary>
        public bool InvertCustom
        {
            get
            {
                // Returns false without data. With data, a range of length 0 still reports the
                // flag of the entry at its fallback start.
                if (this.ProjectData != null && ProjectData.Receive != null)
                    return ProjectData.Receive[StartBitCustom].Invert;
                else
                    return false;
            }
            set
            {
                this.SetProperty(ref this._InvertCustom, value, "InvertCustom");
                // Start and length are read once. This setter changes neither, and it does not
                // reload the other channels because the range covers the same bits as before.
                uint startbit = StartBitCustom;
                uint msglength = MessageLengthCustom;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        // Any stray Function 3 entries of this selection outside the range are
                        // released before the range is rewritten.
                        if (((msg.Bit < startbit) || (msg.Bit >= (startbit + msglength))) && (msg.Function == 3))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                for (int i = (int)startbit; i < ((startbit + msglength) <= 64 ? (startbit + msglength) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 3;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    // Unlike the start and length setters, the range takes the new flag rather
                    // than the flag of its start entry.
                    ProjectData.Receive[i].Invert = value;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                }
                // ButtonColor is announced after every invert change, although its value depends
                // only on CustomColor.
                this.FirePropertyChanged("ButtonColor");
            }
        }
        
        /// <summary>
        /// Green counterpart of InvertCustom, reading the entry at StartBitGreen and rewriting
        /// Function 9 entries.
        /// </summary>
        public bool InvertGreen
        {
            get
            {
                if (this.ProjectData != null && ProjectData.Receive != null)
                    return ProjectData.Receive[StartBitGreen].Invert;
                else
                    return false;
            }
            set
            {
                this.SetProperty(ref this._InvertGreen, value, "InvertGreen");
                uint startbit = StartBitGreen;
                uint msglength = MessageLengthGreen;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        if (((msg.Bit < startbit) || (msg.Bit >= (startbit + msglength))) && (msg.Function == 9))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                for (int i = (int)startbit; i < ((startbit + msglength) <= 64 ? (startbit + msglength) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 9;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = value;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                }
                this.FirePropertyChanged("ButtonColor");
            }
        }
        
        /// <summary>
        /// Red counterpart of InvertCustom, reading the entry at StartBitRed and rewriting Function
        /// 8 entries.
        /// </summary>
        public bool InvertRed
        {
            get
            {
                if (this.ProjectData != null && ProjectData.Receive != null)
                    return ProjectData.Receive[StartBitRed].Invert;
                else
                    return false;
            }
            set
            {
                this.SetProperty(ref this._InvertRed, value, "InvertRed");
                uint startbit = StartBitRed;
                uint msglength = MessageLengthRed;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        if (((msg.Bit < startbit) || (msg.Bit >= (startbit + msglength))) && (msg.Function == 8))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                for (int i = (int)startbit; i < ((startbit + msglength) <= 64 ? (startbit + msglength) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 8;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = value;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                }
                this.FirePropertyChanged("ButtonColor");
            }
        }
        
        /// <summary>
        /// Blue counterpart of InvertCustom, reading the entry at StartBitBlue and rewriting
        /// Function 10 entries.
        /// </summary>
        public bool InvertBlue
        {
            get
            {
                if (this.ProjectData != null && ProjectData.Receive != null)
                    return ProjectData.Receive[StartBitBlue].Invert;
                else
                    return false;
            }
            set
            {
                this.SetProperty(ref this._InvertBlue, value, "InvertBlue");
                uint startbit = StartBitBlue;
                uint msglength = MessageLengthBlue;

                foreach (var msg in ProjectData.Receive)
                {
                    if ((msg.SwitchNumber == (uint)SwitchNum) && (msg.Position == (uint)SwitchPos))
                    {
                        if (((msg.Bit < startbit) || (msg.Bit >= (startbit + msglength))) && (msg.Function == 10))
                        {
                            msg.Function = 0;
                            msg.SwitchNumber = 0;
                            msg.Invert = false;

                            ReceiveConfiguration.SetBitColor((int)msg.Bit);
                            ReceiveConfiguration.SetBitSwitchNumber((int)msg.Bit);
                            ReceiveConfiguration.SetButtonVisibility((int)msg.Bit);
                        }
                    }
                }
                for (int i = (int)startbit; i < ((startbit + msglength) <= 64 ? (startbit + msglength) : 64); i++)
                {
                    ProjectData.Receive[i].Function = 10;
                    ProjectData.Receive[i].SwitchNumber = (uint)SwitchNum;
                    ProjectData.Receive[i].Position = (uint)SwitchPos;
                    ProjectData.Receive[i].Invert = value;
                    ProjectData.Receive[i].CustomColor = (uint)CustomColor;
                    ReceiveConfiguration.SetBitColor(i);
                    ReceiveConfiguration.SetBitSwitchNumber(i);
                    ReceiveConfiguration.SetBitInvert(i);
                    ReceiveConfiguration.SetButtonVisibility(i);
                }
                this.FirePropertyChanged("ButtonColor");
            }
        }
        /// <summary>
        /// Whether each range exists for the current selection. The UpdateStartBit methods set
        /// these from the Receive scan, and the user can clear one to remove its range.
        /// </summary>
        private bool _EnableCustom = false;
        private bool _EnableGreen = false;
        private bool _EnableRed = false;
        private bool _EnableBlue = false;

        /// <summary>
        /// Turning the custom range off sets MessageLengthCustom to 0 if it still has a length,
        /// which releases its entries, and then all four start bits are reloaded. Turning it on
        /// only stores the flag; the range gets bits once a length is set.
        /// </summary>
        public bool EnableCustom
        {
            get
            {
                return this._EnableCustom;
            }
            set
            {
                this.SetProperty(ref this._EnableCustom, value, "EnableCustom");
                // The length test also stops recursion. UpdateStartBitCustom below sets
                // EnableCustom to false again, but by then the length is already 0.
                if ((!value) && (MessageLengthCustom != 0))
                {
                    MessageLengthCustom = 0;
                    // With its bits released, the reload moves the custom start to the first free
                    // entry.
                    UpdateStartBitCustom();
                    UpdateStartBitGreen();
                    UpdateStartBitRed();
                    UpdateStartBitBlue();
                    // InvertCustom is announced because its getter now reads a different start
                    // entry.
                    this.FirePropertyChanged("InvertCustom");
                }
            }
        }

        /// <summary>
        /// Green counterpart of EnableCustom: clearing it zeroes MessageLengthGreen and reloads
        /// every start bit.
        /// </summary>
        public bool EnableGreen
        {
            get
            {
                return this._EnableGreen;
            }
            set
            {
                this.SetProperty(ref this._EnableGreen, value, "EnableGreen");
                if ((!value) && (MessageLengthGreen != 0))
                {
                    MessageLengthGreen = 0;
                    UpdateStartBitCustom();
                    UpdateStartBitGreen();
                    UpdateStartBitRed();
                    UpdateStartBitBlue();
                    this.FirePropertyChanged("InvertGreen");
                }
            }
        }

        /// <summary>
        /// Red counterpart of EnableCustom: clearing it zeroes MessageLengthRed and reloads every
        /// start bit.
        /// </summary>
        public bool EnableRed
        {
            get
            {
                return this._EnableRed;
            }
            set
            {
                this.SetProperty(ref this._EnableRed, value, "EnableRed");
                if ((!value) && (MessageLengthRed != 0))
                {
                    MessageLengthRed = 0;
                    UpdateStartBitCustom();
                    UpdateStartBitGreen();
                    UpdateStartBitRed();
                    UpdateStartBitBlue();
                    this.FirePropertyChanged("InvertRed");
                }
            }
        }

        /// <summary>
        /// Blue counterpart of EnableCustom: clearing it zeroes MessageLengthBlue and reloads every
        /// start bit.
        /// </summary>
        public bool EnableBlue
        {
            get
            {
                return this._EnableBlue;
            }
            set
            {
                this.SetProperty(ref this._EnableBlue, value, "EnableBlue");
                if ((!value) && (MessageLengthBlue != 0))
                {
                    MessageLengthBlue = 0;
                    UpdateStartBitCustom();
                    UpdateStartBitGreen();
                    UpdateStartBitRed();
                    UpdateStartBitBlue();
                    this.FirePropertyChanged("InvertBlue");
                }
            }
        }

        /// <summary>
        /// Computed on each read. The CustomColor and Invert setters and ToggleSettings announce
        /// it.
        /// </summary>
        public string ButtonColor
        {
            get
            {
                if (CustomColor == 3) //Yellow
                    return "Yellow";
                else if (CustomColor == 5) //Magenta
                    return "Magenta";
                else if (CustomColor == 6) //Cyan
                    return "Cyan";
                else if (CustomColor == 7) //White
                    return "White";
                else
                    return "White"; //Default to white
            }
        }
        
        /// <summary>
        /// Unchecks every button through its property, so each one is cleared with notification and
        /// runs ToggleSettings.
        /// </summary>
        private void SetButtonsFalse()
        {
            // Only checked buttons are touched. For the one being cleared, ToggleSettings finds no
            // checked button, hides the panel and skips the reload until the new button is stored.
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

        /// <summary>
        /// Backing flag for switch 1 top. The sixteen button flags act as one radio group through
        /// their setters.
        /// </summary>
        private bool _Button1TopIsChecked = false;
        
        public bool Button1TopIsChecked
        {
            get
            {
                return this._Button1TopIsChecked;
            }
            set
            {
                // The other buttons are cleared before this flag is stored, so ButtonMessageText,
                // which takes the first checked flag, sees only this one. Unchecking skips the
                // clearing and only stores false.
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button1TopIsChecked, value, "Button1TopIsChecked");
                // Reloads the panel for the new selection. If this button was just unchecked and
                // no other is checked, it hides the panel instead.
                ToggleSettings();
            }
        }

        private bool _Button1BottomIsChecked = false;
        
        /// <summary>
        /// Switch 1 bottom. ButtonMessageText gives it the same column as switch 1 top, with
        /// SwitchPos set to Bottom.
        /// </summary>
        public bool Button1BottomIsChecked
        {
            get
            {
                return this._Button1BottomIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button1BottomIsChecked, value, "Button1BottomIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button2TopIsChecked = false;
        
        /// <summary>
        /// Switch 2 top, whose column is 11 minus the button count.
        /// </summary>
        public bool Button2TopIsChecked
        {
            get
            {
                return this._Button2TopIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button2TopIsChecked, value, "Button2TopIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button2BottomIsChecked = false;
        
        /// <summary>
        /// Switch 2 bottom, sharing the switch 2 column.
        /// </summary>
        public bool Button2BottomIsChecked
        {
            get
            {
                return this._Button2BottomIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();
                
                this.SetProperty(ref this._Button2BottomIsChecked, value, "Button2BottomIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button3TopIsChecked = false;
        
        /// <summary>
        /// Switch 3 top, whose column is 13 minus the button count.
        /// </summary>
        public bool Button3TopIsChecked
        {
            get
            {
                return this._Button3TopIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button3TopIsChecked, value, "Button3TopIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button3BottomIsChecked = false;
        
        /// <summary>
        /// Switch 3 bottom, sharing the switch 3 column.
        /// </summary>
        public bool Button3BottomIsChecked
        {
            get
            {
                return this._Button3BottomIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button3BottomIsChecked, value, "Button3BottomIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button4TopIsChecked = false;
        
        /// <summary>
        /// Switch 4 top, whose column is 15 minus the button count.
        /// </summary>
        public bool Button4TopIsChecked
        {
            get
            {
                return this._Button4TopIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button4TopIsChecked, value, "Button4TopIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button4BottomIsChecked = false;
        
        /// <summary>
        /// Switch 4 bottom, sharing the switch 4 column.
        /// </summary>
        public bool Button4BottomIsChecked
        {
            get
            {
                return this._Button4BottomIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button4BottomIsChecked, value, "Button4BottomIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button5TopIsChecked = false;
        
        /// <summary>
        /// Switch 5 top, whose column is 17 minus the button count.
        /// </summary>
        public bool Button5TopIsChecked
        {
            get
            {
                return this._Button5TopIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button5TopIsChecked, value, "Button5TopIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button5BottomIsChecked = false;
        
        /// <summary>
        /// Switch 5 bottom, sharing the switch 5 column.
        /// </summary>
        public bool Button5BottomIsChecked
        {
            get
            {
                return this._Button5BottomIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button5BottomIsChecked, value, "Button5BottomIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button6TopIsChecked = false;
        
        /// <summary>
        /// Switch 6 top, whose column is 19 minus the button count.
        /// </summary>
        public bool Button6TopIsChecked
        {
            get
            {
                return this._Button6TopIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button6TopIsChecked, value, "Button6TopIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button6BottomIsChecked = false;
        
        /// <summary>
        /// Switch 6 bottom, sharing the switch 6 column.
        /// </summary>
        public bool Button6BottomIsChecked
        {
            get
            {
                return this._Button6BottomIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button6BottomIsChecked, value, "Button6BottomIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button7TopIsChecked = false;
        
        /// <summary>
        /// Switch 7 top, whose column is 21 minus the button count.
        /// </summary>
        public bool Button7TopIsChecked
        {
            get
            {
                return this._Button7TopIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse(); 
                
                this.SetProperty(ref this._Button7TopIsChecked, value, "Button7TopIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button7BottomIsChecked = false;
        
        /// <summary>
        /// Switch 7 bottom, sharing the switch 7 column.
        /// </summary>
        public bool Button7BottomIsChecked
        {
            get
            {
                return this._Button7BottomIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button7BottomIsChecked, value, "Button7BottomIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button8TopIsChecked = false;
        
        /// <summary>
        /// Switch 8 top, whose column is 23 minus the button count.
        /// </summary>
        public bool Button8TopIsChecked
        {
            get
            {
                return this._Button8TopIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button8TopIsChecked, value, "Button8TopIsChecked");
                ToggleSettings();
            }
        }

        private bool _Button8BottomIsChecked = false;
        
        /// <summary>
        /// Switch 8 bottom, the last test in ButtonMessageText, so it is chosen only when no other
        /// flag is set.
        /// </summary>
        public bool Button8BottomIsChecked
        {
            get
            {
                return this._Button8BottomIsChecked;
            }
            set
            {
                if (value) SetButtonsFalse();

                this.SetProperty(ref this._Button8BottomIsChecked, value, "Button8BottomIsChecked");
                // As with every button, ToggleSettings runs after the flag is stored, so the
                // reload sees the new selection.
                ToggleSettings();
            }
        }
    }
}
