/*
 * Puts three USB CAN adapters behind one send and receive API and routes J1939 and CANopen calls
 * through it. The adapter is chosen by matching the Device string against the Model table. Enable
 * then opens that adapter at BaudRate, and Disable closes it. Each read first empties the
 * adapter's hardware queue into the wrapper's standard and extended buffers and then searches
 * those buffers, so frames that no current read wants stay available for later ones. The read,
 * standard-write and J1939 methods raise ConnCount while they run, and Disable waits until it is
 * back at zero before closing the driver. J1939 and CANopen helper objects are given this instance
 * by reference to do their work.
 */
using System;
using System.Linq;
using Microsoft.VisualBasic.CompilerServices;
using System.Threading;
using Peak.Can.Basic;
using canlibCLSNET;
using AlmeTro.CanCommunication.J1939;
using AlmeTro.CanCommunication.CANOpen;

using AlmeTro.Infrastructure;
using DmcLib.Events;

using AlmeTro.CanCommunication.Devices.KVASER;
using AlmeTro.CanCommunication.Devices.Peak;
using AlmeTro.CanCommunication.Devices.CANUSB;

namespace AlmeTro.CanCommunication
{
    /// <summary>
    /// Serves as the single CAN transport object. Settings are fixed through guarded properties
    /// while disconnected, and this same instance is handed to every protocol helper, so all of
    /// them share one open adapter.
    /// </summary>
    public class CANInterfaceFunctions : NotifyPropertyChanged, IModuleCommunicationInfo
    {
        // Nested variables
        private Devices.KVASER.KVASER KVASER;
        /// <summary>
        /// One wrapper per supported adapter is created up front. Only the one whose Model string
        /// equals commDevice is used by Enable, Disable and the read and write methods. Each
        /// wrapper holds the driver handle and the frame buffers that the reads fill and search.
        /// </summary>
        private PeakFunctions PEAK;
        private CANUSBFunctions CAN_USB;

        // Class variables
        private int ConnCount = -1;  // -1 = disconnected, >= 0  = connected (number of running connfunctions)
        /// <summary>
        /// Set only by Enable when the driver opens successfully, and cleared by Disable. The
        /// property setters ignore changes while it is true, so device, addresses and baud rate can
        /// only change while disconnected.
        /// </summary>
        private bool Connected = false;
        /// <summary>
        /// Writing these public fields directly skips both the Connected check and the change
        /// notification that the matching properties apply.
        /// </summary>
        public int NodeID, CanCoDeSysID, BAUD;
        public int _InternalJ1939Address = 0xF9;
        /// <summary>
        /// These strings are the exact values Device must equal and that every device switch
        /// compares against. Index 0 selects the Kvaser wrapper, 1 the PEAK wrapper and 2 the
        /// CAN-USB wrapper.
        /// </summary>
        public string[] Model = new string[3];
        public string commDevice;
        public byte ecuAddress;
        /// <summary>
        /// Creates all three adapter wrappers and fills the Model table; no hardware is opened
        /// until Enable is called.
        /// </summary>
        public CANInterfaceFunctions()
        {
            KVASER = new Devices.KVASER.KVASER();
            PEAK = new PeakFunctions();
            CAN_USB = new CANUSBFunctions();
           
            Model[0] = "Kvaser Leaf Lite HS";
            Model[1] = "Peak PCAN-USB";
            Model[2] = "CAN-USB";
        }

        #region J1939 Members
        /// <summary>
        /// Protocol helpers are created once per interface and reused by every call; each one
        /// receives this instance by reference when it is invoked.
        /// </summary>
        private J1939.Read J1939Reader = new J1939.Read();
        private ProprietaryReadJ1939 ProprietaryReader = new ProprietaryReadJ1939();
        private J1939Request J1939Requester = new J1939Request();
        private ProprietaryWriteJ1939 ProprietaryRequester = new ProprietaryWriteJ1939();
        private J1939.Write J1939Writer = new J1939.Write();
        #endregion

        #region CANOpen Members
        /// <summary>
        /// PercentComplete queries this same instance that WriteSDO uses, so progress refers to
        /// writes issued through this interface.
        /// </summary>
        public WRITESDO write = new WRITESDO();
        private READSDO read = new READSDO();
        private HeartbeatMonitor hb = new HeartbeatMonitor();
        private SendNMTReset.NMTReset reset = new SendNMTReset.NMTReset();
        #endregion

        #region Properties
        /// <summary>
        /// Returns the Model array itself, not a copy, so changing an entry changes which Device
        /// values are accepted and matched.
        /// </summary>
        public string[] SupportedDevices
        {
            get { return Model; }
        }

        public string Device
        {
            get { return commDevice; }
            // A value is stored only while disconnected and only if it exactly equals one of the
            // Model strings. Anything else, including null or a value differing only in case, is
            // silently ignored, and the previous device stays selected.
            set { if (Connected == false) { foreach (string i in Model) { if (i == value) SetProperty(ref commDevice, value, "Device"); } } }
        }

        public byte J1939Address
        {
            get { return ecuAddress; }
            set { if (Connected == false) SetProperty(ref ecuAddress, value, "J1939Address"); }
        }

        public int InternalJ1939Address { get { return _InternalJ1939Address; } }

        public byte CanNodeId
        {
            // The checked cast throws OverflowException if NodeID was set through the public field
            // to a value outside 0 to 255.
            get { return checked((byte)NodeID); }
            set { if (Connected == false) SetProperty(ref NodeID, value, "CanNodeId"); }
        }

        public byte CoDeSysId
        {
            get { return checked((byte)CanCoDeSysID); }
            // The checked cast throws OverflowException if CanCoDeSysID holds a value outside the
            // byte range.
            set { if (Connected == false) SetProperty(ref CanCoDeSysID, value, "CoDeSysId"); }
        }

        public int BaudRate
        {
            get { return BAUD; }
            // Passed unchanged to the selected adapter's open call in Enable; new values are
            // ignored while connected.
            set { if (Connected == false) SetProperty(ref BAUD, value, "BaudRate"); }
        }
        #endregion

        #region Connect Disconnect

        // Connect to the Can interface
        public bool Enable()
        {
            // return back if already connected
            if (!Connected)
            {
                // set
                ConnCount = 0;

                // switch function by device selected.
                switch (commDevice)
                {
                    // Each case guard compares commDevice with one Model entry. A null or
                    // unmatched device falls to default, and Enable reports false without touching
                    // any driver. ConnCount has already been reset to 0, whichever branch runs.
                    case var kvaserModel when kvaserModel == Model[0]:
                        if (KVASER.CANBusEnable(BAUD)) Connected = true; else Connected = false;
                        break;
                    case var peakModel when peakModel == Model[1]:
                        if (PEAK.Enable(BAUD)) Connected = true; else Connected = false;
                        break;
                    case var canUsbModel when canUsbModel == Model[2]:
                        if (CAN_USB.Enable(BAUD)) Connected = true; else Connected = false;
                        break;
                    default:
                        Connected = false;
                        break;
                }
            }
            // When already connected, the switch and the ConnCount reset are skipped and true is
            // returned straight away.
            return Connected;
        }

        // Disconnect from the Can interface
        public void Disable()
        {
            // lock the resource for exclusive access; nothing to do when not connected
            int count;
            // Atomically swaps ConnCount from 0 to -1. While operations hold it above 0 the loop
            // spins; for example, with two reads running it sees 2, retries, and succeeds once
            // both finally blocks have brought it back to 0. A value of -1 ends the loop at once.
            do { count = Interlocked.CompareExchange(ref ConnCount, -1, 0); } while (count > 0);
            // A count of -1 means Disable already ran or Enable was never called, so a second
            // Disable does nothing.
            if (count < 0) return;

            // switch function by device selected.
            switch (commDevice)
            {
                // The switch has no default branch, so an unmatched device closes nothing, but
                // Connected is still cleared below.
                case var kvaserModel when kvaserModel == Model[0]:
                    KVASER.CANBusDisable();
                    break;
                case var peakModel when peakModel == Model[1]:
                    PEAK.Disable();
                    break;
                case var canUsbModel when canUsbModel == Model[2]:
                    CAN_USB.Disable();
                    break;
            }
            Connected = false;
        }
        
        // Check if the Can interface is connected
        public bool IsConnected()
        {
            // Reports the flag that Enable and Disable maintain; the adapter itself is not probed.
            return Connected;
        }

        #endregion

        #region Receive
        // Receive a std can message
        public int readStd(int id, ref byte[] Data, ref int DataSize, int Mask)
        {
            // Returns 1 with Data and DataSize taken from a buffered standard frame that the
            // wrapper's search matches for id and Mask. Otherwise it returns 0, sets DataSize to 0
            // and clears the start of Data in place, so the caller must pass a non-null Data of at
            // least 8 bytes.
            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                // switch function by device selected.
                switch (commDevice)
                {
                    // Kvaser Leaf Lite
                    case var kvaserModel when kvaserModel == Model[0]:

                        byte[] KvaserData, ExcKvaserData;
                        int KvaserDataSize;
                        int ExcKvaserDataSize = 0;
                        long KvaserTimeStamp;
                        int KvaserFlags;

                        // Setup the buffers for the return data
                        KvaserData = new byte[8];
                        ExcKvaserData = new byte[9];
                        Array.Clear(KvaserData, 0, 8);
                        Array.Clear(ExcKvaserData, 0, 8);

                        // Read until nothing is left
                        int Context = 0;
                        // canRead returning 0 means a frame was taken, so the loop empties the
                        // driver's receive queue. Context receives the frame identifier and
                        // KvaserFlags its type: 2 for standard, 4 for extended.
                        while (Canlib.canRead(KVASER.hnd0, out Context, KvaserData, out KvaserDataSize, out KvaserFlags, out KvaserTimeStamp) == 0)
                        {
                            // Frames are filed only when the requested id is non-zero, so a call
                            // with id 0 drains the queue and discards what it reads. Frames whose
                            // flags are exactly neither 2 nor 4 are dropped.
                            if (KvaserFlags == 2 & id != 0) KVASER.LoadBufferSTD(Context, ref KvaserData, KvaserDataSize, KvaserTimeStamp);
                            else if (KvaserFlags == 4 & id != 0) KVASER.LoadBufferEXT(Context, KvaserData, KvaserDataSize, KvaserTimeStamp);
                            Context = 0;
                        }

                        // Check the buffer
                        if (KVASER.SearchBufferSTD(id, ref ExcKvaserData, ref ExcKvaserDataSize, Mask))
                        {
                            // Data is replaced by the search's array rather than copied into the
                            // caller's array, so the caller must use the returned reference.
                            Data = ExcKvaserData;
                            DataSize = ExcKvaserDataSize;
                            return 1;
                        }
                        else
                        {
                            // On a miss the caller's existing array is cleared in place, which
                            // throws if Data is null or too short.
                            DataSize = 0;
                            Array.Clear(Data, 0, 8);
                            return 0;
                        }
                    // Peak PCAN USB
                    case var peakModel when peakModel == Model[1]:
                        // Setup the structures for the return 
                        TPCANMsg canData = default(TPCANMsg);
                        // Starts from RTR, which matches neither filing branch below; each
                        // successful read overwrites it with the received frame's type.
                        canData.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_RTR;
                        TPCANTimestamp canTimeStamp = default(TPCANTimestamp);

                        // Reads until PCANBasic returns anything but PCAN_ERROR_OK, normally an
                        // empty receive queue, so all pending frames reach the PEAK buffers before
                        // the search.
                        while (PCANBasic.Read(PEAK.hnd0, ref canData, ref canTimeStamp) == TPCANStatus.PCAN_ERROR_OK)
                        {
                            // Only standard and extended frames are kept; any other message type
                            // read here is dropped.
                            if (canData.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_STANDARD)
                                PEAK.LoadBufferSTD(canData, canTimeStamp);
                            if (canData.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_EXTENDED)
                                PEAK.LoadBufferEXT(canData, canTimeStamp);
                            canData.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_RTR;
                        }

                        // Check the buffer
                        if (PEAK.SearchBufferSTD(id, ref canData, Mask))
                        {
                            // canData was filled by the search through its ref parameter; its DATA
                            // array reference and LEN are handed to the caller.
                            Data = canData.DATA;
                            DataSize = canData.LEN;
                            return 1;
                        }
                        else
                        {
                            DataSize = 0;
                            Array.Clear(Data, 0, 7);
                            return 0;
                        }
                    // CAN-USB
                    case var canUsbModel when canUsbModel == Model[2]:
                        canmsg CAN_USBDAT = default(canmsg);
                        // A flags value of 1 matches neither filing branch. canusb_Read returning
                        // 1 means a frame was read; flags 0 marks a standard frame and 128 an
                        // extended one, the same values writeStd and writeExt send with.
                        CAN_USBDAT.flags = 1;
                        while (CANUSBDriver.canusb_Read(checked((int)CAN_USB.handle), ref CAN_USBDAT) == 1)
                        {
                            if (CAN_USBDAT.flags == 0)
                                CAN_USB.LoadBufferSTD(CAN_USBDAT);
                            if (CAN_USBDAT.flags == 128)
                                CAN_USB.LoadBufferEXT(CAN_USBDAT);
                            CAN_USBDAT.flags = 1;
                        }

                        // Check the buffer
                        if (CAN_USB.SearchBufferSTD(id, ref CAN_USBDAT, Mask))
                        {
                            // dlc is the frame's data length; the frame's array is passed out, not
                            // copied.
                            Data = CAN_USBDAT.data;
                            DataSize = CAN_USBDAT.dlc;
                            return 1;
                        }
                        else
                        {
                            DataSize = 0;
                            Array.Clear(Data, 0, 7);
                            return 0;
                        }

                    // An unmatched or null device returns 0 after clearing Data, so reading before
                    // a valid Device is set looks like an empty bus.
                    default:
                        DataSize = 0;
                        Array.Clear(Data, 0, 7);
                        return 0;
                }
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }
                
        // Receive a ext can message
        public int readExt(int id, ref byte[] Data, ref int DataSize, int Mask)
        {
            // Follows the same drain-then-search flow as readStd but searches the extended buffer.
            // In the Kvaser branch, frames are filed when their own identifier is non-zero,
            // regardless of the requested id.
            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                // switch function by device selected.
                switch (commDevice)
                {
                    // Kvaser Leaf Lite
                    case var kvaserModel when kvaserModel == Model[0]:

                        byte[] KvaserData, ExcKvaserData;
                        int KvaserFlags, KvaserDataSize, Context;
                        int ExcKvaserDataSize = 0;
                        long KvaserTimeStamp;
                        
                        // Setup the buffers for the return data
                        KvaserData = new byte[8];
                        ExcKvaserData = new byte[8];
                        Array.Clear(KvaserData, 0, 7);
                        Array.Clear(ExcKvaserData, 0, 7);

                        // Read until nothing is left
                        Context = 0;
                        while (Canlib.canRead(KVASER.hnd0, out Context, KvaserData, out KvaserDataSize, out KvaserFlags, out KvaserTimeStamp) == 0)
                        {
                            // Context here is the received frame's identifier, so frames reported
                            // with identifier 0 are discarded.
                            if (Context != 0 & KvaserFlags == 2) KVASER.LoadBufferSTD(Context, ref KvaserData, KvaserDataSize, KvaserTimeStamp);
                            else if (Context != 0 & KvaserFlags == 4) KVASER.LoadBufferEXT(Context, KvaserData, KvaserDataSize, KvaserTimeStamp);
                            Context = 0;
                        }

                        // Check the buffer
                        if (KVASER.SearchBufferEXT(id, ref ExcKvaserData, ref ExcKvaserDataSize, Mask))
                        {
                            Data = ExcKvaserData;
                            DataSize = ExcKvaserDataSize;
                            return 1;
                        }
                        else
                        {
                            DataSize = 0;
                            Array.Clear(Data, 0, 7);
                            return 0;
                        }

                    // Peak PCAN USB
                    case var peakModel when peakModel == Model[1]:
                        // Setup the structures for the return 
                        TPCANMsg canData = default(TPCANMsg);
                        canData.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_RTR;
                        TPCANTimestamp canTimeStamp = default(TPCANTimestamp);

                        while (PCANBasic.Read(PEAK.hnd0, ref canData, ref canTimeStamp) == TPCANStatus.PCAN_ERROR_OK)
                        {
                            if (canData.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_STANDARD)
                                PEAK.LoadBufferSTD(canData, canTimeStamp);
                            if (canData.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_EXTENDED)
                                PEAK.LoadBufferEXT(canData, canTimeStamp);
                            canData.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_RTR;
                        }

                        // Check the buffer
                        if (PEAK.SearchBufferEXT(id, ref canData, Mask))
                        {
                            // Passes out the DATA array and LEN of the extended frame that
                            // SearchBufferEXT copied into canData.
                            Data = canData.DATA;
                            DataSize = canData.LEN;
                            return 1;
                        }
                        else
                        {
                            DataSize = 0;
                            Array.Clear(Data, 0, 7);
                            return 0;
                        }

                    // CAN-USB
                    case var canUsbModel when canUsbModel == Model[2]:

                        canmsg CAN_USBDAT = default(canmsg);
                        CAN_USBDAT.flags = 1;
                        while (CANUSBDriver.canusb_Read(checked((int)CAN_USB.handle), ref CAN_USBDAT) == 1)
                        {
                            if (CAN_USBDAT.flags == 0)
                                CAN_USB.LoadBufferSTD(CAN_USBDAT);
                            if (CAN_USBDAT.flags == 128)
                                CAN_USB.LoadBufferEXT(CAN_USBDAT);
                            CAN_USBDAT.flags = 1;
                        }

                        // Check the buffer
                        if (CAN_USB.SearchBufferEXT(id, ref CAN_USBDAT, Mask))
                        {
                            Data = CAN_USBDAT.data;
                            DataSize = CAN_USBDAT.dlc;
                            return 1;
                        }
                        else
                        {
                            DataSize = 0;
                            Array.Clear(Data, 0, 7);
                            return 0;
                        }

                    default:
                        DataSize = 0;
                        Array.Clear(Data, 0, 7);
                        return 0;
                }
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }
   
        // Receive a TPCM can message
        public int readTPCM(int id, int PGN, int ControlByte, ref byte[] Data, ref int DataSize, int Mask)
        {
            // Drains the adapter queue as readStd does, then asks the wrapper's TPCM search for a
            // frame matching id, PGN and ControlByte under Mask. The return value and the rules
            // for Data and DataSize are the same as in readStd.
            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                // switch function by device selected.
                switch (commDevice)
                {
                    // Kvaser Leaf Lite
                    case var kvaserModel when kvaserModel == Model[0]:

                        byte[] KvaserData, ExcKvaserData;
                        int KvaserFlags, KvaserDataSize, Context;
                        int ExcKvaserDataSize = 0;
                        long KvaserTimeStamp;
                        
                        // Setup the buffers for the return data
                        KvaserData = new byte[8];
                        ExcKvaserData = new byte[8];
                        Array.Clear(KvaserData, 0, 7);
                        Array.Clear(ExcKvaserData, 0, 7);

                        // Read until nothing is left
                        Context = 0;
                        while (Canlib.canRead(KVASER.hnd0, out Context, KvaserData, out KvaserDataSize, out KvaserFlags, out KvaserTimeStamp) == 0)
                        {
                            if (Context != 0 & KvaserFlags == 2) KVASER.LoadBufferSTD(Context, ref KvaserData, KvaserDataSize, KvaserTimeStamp);
                            else if (Context != 0 & KvaserFlags == 4) KVASER.LoadBufferEXT(Context, KvaserData, KvaserDataSize, KvaserTimeStamp);
                            Context = 0;
                        }

                        // Check the buffer
                        if (KVASER.SearchBufferTPCM(id, PGN, ControlByte, ref ExcKvaserData, ref ExcKvaserDataSize, Mask))
                        {
                            // Hands the caller the array produced by SearchBufferTPCM, together
                            // with its size.
                            Data = ExcKvaserData;
                            DataSize = ExcKvaserDataSize;
                            return 1;
                        }
                        else
                        {
                            DataSize = 0;
                            Array.Clear(Data, 0, 7);
                            return 0;
                        }
                    
                    // Peak PCAN USB
                    case var peakModel when peakModel == Model[1]:
                        // Setup the structures for the return 
                        TPCANMsg canData = default(TPCANMsg);
                        canData.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_RTR;
                        TPCANTimestamp canTimeStamp = default(TPCANTimestamp);

                        while (PCANBasic.Read(PEAK.hnd0, ref canData, ref canTimeStamp) == TPCANStatus.PCAN_ERROR_OK)
                        {
                            if (canData.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_STANDARD)
                                PEAK.LoadBufferSTD(canData, canTimeStamp);
                            if (canData.MSGTYPE == TPCANMessageType.PCAN_MESSAGE_EXTENDED)
                                PEAK.LoadBufferEXT(canData, canTimeStamp);
                            canData.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_RTR;
                        }

                        // Check the buffer
                        if (PEAK.SearchBufferTPCM(id, PGN, ControlByte, ref canData, Mask))
                        {
                            Data = canData.DATA;
                            DataSize = canData.LEN;
                            return 1;
                        }
                        else
                        {
                            DataSize = 0;
                            Array.Clear(Data, 0, 7);
                            return 0;
                        }

                    // CAN-USB
                    case var canUsbModel when canUsbModel == Model[2]:
                        canmsg CAN_USBDAT = default(canmsg);
                        CAN_USBDAT.flags = 1;
                        while (CANUSBDriver.canusb_Read(checked((int)CAN_USB.handle), ref CAN_USBDAT) == 1)
                        {
                            if (CAN_USBDAT.flags == 0)
                                CAN_USB.LoadBufferSTD(CAN_USBDAT);
                            if (CAN_USBDAT.flags == 128)
                                CAN_USB.LoadBufferEXT(CAN_USBDAT);
                            CAN_USBDAT.flags = 1;
                        }

                        // Check the buffer
                        if (CAN_USB.SearchBufferTPCM(id, PGN, ControlByte, ref CAN_USBDAT, Mask))
                        {
                            Data = CAN_USBDAT.data;
                            DataSize = CAN_USBDAT.dlc;
                            return 1;
                        }
                        else
                        {
                            DataSize = 0;
                            Array.Clear(Data, 0, 7);
                            return 0;
                        }
                    default:
                        DataSize = 0;
                        Array.Clear(Data, 0, 7);
                        return 0;
                }
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }
        #endregion
        #region Write

        // Send a std can message
        public bool writeStd(int id, ref byte[] Data, int DataSize)
        {
            // Sends one standard frame and returns true on driver success. ConnCount is held for
            // the call, so a concurrent Disable waits for it.
            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);


                // switch function by device selected.
                switch (commDevice)
                {
                    // Kvaser Leaf Lite
                    case var kvaserModel when kvaserModel == Model[0]:
                        int Kvaser;
                        // Flag 2 is canlib's standard-frame flag, the same value the reads file as
                        // standard. canlib reports errors as negative status codes, so 0 or above
                        // counts as success.
                        Kvaser = (int)Canlib.canWrite(KVASER.hnd0, id, Data, DataSize, 2);
                        if (Kvaser >= 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    // Peak PCAN USB
                    case var peakModel when peakModel == Model[1]:
                        // message structure.
                        TPCANMsg canData = default(TPCANMsg);

                        // populate the message structure
                        canData.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_STANDARD;
                        // The checked casts throw OverflowException for a negative id or a
                        // DataSize outside 0 to 255 before anything is sent. The exception
                        // propagates after finally releases ConnCount.
                        canData.ID = checked((uint)id);
                        // The caller's array is attached by reference, whereas writeExt copies
                        // into a fresh 8-byte buffer.
                        canData.DATA = Data;
                        canData.LEN = checked((byte)DataSize);
                        TPCANStatus PCAN = PCANBasic.Write(PEAK.hnd0, ref canData);
                        if (PCAN == TPCANStatus.PCAN_ERROR_OK)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    // CAN-USB
                    case var canUsbModel when canUsbModel == Model[2]:

                        canmsg CAN_USBDAT = default(canmsg);
                        short CAN_USBWRITE;

                        CAN_USBDAT.id = id;
                        CAN_USBDAT.data = Data;
                        CAN_USBDAT.dlc = checked((byte)DataSize);
                        // flags 0 marks a standard frame for CAN-USB; canusb_Write returning 1 is
                        // treated as the only success value.
                        CAN_USBDAT.flags = 0;
                        CAN_USBWRITE = CANUSBDriver.canusb_Write(checked((int)CAN_USB.handle), ref CAN_USBDAT);

                        if ((CAN_USBWRITE == 1))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    default:
                        return false;
                }
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }

        // Send a ext can message
        public bool writeExt(int id, ref byte[] Data, int DataSize)
        {
            // Sends one extended frame through the selected adapter. It returns true on driver
            // success and false for an unmatched or null device.
            int Kvaser;
            TPCANMsg canData;
            TPCANStatus PCAN;
            canmsg CAN_USBDAT = default(canmsg);
            short CAN_USBWRITE;

            // switch function by device selected.
            switch (commDevice)
            {
                // Kvaser Leaf Lite
                case var kvaserModel when kvaserModel == Model[0]:
                    // write directly to the can port
                    Kvaser = (int)Canlib.canWrite(KVASER.hnd0, id, Data, DataSize, 4);
                    // Flag 4 is canlib's extended-frame flag; a negative status means failure.
                    if (Kvaser < 0) return false; else return true;
                // Peak PCAN USB
                case var peakModel when peakModel == Model[1]:
                    // write directly to the can port
                    canData = default(TPCANMsg);
                    // populate the message structure
                    canData.MSGTYPE = TPCANMessageType.PCAN_MESSAGE_EXTENDED;
                    canData.ID = checked((uint)id);
                    canData.DATA = new byte[8];
                    // ConstrainedCopy throws if DataSize is negative or exceeds 8 or Data's
                    // length, and leaves the buffer untouched in that case. Bytes past DataSize
                    // stay zero.
                    Array.ConstrainedCopy(Data, 0, canData.DATA, 0, DataSize);
                    canData.LEN = checked((byte)DataSize);
                    PCAN = PCANBasic.Write(PEAK.hnd0, ref canData);
                    // 0 is the numeric value of PCAN_ERROR_OK.
                    if(PCAN == 0) return true; else return false;
                // CAN-USB
                case var canUsbModel when canUsbModel == Model[2]:
                    // populate the message structure
                    CAN_USBDAT.id = id;
                    CAN_USBDAT.data = new byte[8];
                    Array.ConstrainedCopy(Data, 0, CAN_USBDAT.data, 0, DataSize);
                    CAN_USBDAT.dlc = checked((byte)DataSize);
                    // 128 marks the frame as extended for CAN-USB, the same value the reads file
                    // as extended.
                    CAN_USBDAT.flags = 128;
                    CAN_USBWRITE = CANUSBDriver.canusb_Write(checked((int)CAN_USB.handle), ref CAN_USBDAT);

                    if (CAN_USBWRITE == 1) return true; else return false;

                default:
                    return false;
            }
        }
        #endregion
        #region J1939
        /// <summary>
        /// Delegates building the outgoing identifier for PGN to J1939.Functions, with this
        /// instance as context. ConnCount is held only for the duration of that call.
        /// </summary>
        public int CreateIdOutgoing(int PGN)
        {
            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                return J1939.Functions.CreateIdOutgoing(PGN, this);
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }

        /// <summary>
        /// The incoming counterpart, built from PGN and this instance alone.
        /// </summary>
        public int CreateIdIncoming(int PGN)
        {
            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                return J1939.Functions.CreateIdIncoming(PGN, this);
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }

        /// <summary>
        /// This overload also passes an explicit destination address to the identifier helper.
        /// </summary>
        public int CreateIdIncoming(int PGN, int DestinationAddress)
        {
            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                return J1939.Functions.CreateIdIncoming(PGN, DestinationAddress, this);
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }

        /// <summary>
        /// Result starts at 0 and carries whatever the reader writes back through its ref
        /// parameter; 0 is returned if the reader leaves it untouched.
        /// </summary>
        public int J1939Receive(int PGN, ref byte[] Data, ref int DataSize)
        {
            int Result = 0;

            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                // A local is needed because this cannot be passed as a ref argument in a class. If
                // the helper reassigns the local, this instance is unaffected.
                CANInterfaceFunctions CanInterface = this;
                J1939Reader.Receive(ref CanInterface, ref PGN, ref Data, ref DataSize, ref Result);
                return Result;
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }
        
        /// <summary>
        /// Passes destinationAddress by value to the reader's overload; Result handling matches the
        /// overload above.
        /// </summary>
        public int J1939Receive(int PGN, int destinationAddress, ref byte[] Data, ref int DataSize)  // includes destination address condition
        {
            int Result = 0;

            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                CANInterfaceFunctions CanInterface = this;
                J1939Reader.Receive(ref CanInterface, ref PGN, destinationAddress, ref Data, ref DataSize, ref Result);
                return Result;
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }

        /// <summary>
        /// Element is passed by ref to the reader, but only Result reaches the caller, so any
        /// change the reader makes to Element is discarded.
        /// </summary>
        public int J1939ProprietaryRead(uint SPN, ref byte[] Data, int Timeout, int Element)
        {
            int Result = 0;

            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                CANInterfaceFunctions CanInterface = this;
                ProprietaryReader.Read(ref CanInterface, SPN, ref Data, Timeout, ref Element, ref Result);
                return Result;
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }

        /// <summary>
        /// 59904 is the J1939 Request PGN. DA, Timeout and Mask go to the requester unchanged, and
        /// Data is passed by ref so the requester can replace the caller's array.
        /// </summary>
        public int J1939Request59904(int PGN, ref byte[] Data, byte DA, int Timeout, int Mask)
        {
            int Result = 0;

            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                CANInterfaceFunctions CanInterface = this;
                J1939Requester.Request59904(ref CanInterface, PGN, ref Data, DA, Timeout, ref Result, Mask);
                return Result;
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }

        /// <summary>
        /// As in J1939ProprietaryRead, Element is passed by ref but its updated value is not
        /// returned. Data is passed by value, so the helper cannot swap the caller's array.
        /// </summary>
        public int J1939ProprietaryWriteRam(uint SPN, byte[] Data, int TimeOut, int Element)
        {
            int Result = 0;

            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                CANInterfaceFunctions CanInterface = this;
                ProprietaryRequester.WriteRAM(ref CanInterface, SPN, Data, TimeOut, ref Element, ref Result);
                return Result;
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }

        /// <summary>
        /// PGN is passed by ref only to satisfy the writer's signature; the caller's own argument
        /// is a copy and is unaffected.
        /// </summary>
        public int J1939Send(int PGN, byte[] Data)
        {
            int Result = 0;

            try
            { 
                // Mark the resources as in use.
                Interlocked.Increment(ref ConnCount);

                CANInterfaceFunctions CanInterface = this;
                J1939Writer.Send(ref CanInterface, ref PGN, Data, ref Result);
                return Result;
            }
            finally
            {
                // free resources
                Interlocked.Decrement(ref ConnCount);
            }
        }

        /// <summary>
        /// Decodes data into up to 256 DTC entries and reports only the SPN and FMI of the first
        /// one.
        /// </summary>
        public void GetDtcInfo(byte[] data, ref uint spn, ref byte fmi) 
        {
            int NumDTCs = 0;
            J1939.Byte_to_DTC_FUN.DTC[] DTCArray = new J1939.Byte_to_DTC_FUN.DTC[256];

            // NumDTCs receives the decoded count but is not used afterwards, so callers cannot
            // tell one code from several.
            J1939.Byte_to_DTC_FUN.Byte_to_DTC(data, DTCArray, ref NumDTCs);
            spn = DTCArray[0].SPN;
            fmi = DTCArray[0].FMI;
        }

        #endregion
        #region CANOpen

        // Reads a sdo from the given node id
        public int ReadSDO(byte nodeID, int index, int subindex, ref byte[] data, ref int dataSize)
        {
            int result = 0;
            CANInterfaceFunctions canInterface = this;
            // Uses a fixed timeout of 100 for SDORead; result is whatever the reader writes back,
            // or 0 if it is untouched.
            read.SDORead(ref canInterface, (int)nodeID, index, subindex, 100, ref dataSize, ref data, ref result);
            return result;
        }

        // Reads a sdo from the given node id
        public int ReadSDO(byte nodeID, int index, int subindex, int timeout, ref byte[] data, ref int dataSize)
        {
            int result = 0;
            CANInterfaceFunctions canInterface = this;
            // Same as the overload above, except the caller chooses the timeout.
            read.SDORead(ref canInterface, (int)nodeID, index, subindex, timeout, ref dataSize, ref data, ref result);
            return result;
        }

        // Reads a sdo from the configured node id
        public int ReadSDO(int index, int subindex, ref byte[] data, ref int dataSize)
        {
            int result = 0;
            CANInterfaceFunctions canInterface = this;
            // Uses the NodeID field set through CanNodeId instead of an argument, with the fixed
            // timeout of 100.
            read.SDORead(ref canInterface, NodeID, index, subindex, 100, ref dataSize, ref data, ref result);
            return result;
        }

        // Writes a sdo to the given node id
        public int WriteSDO(byte nodeID, int index, int subindex, byte[] data, int dataSize)
        {
            int result = 0;
            CANInterfaceFunctions canInterface = this;
            // Fixed timeout of 100, as in the matching ReadSDO overload. data is passed by ref to
            // the writer, so it can replace only the local parameter, not the caller's reference.
            write.SDOWrite(ref canInterface, (int)nodeID, index, subindex, 100, dataSize, ref data, ref result);
            return result;
        }

        // Writes a sdo to the given node id
        public int WriteSDO(byte nodeID, int index, int subindex,  int timeout, byte[] data, int dataSize)
        {
            int result = 0;
            CANInterfaceFunctions canInterface = this;
            // Same as above, except the caller chooses the timeout.
            write.SDOWrite(ref canInterface, (int)nodeID, index, subindex, timeout, dataSize, ref data, ref result);
            return result;
        }

        // Writes a sdo without a node id
        public int WriteSDO(int index, int subindex, byte[] data, int dataSize)
        {
            int result = 0;
            CANInterfaceFunctions canInterface = this;
            // Calls the SDOWrite overload that takes no node id; this class's NodeID is not
            // passed.
            write.SDOWrite(ref canInterface, index, subindex, 100, dataSize, ref data, ref result);
            return result;
        }

        // Get the percent complete for a write.
        public int PercentComplete()
        {
            // Returns write.FTU() directly from the shared write helper.
            return write.FTU();
        }

        // Enable or disable the heartbeat monitor for a given node.
        public int HeartbeatCheck(byte nodeID, bool enable)
        {
            int result = 0;
            CANInterfaceFunctions canInterface = this;
            // nodeID and enable go straight to the heartbeat helper, and result is its ref output.
            hb.HeartbeatCheck(ref canInterface, nodeID, enable, ref result);
            return result;
        }
     
        // Performs a CANOpen reset on the node.
        public int NMTReset(byte newNodeID, byte oldNodeID)
        {
            int result = 0;
            CANInterfaceFunctions canInterface = this;
            // The argument order newNodeID, oldNodeID is kept unchanged in the helper call; result
            // is the helper's ref output.
            reset.SendCANOpenNMTReset(ref canInterface, newNodeID, oldNodeID, ref result);
            return result;
        }
        #endregion
    }
}
