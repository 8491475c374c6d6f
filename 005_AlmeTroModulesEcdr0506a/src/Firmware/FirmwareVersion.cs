/*
 * Requests the module's software identification and checks the reported number against one
 * expected value. Returns 1 on a match and -2 on a mismatch; a null or disconnected module and a
 * missing reply both give -1.
 */
using AlmeTro.Infrastructure;
using System;
using System.Text;

namespace AlmeTro.Modules.Ecdr0506a.Firmware
{
    public class FirmwareVersion
    {
        public static int ReadVersion(IModuleCommunicationInfo moduleCommunication, ref string firmwareText)
        {
            string firmware = "--------";
            uint expectedFirmwareNumber = 4100132;
            uint firmwareNumber = 0;

            if (moduleCommunication != null)
            {
                if (moduleCommunication.IsConnected())
                {
                    /// Request Software Identification
                    byte[] txData = new byte[3] { 0xDA, 0xFE, 0x00 };
                    moduleCommunication.writeExt(moduleCommunication.CreateIdOutgoing(0x00EA00), ref txData, 3);

                    byte[] rxData = new byte[8];
                    int rxLength = 8;

                    if (moduleCommunication.J1939Receive(0x00FEDA, ref rxData, ref rxLength) > 0)
                    {
                        byte[] textBuffer = new byte[4], numberBuffer = new byte[4];
                        Array.ConstrainedCopy(rxData, 0, numberBuffer, 0, 4);
                        Array.ConstrainedCopy(rxData, 4, textBuffer, 0, 4);

                        // Bytes 0-3 form the number and bytes 4-7 a text suffix with trailing NULs
                        // removed, and both are joined into firmwareText.
                        firmwareNumber = BitConverter.ToUInt32(numberBuffer, 0);
                        string n = firmwareNumber.ToString();
                        string t = Encoding.UTF8.GetString(textBuffer);
                        firmware = n + t.TrimEnd('\0');
                        // firmwareText is written before the comparison and only when a reply
                        // arrives, so a mismatching version is still reported to the caller.
                        firmwareText = firmware;

                        if (firmwareNumber == expectedFirmwareNumber)
                            return 1;
                        else
                            return -2;
                    }
                }
            }
            return -1;
        }
    }
}
