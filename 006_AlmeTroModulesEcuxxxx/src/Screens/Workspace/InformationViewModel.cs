/*
 * Reads identity data from a CAN node over SDO when a logon is signalled and publishes it as four
 * display strings, which a logoff clears. LoggedOn takes the node id and ReadSDO from the imported
 * IModuleCommunicationInfo. A first read of object 0x1018 subindex 1 gates all other reads, and
 * each later read updates only its own property, and only when it returns a positive result. Unit
 * is chosen by matching two-byte prefixes from subindexes 1 and 2 against fixed tables.
 */
using System;
using System.ComponentModel.Composition;
using System.IO.Ports;
using System.Text;
using AlmeTro.Infrastructure;


namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    [Export]
    public class InformationViewModel : EcuxxxxWorkspaceBaseViewModel
    {
        /// <summary>
        /// Provides CanNodeId and ReadSDO, and must be imported before LoggedOn runs.
        /// </summary>
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value); }
        }
        private IModuleCommunicationInfo _ModuleCommunication;


        public override void LoggedOn(Object sender, EventArgs e)
        {
            Int32 uiResult = 0;
            Int32 numBytesRead = 0;
            Byte[] VerMaxMin_TranslatedToBytes = new Byte[8];
            Byte[] CanVersion = new Byte[8];
            Byte[] FullByteBuffer = new Byte[100];
            Byte[] FullTextBuffer = new Byte[100]; ;
            Byte[] DateCode = new Byte[8];

            Byte nodeId = ModuleCommunication.CanNodeId;

            uiResult = ModuleCommunication.ReadSDO(nodeId, 0x1018, 1, ref VerMaxMin_TranslatedToBytes, ref numBytesRead);
            // A result above zero counts as success. If this first read fails, none of the four
            // properties change, and they keep whatever they last held.
            if (uiResult > 0)
            {
                uiResult = ModuleCommunication.ReadSDO(nodeId, 0x1018, 4, ref CanVersion, ref numBytesRead);
                if (uiResult > 0)
                {
                    // BitConverter reads the first four bytes in machine byte order, which is
                    // little-endian on x86, so bytes 01 02 00 00 give 513 and the string "513".
                    Serial = Convert.ToString(BitConverter.ToUInt32(CanVersion, 0));
                }
                uiResult = ModuleCommunication.ReadSDO(nodeId, 0x1018, 3, ref FullByteBuffer, ref numBytesRead);
                if (uiResult > 0)
                {
                    Revision = Convert.ToString(BitConverter.ToUInt32(FullByteBuffer, 0));
                }
                uiResult = ModuleCommunication.ReadSDO(nodeId, 0x100A, 0, ref FullTextBuffer, ref numBytesRead);
                if (uiResult > 0)
                {
                    // The whole 100-byte buffer is decoded. Because it starts zeroed, bytes beyond
                    // the reply become NUL characters that TrimEnd strips, so "V1.2" followed by
                    // 96 NULs becomes "V1.2".
                    String RealString = System.Text.Encoding.ASCII.GetString(FullTextBuffer);
                    Char[] delimiter = { (Char)0 };
                    Runtime = RealString.TrimEnd(delimiter);
                }

                // Unit is set only when this read succeeds, and the comparison below also uses the
                // bytes kept from the gating subindex 1 read.
                uiResult = ModuleCommunication.ReadSDO(nodeId, 0x1018, 2, ref DateCode, ref numBytesRead);
                if (uiResult > 0)
                {

                    // A named unit needs both bytes from subindex 1 and both from subindex 2 to
                    // match. A prefix that matches neither family leaves Unit unchanged, while a
                    // known family with an unlisted second pair yields "Unknown ECU".
                    if ((VerMaxMin_TranslatedToBytes[0] == 0xDD) && (VerMaxMin_TranslatedToBytes[1] == 0x02))
                    {
                        if ((DateCode[0] == 0xC6)
                            && (DateCode[1] == 0x02))
                        {
                            Unit = "GarsaLix ECU-0710";
                        }
                        else if ((DateCode[0] == 0x6F)
                            && (DateCode[1] == 0x09))
                        {
                            Unit = "GarsaLix ECU-2415";
                        }
                        else if ((DateCode[0] == 0x04)
                            && (DateCode[1] == 0x0B))
                        {
                            Unit = "GarsaLix ECU-2820";
                        }
                        else if ((DateCode[0] == 0xF0)
                            && (DateCode[1] == 0x07))
                        {
                            Unit = "GarsaLix ECU-2032";
                        }
                        else if ((DateCode[0] == 0x29)
                            && (DateCode[1] == 0x03))
                        {
                            Unit = "GarsaLix ECU-0809";
                        }
                        else
                        {
                            Unit = "Unknown ECU";
                        }
                    }
                    else if (VerMaxMin_TranslatedToBytes[0] == 0x30)
                    {
                        // Only the first byte is checked for this family. For example, 30 xx with
                        // F6 07 gives "EPEC 2038", and 30 xx with C6 02 gives "Unknown ECU".
                        if ((DateCode[0] == 0xF6)
                            && (DateCode[1] == 0x07))
                        {
                            Unit = "EPEC 2038";
                        }
                        else if ((DateCode[0] == 0xE4)
                            && (DateCode[1] == 0x07))
                        {
                            Unit = "EPEC 2020";
                        }
                        else if ((DateCode[0] == 0xE7)
                            && (DateCode[1] == 0x07))
                        {
                            Unit = "EPEC 2023";
                        }
                        else if ((DateCode[0] == 0xE8)
                            && (DateCode[1] == 0x07))
                        {
                            Unit = "EPEC 2024";
                        }
                        else if ((DateCode[0] == 0x16)
                            && (DateCode[1] == 0x0E))
                        {
                            Unit = "EPEC 3606";
                        }
                        else
                        {
                            Unit = "Unknown ECU";
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Resets all four strings to empty so the screen shows nothing after logoff. The next
        /// LoggedOn fills only the values it reads successfully.
        /// </summary>
        public override void LoggedOff(Object sender, EventArgs e)
        {
            Unit = "";
            Serial = "";
            Revision = "";
            Runtime = "";
        }

        public String Unit
        {
            get { return _Unit; }
            set { SetProperty(ref _Unit, value); }
        }
        public String Serial
        {
            get { return _Serial; }
            set { SetProperty(ref _Serial, value); }
        }
        public String Revision
        {
            get { return _Revision; }
            set { SetProperty(ref _Revision, value); }
        }
        public String Runtime
        {
            get { return _Runtime; }
            set { SetProperty(ref _Runtime, value); }
        }

        private string _Unit;
        private string _Serial;
        private string _Revision;
        private string _Runtime;
    }
}
