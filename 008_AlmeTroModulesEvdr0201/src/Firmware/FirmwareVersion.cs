/*
 * Reads a module's identification over J1939 by requesting PGN 0xFEDA and decoding four digit
 * characters from the reply into a part number. ReadVersion compares that number with a fixed
 * value and also returns the reply text, while GetPartNumber returns the number itself.
 */
using AlmeTro.Infrastructure;
using System;
using System.Text;

namespace AlmeTro.Modules.Evdr0201.Firmware
{
    public class FirmwareVersion
    {
        public FirmwareVersion()
        {
        }

        /// <summary>
        /// Returns 1 when the decoded part number equals 9589 and -1 when the link is up but no
        /// reply arrives. It returns -2 otherwise, including when the link is null or disconnected,
        /// since partNumber then stays 0.
        /// </summary>
        public static int ReadVersion(IModuleCommunicationInfo moduleCommunication, ref string firmwareText)
        {
            uint prefix = 9589;


            uint partNumber = 0;

            if ((moduleCommunication != null) && (moduleCommunication.IsConnected()))
            {

                // Payload DA FE 00 is PGN 0xFEDA, least significant byte first, sent to 0xEA00;
                // the reply is then read with J1939Receive for that PGN.
                byte[] outFrame = new byte[] { 0xDA, 0xFE, 0x00 };
                moduleCommunication.writeExt(moduleCommunication.CreateIdOutgoing(0xea00), ref outFrame, 3);

                byte[] inFrame = new byte[8];

                char[] prefixChar = new char[4];

                int len = 8;

                if (moduleCommunication.J1939Receive(0xFEDA, ref inFrame, ref len) > 0)
                {
                    char[] charFrame = Encoding.ASCII.GetChars(inFrame);
                    Array.ConstrainedCopy(charFrame, 1, prefixChar, 0, 4);

                    // Characters 1 to 4 are read as decimal digits: '9','5','8','9' give 9000 +
                    // 500 + 80 + 9 = 9589.
                    partNumber = 1000u * (uint)char.GetNumericValue(prefixChar[0]);
                    partNumber += 100u * (uint)char.GetNumericValue(prefixChar[1]);
                    partNumber += 10u * (uint)char.GetNumericValue(prefixChar[2]);
                    partNumber += (uint)char.GetNumericValue(prefixChar[3]);


                    charFrame = Encoding.ASCII.GetChars(inFrame);
                    char[] myChar = new char[8];

                    // firmwareText receives all eight reply characters, including the first one,
                    // which the part number skips.
                    Array.ConstrainedCopy(charFrame, 0, myChar, 0, 8);
                    firmwareText = new String(myChar);
                }
                else
                {
                    return -1;
                }
            }
            if (partNumber == prefix)
            {
                return 1;
            }
            else
            {
                return -2;
            }

        }



        /// <summary>
        /// Same request and decoding as ReadVersion, but returns the part number, or 1 when the
        /// link is null or disconnected or no reply arrives.
        /// </summary>
        public static uint GetPartNumber(IModuleCommunicationInfo moduleCommunication, uint SA)
        {
            uint partNumber = 0;

            if ((moduleCommunication != null) && (moduleCommunication.IsConnected()))
            {

                byte[] outFrame = new byte[] { 0xDA, 0xFE, 0x00 };
                moduleCommunication.writeExt(moduleCommunication.CreateIdOutgoing(0xea00), ref outFrame, 3);

                byte[] inFrame = new byte[8];

                char[] prefixChar = new char[4];

                int len = 8;

                if (moduleCommunication.J1939Receive(0xFEDA, ref inFrame, ref len) > 0)
                {
                    char[] charFrame = Encoding.ASCII.GetChars(inFrame);
                    Array.ConstrainedCopy(charFrame, 1, prefixChar, 0, 4);

                    partNumber = 1000u * (uint)char.GetNumericValue(prefixChar[0]);
                    partNumber += 100u * (uint)char.GetNumericValue(prefixChar[1]);
                    partNumber += 10u * (uint)char.GetNumericValue(prefixChar[2]);
                    partNumber += (uint)char.GetNumericValue(prefixChar[3]);
                    return partNumber;
                }
                else
                {
                    return 1u;
                }
            }
                       
                return 1u;

        }
    }
}
