/*
 * Asks the module for its bootloader identification and compares the reported number with one
 * expected value. Returns 1 on a match, -1 when the request gets no reply, and -2 otherwise,
 * including a null or disconnected module, because the number then stays 0.
 */
using AlmeTro.Infrastructure;
using System;
using System.Text;

namespace AlmeTro.Modules.Ecdr0506a.Firmware
{
    public class BootloaderVersion
    {
        public static int ReadVersion(IModuleCommunicationInfo moduleCommunication, ref string bootloaderText)
        {
            string bootloader = "--------";
            uint expectedBootloaderNumber = 4100131;
            uint bootloaderNumber = 0;

            if (moduleCommunication != null)
            {
                if (moduleCommunication.IsConnected())
                {
                    /// Request bootloader identification
                    byte[] txData = new byte[3] { 0x00, 0xFF, 0x00 };
                    moduleCommunication.writeExt(moduleCommunication.CreateIdOutgoing(0x00EA00), ref txData, 3);

                    byte[] rxData = new byte[8];
                    int rxLength = 8;

                    if (moduleCommunication.J1939Receive(0xFF00, ref rxData, ref rxLength) > 0)
                    {
                        // The reply's first four bytes are the number, read with BitConverter, and
                        // the last four a text suffix with trailing NULs trimmed, so number 1234
                        // followed by "A" and three NULs gives "1234A".
                        byte[] textBuffer = new byte[4], numberBuffer = new byte[4];
                        Array.ConstrainedCopy(rxData, 0, numberBuffer, 0, 4);
                        Array.ConstrainedCopy(rxData, 4, textBuffer, 0, 4);

                        bootloaderNumber = BitConverter.ToUInt32(numberBuffer, 0);
                        string n = bootloaderNumber.ToString();
                        string t = Encoding.UTF8.GetString(textBuffer);
                        bootloader = n + t.TrimEnd('\0');
                        // bootloaderText changes only when a reply arrives; otherwise the caller's
                        // value is kept.
                        bootloaderText = bootloader;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }

            if (bootloaderNumber == expectedBootloaderNumber)
                return 1;
            else
                return -2;
        }
    }
}
