/*
 * Drives a CANUSB adapter. Enable empties two 101-slot frame buffers, opens the first adapter at a
 * chosen bit rate and flushes it. Disable closes the adapter. The caller pushes received frames in
 * through LoadBufferSTD or LoadBufferEXT, which shift the buffer so slot 0 holds the newest frame
 * and record that frame's timestamp. Searches scan from the oldest frame to the newest and skip
 * frames older than 2000 timestamp units. The slot of a returned frame is emptied, so each frame
 * is handed out once.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace AlmeTro.CanCommunication.Devices.CANUSB
{
    /// <summary>
    /// A default value has id 0 and a null data array, and the buffers treat it as an empty slot.
    /// The data array is marshalled as a fixed block of 8 bytes.
    /// </summary>
    public struct canmsg
    {

        public int id;
        public int timestamp;
        public byte flags;
        public byte dlc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] data;

        /// <summary>
        /// Call this before writing payload bytes, because a default-constructed value has no data
        /// array.
        /// </summary>
        public void Initialize()
        {
            data = new byte[8];
        }

    }

    public class CANUSBFunctions
    {

        private string BAUD;
        private int Status;
        /// <summary>
        /// Slot 0 holds the newest frame, and a slot with id 0 is empty or already consumed.
        /// </summary>
        private canmsg[] STDbuffer;
        private int STDpointer;
        private canmsg[] EXTbuffer;
        private int EXTpointer;
        public long handle;
        /// <summary>
        /// Holds the timestamp of the frame loaded last into either buffer, and the age test in
        /// every search measures against it.
        /// </summary>
        private int TimeStamp;

        public CANUSBFunctions()
        {

            STDbuffer = new canmsg[101];
            EXTbuffer = new canmsg[101];

        }

        /// <summary>
        /// Refuses 62, 83 and 125, turns the other listed rates into text for the open call, and
        /// reports success only for a nonzero handle.
        /// </summary>
        public bool Initialize(int inBaud)
        {

            switch (inBaud)
            {
                case 10:
                    BAUD = "10";
                    break;
                case 20:
                    BAUD = "20";
                    break;
                case 50:
                    BAUD = "50";
                    break;
                case 62:
                    return false;
                case 83:
                    return false;
                case 100:
                    BAUD = "100";
                    break;
                case 125:
                    return false;
                case 250:
                    BAUD = "250";
                    break;
                case 500:
                    BAUD = "500";
                    break;
                case 1000:
                    BAUD = "1000";
                    break;
                default:
                    break;
            }

            //PASS it to open channel
            handle = CANUSBDriver.canusb_Open(null, BAUD, 0, -1, 1);

            if (handle != 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public bool Enable(int inBaud)
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(32);

            Array.Clear(STDbuffer, 0, STDbuffer.Length);
            Array.Clear(EXTbuffer, 0, EXTbuffer.Length);

            // Returns false before any open is tried when no adapter is reported.
            if (CANUSBDriver.canusb_getFirstAdapter(buffer, 32) > 0)
            {
                if (Initialize(inBaud))
                {
                    CANUSBDriver.canusb_Flush((int)handle, 1);
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        public void Disable()
        {
            CANUSBDriver.canusb_Close((int)handle);

            Array.Clear(STDbuffer, 0, STDbuffer.Length);
            Array.Clear(EXTbuffer, 0, EXTbuffer.Length);

        }

        public void LoadBufferSTD(canmsg inMsg)
        {
            // Moving every entry up one slot drops slot 100 and frees slot 0.
            Shift(ref STDbuffer);

            STDbuffer[0] = inMsg;
            TimeStamp = inMsg.timestamp;

        }

        /// <summary>
        /// Example: with Mask 0x00FFFF00, the id 0x18FEF100 matches any frame whose bits 8 to 23
        /// are 0xFEF1. If TimeStamp is 5000, a frame stamped 3000 fails the age test and one
        /// stamped 3001 passes.
        /// </summary>
        public bool SearchBufferSTD(int id, ref canmsg Msg, int Mask)
        {

            // Scanning from the highest index returns the oldest matching frame first.
            for (int i = STDbuffer.Length - 1; i >= 0; i--)
            {
                if ((STDbuffer[i].id != 0) && ((STDbuffer[i].id & Mask) == (id & Mask)) && ((STDbuffer[i].timestamp + 2000) > TimeStamp))
                {
                    Msg = STDbuffer[i];
                    // A default value sets id to 0, so later searches skip this slot.
                    STDbuffer[i] = new canmsg();
                    return true;
                }
            }
            return false;
        }

        public void LoadBufferEXT(canmsg inMsg)
        {
            Shift(ref EXTbuffer);

            EXTbuffer[0] = inMsg;
            TimeStamp = inMsg.timestamp;
        }

        public bool SearchBufferEXT(int id, ref canmsg Msg, int Mask)
        {

            for (int i = EXTbuffer.Length - 1; i >= 0; i += -1)
            {
                if ((EXTbuffer[i].id != 0) && ((EXTbuffer[i].id & Mask) == (id & Mask)) && ((EXTbuffer[i].timestamp + 2000) > TimeStamp))
                {
                    Msg = EXTbuffer[i];
                    EXTbuffer[i] = new canmsg();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Also requires data[0] to equal ControlByte. Bytes 5 and 6 must form PGN, low byte first,
        /// and byte 7 is not compared.
        /// </summary>
        public bool SearchBufferTPCM(int id, int PGN, int ControlByte, ref canmsg Msg, int Mask)
        {
            int i = 0;
            int[] tempPGN = new int[11];

            if (EXTbuffer.Length > 0)
            {
                for (i = EXTbuffer.Length - 1; i >= 0; i += -1)
                {
                    if ((EXTbuffer[i].id != 0) && ((EXTbuffer[i].id & Mask) == (id & Mask)) && ((EXTbuffer[i].timestamp + 2000) > TimeStamp))
                    {
                        if (EXTbuffer[i].data[0] == ControlByte)
                        {

                            // Example: data[5] = 0xEC and data[6] = 0xFE give 0xFE00 | 0xEC =
                            // 0xFEEC.
                            tempPGN[1] = EXTbuffer[i].data[5];
                            tempPGN[2] = EXTbuffer[i].data[6];
                            tempPGN[3] = tempPGN[2] << 8;
                            tempPGN[4] = tempPGN[3] | tempPGN[1];

                            if (PGN == tempPGN[4])
                            {
                                Msg = EXTbuffer[i];
                                EXTbuffer[i] = new canmsg();
                                return true;
                            }

                        }
                    }
                }
            }
            return false;
        }

        private void Shift(ref canmsg[] Buffer)
        {
            int i = 0;
            // Copying from the top down moves each entry before its slot is overwritten.
            for (i = Buffer.Length - 2; i >= 0; i += -1)
            {
                Buffer[i + 1] = Buffer[i];
            }
        }

        public void Clear()
        {

            // Only the adapter queue is flushed, and the software buffers keep their frames.
            CANUSBDriver.canusb_Flush((int)handle, 1);
        }

    }
}
