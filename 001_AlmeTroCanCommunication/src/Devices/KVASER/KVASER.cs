/*
 * Drives Kvaser channel 0. CANBusEnable maps a bit rate, opens and sets up the channel, turns the
 * bus on and flushes the receive queue. CANBusDisable takes the channel off the bus and closes it.
 * Received frames go into lists capped at 100 entries with index 0 newest, and each extended frame
 * is stored twice, once for masked-id searches and once for control-frame searches. A search
 * returns the oldest entry that passes the id mask, the 2000-unit age test against TimeStamp and
 * any control-byte and PGN test. It copies the payload out and replaces the entry with an empty
 * one, so the frame is returned once.
 */
using System;
using System.Collections.Generic;

using canlibCLSNET;

namespace AlmeTro.CanCommunication.Devices.KVASER
{
    public class KVASER
    {

        public Canlib.canStatus can_status;

        public int hnd0;        //can0ch0

        /// <summary>
        /// Payload bytes are copied into the entry, so later writes to the caller's array do not
        /// change a stored frame.
        /// </summary>
        public class BufferEntry
        {
            public int id;
            public byte[] data;
            public int datasize;
            public long time;

            /// <summary>
            /// id 0 marks the entry as empty, and searches skip it.
            /// </summary>
            public BufferEntry()
            {

                data = new byte[9];

                id = 0;
                Array.Clear(data, 0, 8);
                datasize = 0;
                time = 0;
            }

            /// <summary>
            /// dataIn must hold at least 8 bytes, or ConstrainedCopy throws. Exactly 8 bytes are
            /// stored, whatever datasizeIn says.
            /// </summary>
            public BufferEntry(int idIn, int datasizeIn, ref byte[] dataIn, long timeIn)
            {
                data = new byte[9];

                id = idIn;
                Array.ConstrainedCopy(dataIn, 0, data, 0, 8);
                datasize = datasizeIn;
                time = timeIn;
            }
        }

        private const int BUFFER_LENGTH = 100;
        System.Collections.Generic.List<BufferEntry> STDbuffer;
        System.Collections.Generic.List<BufferEntry> EXTbuffer;
        System.Collections.Generic.List<BufferEntry> TPCMbuffer;
        long TimeStamp;

        public KVASER()
        {
            STDbuffer = new System.Collections.Generic.List<BufferEntry>();
            EXTbuffer = new System.Collections.Generic.List<BufferEntry>();
            TPCMbuffer = new System.Collections.Generic.List<BufferEntry>();
        }

        /// <summary>
        /// Returns false for "10", "20" and any unlisted text before the library is touched. The
        /// other rates map to CANlib's predefined bitrate constants.
        /// </summary>
        public bool kvaserInitialize(string inBAUD)
        {//KVASER-DLLの初期化

            int freq = 0;
            object prio = "";

            switch (inBAUD)
            {

                case "10":
                    return false;
                case "20":
                    return false;
                case "50":
                    freq = Canlib.canBITRATE_50K;
                    break;
                case "62":
                    freq = Canlib.canBITRATE_62K;
                    break;
                case "83":
                    freq = Canlib.canBITRATE_83K;
                    break;
                case ("100"):
                    freq = Canlib.canBITRATE_100K;
                    break;
                case "125":
                    freq = Canlib.canBITRATE_125K;
                    break;
                case ("250"):
                    freq = Canlib.canBITRATE_250K;
                    break;
                case ("500"):
                    freq = Canlib.canBITRATE_500K;
                    break;
                case ("1000"):
                    freq = Canlib.canBITRATE_1M;
                    break;
                default:
                    return false;

            }


            Canlib.canInitializeLibrary();
            hnd0 = Canlib.canOpenChannel(0, 0);
            Canlib.canGetChannelData(0, 13, out prio);

            Canlib.canSetBusParams(hnd0, freq, 0, 0, 0, 0, 0);

            return true;
        }

        public bool CANBusEnable(int inBAUD)
        {
            int Status;

            if (kvaserInitialize(inBAUD.ToString()))
            {
                // Enabling succeeds only if the status is 0, which is canOK.
                Status = (int)Canlib.canBusOn(hnd0);

                if (0 == Status)
                {
                    // Frames queued before the bus was enabled are dropped.
                    Canlib.canFlushReceiveQueue(hnd0);
                    return true;
                }
                else
                {
                    Canlib.canClose(hnd0);
                    return false;
                }
            }
            else
                return false;

        }

        public void CANBusDisable()
        {

            // Takes the channel off the bus before closing the handle, then empties all three
            // lists.
            Canlib.canBusOff(hnd0);
            Canlib.canClose(hnd0);
            STDbuffer.Clear();
            EXTbuffer.Clear();
            TPCMbuffer.Clear();
        }

        public void LoadBufferSTD(int id, ref byte[] data, int datasize, long time)
        {
            TimeStamp = time;
            STDbuffer.Insert(0, new BufferEntry(id, datasize, ref data, time));

            // After an insert the list holds at most 101 entries, so removing index 100 drops the
            // oldest entry and keeps 100.
            if (STDbuffer.Count > BUFFER_LENGTH) STDbuffer.RemoveAt(BUFFER_LENGTH);
        }

        /// <summary>
        /// On success, fills data and datasize from the matching entry, and data must hold at least
        /// 8 bytes. On false, both outputs are left unchanged.
        /// </summary>
        public bool SearchBufferSTD(int id, ref byte[] data, ref int datasize, int Mask)
        {
            BufferEntry temp = new BufferEntry();
            int i = 0;

            if (STDbuffer.Count > 0)
            {
                // The scan starts at index 98 at most, so in a full list of 100 the entry at index
                // 99 is not examined.
                if (STDbuffer.Count > 99)
                    i = 98;
                else
                    i = STDbuffer.Count - 1;

                for (; i >= 0; --i)
                {
                    if (STDbuffer[i] != null)
                    {
                        if (STDbuffer[i].id != 0 && (STDbuffer[i].id & Mask) == (id & Mask) && (STDbuffer[i].time + 2000) > TimeStamp)
                        {
                            Array.ConstrainedCopy(STDbuffer[i].data, 0, data, 0, 8);
                            datasize = STDbuffer[i].datasize;
                            // One empty entry replaces the match and keeps its place in the list
                            // until later inserts push it out.
                            STDbuffer[i] = temp;

                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void LoadBufferEXT(int id, byte[] data, int datasize, long time)
        {
            TimeStamp = time;
            EXTbuffer.Insert(0, new BufferEntry(id, datasize, ref data, time));

            // A separate entry lets a TPCM search consume the frame without removing it from
            // EXTbuffer, and the other way round.
            TPCMbuffer.Insert(0, new BufferEntry(id, datasize, ref data, time));

            if (EXTbuffer.Count > BUFFER_LENGTH) EXTbuffer.RemoveAt(BUFFER_LENGTH);
            if (TPCMbuffer.Count > BUFFER_LENGTH) TPCMbuffer.RemoveAt(BUFFER_LENGTH);
        }

        public bool SearchBufferEXT(int id, ref byte[] data, ref int datasize, int Mask)
        {
            BufferEntry temp = new BufferEntry();
            int i = 0;

            if (EXTbuffer.Count > 0)
            {

                if (EXTbuffer.Count > 99)
                    i = 98;
                else
                    i = EXTbuffer.Count - 1;


                for (; i >= 0; --i)
                {
                    if (EXTbuffer[i] != null)
                    {

                        if (EXTbuffer[i].id != 0 && (EXTbuffer[i].id & Mask) == (id & Mask) && (EXTbuffer[i].time + 2000) > TimeStamp)
                        {
                            Array.ConstrainedCopy(EXTbuffer[i].data, 0, data, 0, 8);
                            datasize = EXTbuffer[i].datasize;
                            EXTbuffer[i] = temp;

                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same scan as SearchBufferEXT over TPCMbuffer. It also needs data[0] to equal
        /// ControlByte and data[5] and data[6] to form PGN, low byte first; for example, 0xEC and
        /// 0xFE give 0xFEEC.
        /// </summary>
        public bool SearchBufferTPCM(int id, int PGN, int ControlByte, ref byte[] data, ref int datasize, int Mask)
        {
            BufferEntry temp;
            int i = 0;
            int[] tempPGN = new int[11];

            temp = new BufferEntry();

            if (TPCMbuffer.Count > 0)
            {

                if (TPCMbuffer.Count > 99)
                    i = 98;
                else
                    i = TPCMbuffer.Count - 1;

                for (; i >= 0; --i)
                {

                    if (TPCMbuffer[i] != null)
                    {
                        if (TPCMbuffer[i].id != 0 && ((TPCMbuffer[i].id & Mask) == (id & Mask)) && ((TPCMbuffer[i].time + 2000) > TimeStamp))
                        {
                            if (TPCMbuffer[i].data[0] == ControlByte)
                            {

                                tempPGN[1] = TPCMbuffer[i].data[5];
                                tempPGN[2] = TPCMbuffer[i].data[6];
                                tempPGN[3] = tempPGN[2] << 8;
                                tempPGN[4] = tempPGN[3] | tempPGN[1];

                                if (PGN == tempPGN[4])
                                {
                                    Array.ConstrainedCopy(TPCMbuffer[i].data, 0, data, 0, 8);
                                    datasize = TPCMbuffer[i].datasize;
                                    TPCMbuffer[i] = temp;

                                    return true;
                                }
                            }
                        }
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Empties only the software lists and leaves the channel and its receive queue untouched.
        /// </summary>
        public void Clear()
        {

            STDbuffer.Clear();
            EXTbuffer.Clear();
            TPCMbuffer.Clear();
        }
    }

}
