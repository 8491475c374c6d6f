/*
 * Keeps a short history of received CAN frames from one PCAN-USB channel, so replies can be picked
 * out by ID after they arrive. Each Load call pushes a frame in at index 0 of the standard or
 * extended buffer and records its timestamp as the newest time seen. Each Search call scans from
 * the oldest slot toward the newest and takes the first entry whose masked ID matches and that is
 * less than two seconds older than that newest time. It then empties the slot, so an entry is
 * returned once. Enable, Disable and Clear all empty both buffers.
 */
using System;
using Peak.Can.Basic;
using TPCANHandle = System.Byte;

using static Peak.Can.Basic.PCANBasic;

namespace AlmeTro.CanCommunication.Devices.Peak
{
    public class PeakFunctions
    {

        public struct BufferType
        {
            public TPCANMsg Msg;
            public TPCANTimestamp time;
        }

        public PCANBasic PEAK;
        TPCANBaudrate BAUD;
        public TPCANHandle hnd0;
        TPCANStatus Status;
        BufferType[] STDbuffer;
        int STDpointer;
        BufferType[] EXTbuffer;
        int EXTpointer;
        /// <summary>
        /// Millisecond timestamp of the last frame loaded into either buffer; all three searches
        /// measure an entry's age against it.
        /// </summary>
        uint TimeStamp;

        public PeakFunctions()
        {
            PEAK = new PCANBasic();
            STDbuffer = new BufferType[101];
            EXTbuffer = new BufferType[101];
        }

        /// <summary>
        /// Maps a rate in kbit/s to a PCAN constant, e.g. 250 gives PCAN_BAUD_250K; 62, 1000 and
        /// any unlisted value return false before the channel is touched.
        /// </summary>
        public bool Initialize( int inBaud)
        {
            switch (inBaud)
            {
                case 10:
                    BAUD = TPCANBaudrate.PCAN_BAUD_10K;
                    break;
                case 20:
                    BAUD = TPCANBaudrate.PCAN_BAUD_20K;
                    break;
                case 50:
                    BAUD = TPCANBaudrate.PCAN_BAUD_50K;
                    break;
                case 62:
                    return false;
                case 83:
                    BAUD = TPCANBaudrate.PCAN_BAUD_83K;
                    break;
                case 100:
                    BAUD = TPCANBaudrate.PCAN_BAUD_100K;
                    break;
                case 125:
                    BAUD = TPCANBaudrate.PCAN_BAUD_125K;
                    break;
                case 250:
                    BAUD = TPCANBaudrate.PCAN_BAUD_250K;
                    break;
                case 500:
                    BAUD = TPCANBaudrate.PCAN_BAUD_500K;
                    break;
                case 1000:
                    return false;
                default:
                    return false;
            }

            // Always the first PCAN-USB channel; the handle is kept for Enable, Disable and Clear.
            hnd0 = PCAN_USBBUS1;
            // Reset clears the channel's queues before it is opened; true comes back only when the
            // driver reports PCAN_ERROR_OK.
            PCANBasic.Reset(hnd0);
            Status = PCANBasic.Initialize(hnd0, BAUD);
            if (Status == TPCANStatus.PCAN_ERROR_OK)
                return true;
            else
            {
                return false;
            }
        }

        public bool Enable(int inBaud)
        {
            // Emptied before the channel opens, so no frame from an earlier session can match a
            // search.
            Array.Clear(STDbuffer, 0, STDbuffer.Length);
            Array.Clear(EXTbuffer, 0, EXTbuffer.Length);
            if (Initialize(inBaud))
            {
                PCANBasic.Reset(hnd0);
                return true;
            }
            return false; 
        }

        public void Disable()
        {
            PCANBasic.Uninitialize(hnd0);
            PCANBasic.Reset(hnd0);
            Array.Clear(STDbuffer, 0, STDbuffer.Length);
            Array.Clear(EXTbuffer, 0, EXTbuffer.Length);

        }
        public void LoadBufferSTD( TPCANMsg inMsg, TPCANTimestamp inTime)
        {
            Shift(ref STDbuffer);
            STDbuffer[0].Msg = inMsg;
            STDbuffer[0].time = inTime;
            TimeStamp = inTime.millis;
        }

        /// <summary>
        /// Only bits set in Mask are compared, e.g. 0xFFFFFF ignores bits above 23. With TimeStamp
        /// 10000, an entry stamped 8001 passes (10001 &gt; 10000) and one stamped 8000 fails;
        /// adding 2000L makes the sum a long, so it cannot wrap as a uint.
        /// </summary>
        public bool SearchBufferSTD(int id, ref TPCANMsg Msg, int Mask)
        {
            int i = 0;
            for(i = STDbuffer.Length - 1; i >= 0; i += -1)
            {
                if( ((STDbuffer[i].Msg.ID & Mask) == (id & Mask)) && (STDbuffer[i].time.millis + 2000L) > TimeStamp)
                {
                    Msg = STDbuffer[i].Msg;
                    STDbuffer[i] = default(BufferType);
                    return true; 
                }
            }
            return false;
        }

        public void LoadBufferEXT(TPCANMsg inMsg, TPCANTimestamp inTime)
        {
            Shift(ref EXTbuffer);
            EXTbuffer[0].Msg = inMsg;
            EXTbuffer[0].time = inTime;
            TimeStamp = inTime.millis;
        }

        public bool SearchBufferEXT( int id, ref TPCANMsg Msg, int Mask)
        {
            int i = 0;
            for (i = EXTbuffer.Length - 1; i >= 0; i += -1 )
            {
                if( ((EXTbuffer[i].Msg.ID & Mask) == (id & Mask)) && ((EXTbuffer[i].time.millis + 2000L) > TimeStamp))
                {
                    Msg = EXTbuffer[i].Msg;
                    EXTbuffer[i] = default(BufferType);
                    return true;
                }
                
            }
            return false; 
        }

        /// <summary>
        /// Same scan as SearchBufferEXT, but a match also needs data byte 0 equal to ControlByte
        /// and bytes 5-6, low byte first, equal to PGN; e.g. 0xCA then 0xFE gives 0xFECA. Byte 7 is
        /// not compared.
        /// </summary>
        public bool SearchBufferTPCM( int id, int PGN, int ControlByte, ref TPCANMsg Msg, int Mask )
        {
            int i;
            int[] UserString = new int[11];
            for(i = EXTbuffer.Length - 1; i >= 0; i += -1)
            {
                if( ((EXTbuffer[i].Msg.ID & Mask) == (id & Mask)) && (EXTbuffer[i].time.millis + 2000L) > TimeStamp)
                {
                    if( EXTbuffer[i].Msg.DATA[0] == ControlByte)
                    {
                        UserString[1] = EXTbuffer[i].Msg.DATA[5];
                        UserString[2] = EXTbuffer[i].Msg.DATA[6];
                        UserString[3] = UserString[2] << 8;
                        UserString[4] = UserString[3] | UserString[1];
                        if (PGN == UserString[4])
                        {
                            Msg = EXTbuffer[i].Msg;
                            EXTbuffer[i] = default(BufferType);
                            return true;
                        }
                    }
                }
            }
            return false; 
        }

        /// <summary>
        /// Moves every entry up one slot, copying from the end down so nothing is overwritten
        /// before it moves; the last slot's entry is dropped and slot 0 is left for the caller to
        /// overwrite.
        /// </summary>
        void Shift( ref BufferType[] Buffer)
        {
            int i = 0;
            for(i = Buffer.Length - 2; i >= 0; i += -1)
            {
                Buffer[i + 1] = Buffer[i];
            }
        }

        /// <summary>
        /// Resets the driver queues and empties both buffers but leaves the channel open.
        /// </summary>
        public void Clear()
        {
            PCANBasic.Reset(hnd0);
            Array.Clear(STDbuffer, 0, STDbuffer.Length);
            Array.Clear(EXTbuffer, 0, EXTbuffer.Length);

        }
    }
}
