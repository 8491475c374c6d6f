/*
 * Exposes J1939 settings as bindable properties, each reading or writing one parameter that the
 * base class's GetAndMonitorParameter finds by SPN. The caller's property name travels with the
 * SPN through CallerMemberName. Getters return the parameter's DefaultValue as a uint, or 0 when
 * no parameter is found. Setters check a value before storing it: most against the parameter's own
 * low and high limits, the two PGN setters against the current J1939 address instead.
 */
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using AlmeTro.Modules.Evdr0201a.Enums;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    /// <summary>
    /// J1939 settings: the transmitted external input message, the A and B coil command messages, address and baud rate.
    /// </summary>
    [Export]
    public class J1939MessageViewModel : Evdr0201aWorkspaceBaseViewModel
    {
        public bool TransmitEnabled
        {
            // Stored as 1 or 0, so any other stored value reads as false.
            get { return GetValue(SPN.TxExternalInputEnable) == 1; }
            set { SetValue(SPN.TxExternalInputEnable, value ? 1u : 0u); }
        }

        public uint TxExternalInputPGN
        {
            get { return GetValue(SPN.TxExternalInputPGN); }
            set { SetValue(SPN.TxExternalInputPGN, value); }
        }

        public uint TxExternalInputTransmissionRate
        {
            get { return GetValue(SPN.TxExternalInputTransmissionRate); }
            set { SetValue(SPN.TxExternalInputTransmissionRate, value); }
        }

        public bool AEnabled
        {
            // Read-only, and true only when the A coil's input mode parameter holds 2. A preset
            // that sets input mode 1 therefore leaves this false.
            get { return GetValue(SPN.AInputMode) == 2; }
        }

        public uint APGN
        {
            get { return GetValue(SPN.APGN); }
            set { SetPGN(SPN.APGN, value); }
        }

        public uint AStartBit
        {
            get { return GetValue(SPN.AStartBit); }
            set { SetValue(SPN.AStartBit, value); }
        }

        public uint ADataLength
        {
            get { return GetValue(SPN.ADataLength); }
            set { SetValue(SPN.ADataLength, value); }
        }

        public uint ATimeout
        {
            get { return GetValue(SPN.ATimeout); }
            set { SetValue(SPN.ATimeout, value); }
        }

        public bool BEnabled
        {
            get { return GetValue(SPN.BInputMode) == 2; }
        }

        public uint BPGN
        {
            get { return GetValue(SPN.BPGN); }
            set { SetPGN(SPN.BPGN, value); }
        }

        public uint BStartBit
        {
            get { return GetValue(SPN.BStartBit); }
            set { SetValue(SPN.BStartBit, value); }
        }

        public uint BDataLength
        {
            get { return GetValue(SPN.BDataLength); }
            set { SetValue(SPN.BDataLength, value); }
        }

        public uint BTimeout
        {
            get { return GetValue(SPN.BTimeout); }
            set { SetValue(SPN.BTimeout, value); }
        }

        public uint J1939Address
        {
            get { return GetValue(SPN.J1939Address); }
            set { SetValue(SPN.J1939Address, value); }
        }

        public int BaudRate
        {
            // Code 2 reads as 500 and any other code reads as 250, including 0 from a missing
            // parameter. Setting 500 stores 2 and any other value stores 3, so setting 125 later
            // reads back 250.
            get { return GetValue(SPN.BaudRate) == 2 ? 500 : 250; }
            set { SetValue(SPN.BaudRate, value == 500 ? 2u : 3u); }
        }

        private uint GetValue(SPN spn, [CallerMemberName] string property = null)
        {
            var parm = GetAndMonitorParameter(spn, property);
            return parm == null ? 0 : (uint)parm.DefaultValue;
        }

        private void SetValue(SPN spn, uint value, [CallerMemberName] string property = null)
        {
            var parm = GetAndMonitorParameter(spn, property);
            // With no parameter for the SPN, the value is discarded without error.
            if (parm != null)
            {
                // Limits are checked before DefaultValue changes, so a check that throws leaves
                // the old value in place.
                CheckLimits(value, parm.LowLimit, parm.HighLimit);
                parm.DefaultValue = value;
            }
        }

        private void SetPGN(SPN spn, uint value, [CallerMemberName] string property = null)
        {
            var parm = GetAndMonitorParameter(spn, property);
            if (parm != null)
            {
                // Reading J1939Address here runs its own getter, which calls GetValue under the
                // name J1939Address, not under this PGN property's name.
                CheckPGNLimits(value, J1939Address);
                parm.DefaultValue = value;
            }
        }
    }
}
