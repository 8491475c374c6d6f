// Stand-in for the Kvaser CANlib .NET driver (canlibCLSNET). The adapter is a device, so this is an
// in-memory bus with one channel: canWrite hands each frame to Responder (set by a test or an
// example to play the ECU), and canRead returns the frames queued with Receive. No frame is made up here.
using System;
using System.Collections.Generic;

namespace canlibCLSNET
{
    public static class Canlib
    {
        public enum canStatus
        {
            canOK = 0,
            canERR_PARAM = -1,
            canERR_NOMSG = -2,
            canERR_NOTFOUND = -3,
            canERR_NOTINITIALIZED = -8,
            canERR_INVHANDLE = -10
        }

        public const int canBITRATE_1M = -1;
        public const int canBITRATE_500K = -2;
        public const int canBITRATE_250K = -3;
        public const int canBITRATE_125K = -4;
        public const int canBITRATE_100K = -5;
        public const int canBITRATE_62K = -6;
        public const int canBITRATE_50K = -7;
        public const int canBITRATE_83K = -8;

        private class Frame
        {
            public int Id, Dlc, Flag;
            public byte[] Data;
            public long Time;
        }

        private static readonly object sync = new object();
        private static readonly Queue<Frame> received = new Queue<Frame>();
        private static bool initialized, open, busOn;

        /// <summary>The device on the bus: gets every frame written (id, data, dlc, flag).</summary>
        public static Action<int, byte[], int, int> Responder { get; set; }

        /// <summary>A frame arrives from the bus (flag 2 = standard, 4 = extended).</summary>
        public static void Receive(int id, byte[] data, int dlc, int flag)
        {
            var frame = new Frame { Id = id, Dlc = dlc, Flag = flag, Data = new byte[8], Time = Environment.TickCount };
            Array.Copy(data, frame.Data, Math.Min(data.Length, 8));
            lock (sync)
            {
                if (busOn)
                    received.Enqueue(frame);
            }
        }

        public static void canInitializeLibrary()
        {
            initialized = true;
        }

        /// <summary>
        /// The flags argument is ignored in this stub, unlike CANlib, where it controls how the
        /// channel is opened. Only channel 0 exists here, and it always gets handle 0.
        /// </summary>
        public static int canOpenChannel(int channel, int flags)
        {
            if (!initialized)
                return (int)canStatus.canERR_NOTINITIALIZED;
            if (channel != 0)
                return (int)canStatus.canERR_NOTFOUND;
            open = true;
            return 0;
        }

        /// <summary>
        /// The item argument is ignored and channel 0 always answers with one fixed string, whereas
        /// CANlib returns the data the item asks for.
        /// </summary>
        public static canStatus canGetChannelData(int channel, int item, out object buffer)
        {
            buffer = channel == 0 ? "In-memory CAN channel 0" : null;
            return channel == 0 ? canStatus.canOK : canStatus.canERR_NOTFOUND;
        }

        /// <summary>
        /// Only the handle is checked here. The bit rate and timing arguments are dropped, unlike
        /// CANlib, which applies them to the channel.
        /// </summary>
        public static canStatus canSetBusParams(int handle, int freq, int tseg1, int tseg2, int sjw, int noSamp, int syncmode)
        {
            if (!IsOpen(handle))
                return canStatus.canERR_INVHANDLE;
            return canStatus.canOK;
        }

        public static canStatus canBusOn(int handle)
        {
            if (!IsOpen(handle))
                return canStatus.canERR_INVHANDLE;
            busOn = true;
            return canStatus.canOK;
        }

        public static canStatus canBusOff(int handle)
        {
            if (!IsOpen(handle))
                return canStatus.canERR_INVHANDLE;
            lock (sync)
            {
                busOn = false;
                received.Clear();
            }
            return canStatus.canOK;
        }

        public static canStatus canClose(int handle)
        {
            if (!IsOpen(handle))
                return canStatus.canERR_INVHANDLE;
            open = false;
            busOn = false;
            return canStatus.canOK;
        }

        public static canStatus canFlushReceiveQueue(int handle)
        {
            if (!IsOpen(handle))
                return canStatus.canERR_INVHANDLE;
            lock (sync)
                received.Clear();
            return canStatus.canOK;
        }

        public static canStatus canRead(int handle, out int id, byte[] msg, out int dlc, out int flag, out long time)
        {
            id = dlc = flag = 0;
            time = 0;
            if (!IsOpen(handle))
                return canStatus.canERR_INVHANDLE;

            Frame frame;
            lock (sync)
            {
                if (received.Count == 0)
                    return canStatus.canERR_NOMSG;
                frame = received.Dequeue();
            }
            id = frame.Id;
            dlc = frame.Dlc;
            flag = frame.Flag;
            time = frame.Time;
            Array.Copy(frame.Data, msg, Math.Min(msg.Length, 8));
            return canStatus.canOK;
        }

        public static canStatus canWrite(int handle, int id, byte[] msg, int dlc, int flag)
        {
            if (!IsOpen(handle) || !busOn)
                return canStatus.canERR_INVHANDLE;
            if (dlc < 0 || dlc > 8 || msg.Length < dlc)
                return canStatus.canERR_PARAM;

            byte[] data = new byte[dlc];
            Array.Copy(msg, data, dlc);
            Responder?.Invoke(id, data, dlc, flag);
            return canStatus.canOK;
        }

        private static bool IsOpen(int handle)
        {
            return open && handle == 0;
        }
    }
}
