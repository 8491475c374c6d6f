/*
 * Implements blocking CANopen SDO client transfers: READSDO uploads an object-dictionary entry
 * from a node and WRITESDO downloads one. Each chooses between expedited transfer, up to 4 bytes
 * in one frame, and segmented transfer, 7 bytes per frame with an alternating toggle bit. Both run
 * a switch-based state machine inside a while loop until EndSequence, sending requests on 0x600 +
 * node and polling replies on 0x580 + node through CANInterfaceFunctions. A per-instance Mutex
 * serialises calls, and a DelayOnTimer, cleared at entry, is enabled only while a reply is
 * awaited. Outcomes are returned as Result codes through the ref Status argument.
 */
using System;
using AlmeTro.CanCommunication;
using AlmeTro.CanCommunication.CANOpen;

namespace AlmeTro.CanCommunication.CANOpen
{
    /// <summary>
    /// Uploads one entry per SDORead call. All per-transfer state lives in fields, so an instance
    /// handles one transfer at a time, enforced by mut.
    /// </summary>
    public class READSDO : IDisposable
    {
        #region " READ SDO "

        //Read SDO Client
        public enum Condition
        {
            Initialize = 0,
            SingleRequest = 1,
            SingleResponse = 2,
            SingleData = 3,
            SegmentedInitialize = 9,
            SegmentedRequest = 10,
            SegmentedResponse = 11,
            SegmentedData = 12,
            SegmentedBuildArray = 13,
            SegmentedReqPacket = 14,
            SegmentedRecPacket = 15,
            SegmentedChkPacket = 16,
            SegmentedToggle = 17,
            EndSequence = 20
        }

        /// <summary>
        /// Positive codes are successes (1 expedited, 2 segmented), 0 means still running, and
        /// negatives are failures; SDORead stores the int value in its Status argument.
        /// </summary>
        public enum Result
        {
            OK_Segmented = (2),
            OK_Single = (1),
            InProcess = (0),
            NodeOutofRange = -1,
            IndexOutofRange = -2,
            SubIndexOutofRange = -3,
            RequestTimeout = -4,
            ErrorCondition = -5,
            IncorrectResponse = -6,
            AbortCondition = -7
        }
        /// <summary>
        /// Current step of the machine; reset to Initialize on every SDORead entry.
        /// </summary>
        private Condition State = new Condition();
        private Result Status = new Result();
        private bool ToggleBit;
        private bool Finished;
        /// <summary>
        /// Write offset into the caller's Data during a segmented upload, advanced by 7 after each
        /// full segment.
        /// </summary>
        private int I;
        /// <summary>
        /// Indices 0-7 hold one 8-byte CAN frame; readStd fills CANDataIn and writeStd sends
        /// CANDataOut.
        /// </summary>
        private byte[] CANDataIn = new byte[9];
        private byte[] CANDataOut = new byte[9];
        private int dlc;
        private int dlc1;
        private int flag;
        private long time;
        private int Response;
        private bool Timeout_Done;
        /// <summary>
        /// Reply timer; its done flag Timeout_Done is consulted only in the response-wait states.
        /// </summary>
        private DelayOnTimer CommTimeout = new DelayOnTimer();
        private int idw;
        /// <summary>
        /// Running sum of segment frame lengths, compared against Data.Length so the caller's
        /// buffer is not overrun.
        /// </summary>
        private int LengthCheck;
        /// <summary>
        /// Serialises SDORead calls on this instance; created unowned.
        /// </summary>
        private System.Threading.Mutex mut = new System.Threading.Mutex(false);
        private bool disposedValue; // To detect redundant calls

        /// <summary>
        /// Completes the whole upload before returning: DataSize receives the byte count and Data
        /// the payload from index 0. Status here is the ref parameter, which hides the field of the
        /// same name.
        /// </summary>
        public void SDORead(ref CANInterfaceFunctions CANFunctions, int NodeId, int Index, int SubIndex, int timeout, ref int DataSize, ref byte[] Data, ref int Status)
        {
            // Range checks run before the lock is taken and return at once, leaving DataSize and
            // Data untouched; for example NodeId 128 yields -1.
            if (NodeId < 0 | NodeId > 127)
            {
                Status = (int)Result.NodeOutofRange;
                return;
            }

            if (Index < 0 | Index > 65535)
            {
                Status = (int)Result.IndexOutofRange;
                return;
            }

            if (SubIndex < 0 | SubIndex > 255)
            {
                Status = (int)Result.SubIndexOutofRange;
                return;
            }

            // Blocks while another thread is inside SDORead on this instance. The finally block
            // releases the lock on every exit, including exceptions thrown by the array copies.
            this.mut.WaitOne();
            try
            {
            // Calling with enable false first clears any expiry left over from the previous
            // transfer.
            this.CommTimeout.TIMER(false, timeout, ref this.Timeout_Done);
            State = Condition.Initialize;

            while (!(State == Condition.EndSequence))
            {

                // The timer is enabled only while waiting for a reply. Each send state drops the
                // enable, so every reply wait starts from a fresh timeout.
                CommTimeout.TIMER((State == Condition.SingleResponse | State == Condition.SegmentedResponse), timeout, ref this.Timeout_Done);

                switch (this.State)
                {
                    #region "  Initialize Packet "
                    case Condition.Initialize:  //Initize packet
                        DataSize = 0;
                        // 64 is 0x40, the initiate-upload command. Bytes 1-2 carry Index
                        // little-endian and byte 3 SubIndex; for example Index 4096 gives byte 1 =
                        // 0 and byte 2 = 16.
                        CANDataOut[0] = 64;
                        CANDataOut[1] = checked((byte)(Index % 256));
                        CANDataOut[2] = checked((byte)(Index / 256));
                        CANDataOut[3] = checked((byte)(SubIndex));
                        CANDataOut[4] = 0;
                        CANDataOut[5] = 0;
                        CANDataOut[6] = 0;
                        CANDataOut[7] = 0;
                        this.State = Condition.SingleRequest;
                        // Cleared here rather than in SegmentedInitialize; Initialize runs first
                        // on every call, so it still resets once per transfer.
                        LengthCheck = 0;
                        break;

                    case Condition.SingleRequest:
                        CANFunctions.writeStd(( 1536 + NodeId), ref this.CANDataOut, 8);
                        Status = (int)Result.InProcess;
                        this.State = Condition.SingleResponse;
                        break;

                    case Condition.SingleResponse:
                        // 1408 is 0x580, the server-to-client SDO base. A return of 1 is treated
                        // as a received frame and -1 as a failure; any other value keeps the loop
                        // polling.
                        Response = CANFunctions.readStd((1408 + NodeId), ref this.CANDataIn, ref DataSize, 16777215);
                        // A reply counts only if bytes 1-3 echo the requested index and subindex.
                        // A non-matching frame before the timeout leaves the state unchanged and
                        // polls again.
                        if ((1 == Response & CANDataOut[1] == CANDataIn[1] & CANDataOut[2] == CANDataIn[2] & CANDataOut[3] == CANDataIn[3]))
                        {
                            // DataSize holds the received frame length at this point, so with an
                            // 8-byte frame any Data shorter than 4 is rejected.
                            if ((DataSize - 4 > Data.Length))
                            {
                                Status = (int)Result.ErrorCondition;
                                this.State = Condition.EndSequence;
                            }
                            else
                            {
                                this.State = Condition.SingleData;
                            }
                        }
                        else if (Timeout_Done)
                        {
                            // Timeout is tested before the error return, so a -1 arriving after
                            // expiry is reported as RequestTimeout.
                            Status = (int)Result.RequestTimeout;
                            this.State = Condition.EndSequence;
                        }
                        else if ((-1 == Response & CANDataOut[1] == CANDataIn[1] & CANDataOut[2] == CANDataIn[2] & CANDataOut[3] == CANDataIn[3]))
                        {
                            Status = (int)Result.ErrorCondition;
                            this.State = Condition.EndSequence;

                        }
                        break;

                    case Condition.SingleData:
                        // Masking with 224 (0xE0) isolates the command specifier; 0x40 is the
                        // initiate-upload response.
                        if (((CANDataIn[0] & 224) == 64))
                        {
                            // Bit 1 is the expedited flag, meaning the value sits in bytes 4-7 of
                            // this same frame.
                            if (((CANDataIn[0] & 2) != 0))
                            {
                                // Bit 0 says the size is given: bits 2-3 then hold n, the count of
                                // unused bytes out of 4.
                                if (((CANDataIn[0] & 1) != 0))
                                {
                                    // Subtracting 4 maps n onto the labels: n=1 gives 0 (3 bytes),
                                    // n=2 gives 4 (2 bytes), n=3 gives 8 (1 byte), and n=0 gives
                                    // -4, which lands in default. For example, command 0x4B: 0x4B
                                    // & 12 = 8, minus 4 = 4, so 2 bytes are copied.
                                    switch ((CANDataIn[0] & 12) - 4)
                                    {
                                        case 0: //3 Bytes Returned
                                            DataSize = 3;
                                            Array.ConstrainedCopy(CANDataIn, 4, Data, 0, 3);
                                            break;
                                        case 4:   //2 Bytes Returned
                                            DataSize = 2;
                                            Array.ConstrainedCopy(CANDataIn, 4, Data, 0, 2);
                                            break;
                                        case 8:   //1 Bytes Returned
                                            DataSize = 1;
                                            Data[0] = CANDataIn[4];
                                            break;
                                        default: //4 Bytes Returned - Default
                                            DataSize = 4;
                                            Array.ConstrainedCopy(CANDataIn, 4, Data, 0, 4);
                                            break;
                                    }
                                }
                                else
                                {  //Size Unknown
                                    DataSize = 4;
                                    Array.ConstrainedCopy(CANDataIn, 4, Data, 0, 4);
                                }

                                Status = (int)Result.OK_Single;
                                this.State = Condition.EndSequence;
                            }
                            else
                            {
                                {
                                    // Not expedited: the node sends the value in segments, so the
                                    // segment request loop begins.
                                    this.State = Condition.SegmentedInitialize;
                                }
                            }
                        }
                        else if (((CANDataIn[0] & 224) == 128)) // Command Specifier 0X80 = Abort
                        {
                            // For an abort, bytes 4-7 carry the abort code and are returned in
                            // Data with DataSize 4.
                            DataSize = 4;
                            Array.ConstrainedCopy(CANDataIn, 4, Data, 0, 4);
                            Status = (int)Result.AbortCondition;
                            this.State = Condition.EndSequence;
                        }
                        else
                        {
                            Status = (int)Result.ErrorCondition;
                            this.State = Condition.EndSequence;
                        }
                        break;

                    case Condition.SegmentedInitialize:
                        // From here DataSize counts payload bytes rather than frame length.
                        I = 0;
                        DataSize = 0;
                        this.State = Condition.SegmentedToggle;
                        ToggleBit = false;
                        Finished = false;
                        break;

                    case Condition.SegmentedToggle:
                        // 96 (0x60) is the upload-segment request; 112 (0x70) adds toggle bit
                        // 0x10, which starts clear and alternates each segment. Only byte 0 is
                        // rewritten; bytes 1-7 keep the earlier request's contents.
                        if (this.ToggleBit)
                            CANDataOut[0] = (Convert.ToByte(112));
                        else
                            CANDataOut[0] = (Convert.ToByte(96));
                        this.State = Condition.SegmentedRequest;
                        break;

                    case Condition.SegmentedRequest:
                        CANFunctions.writeStd((1536 + NodeId), ref this.CANDataOut, 8);
                        this.State = Condition.SegmentedResponse;
                        break;

                    case Condition.SegmentedResponse:
                        // The frame length goes to dlc rather than DataSize, because DataSize is
                        // accumulating payload.
                        Response = CANFunctions.readStd((1408 + NodeId), ref this.CANDataIn, ref this.dlc, 16777215);
                        if ((1 == Response))
                        {
                            // Counts whole frame lengths, so each 8-byte segment adds 8. A 20-byte
                            // Data accepts two segments (8, 16) and rejects the third (24).
                            LengthCheck = LengthCheck + this.dlc;
                            if ((LengthCheck > Data.Length))
                            {
                                Status = (int)Result.ErrorCondition;
                                this.State = Condition.EndSequence;
                            }
                            else
                            {
                                this.State = Condition.SegmentedBuildArray;
                            }
                        }
                        else if (this.Timeout_Done)
                        {
                            Status = (int)Result.RequestTimeout;
                            this.State = Condition.EndSequence;
                        }
                        else if ((-1 == Response))
                        {
                            Status = (int)Result.ErrorCondition;
                            this.State = Condition.EndSequence;
                           
                        }
                        break;

                    case Condition.SegmentedBuildArray:
                        if (((CANDataIn[0] & 224) == 128)) // Command Specifier 0X80 = Abort
                        {
                            Status = (int)Result.AbortCondition;
                            this.State = Condition.EndSequence;
                        }
                        else if (((CANDataIn[0] & 1) != 0))
                        {
                            // Bit 0 marks the last segment. Mask 14 (0x0E) keeps n in bits 1-3, so
                            // the label is 2n and 7 - n bytes are copied from byte 1. For example
                            // 0x1B: 0x1B & 14 = 10, n = 5, so 2 bytes. The toggle bit 0x10 falls
                            // outside the mask.
                            switch ((CANDataIn[0] & 14))
                            {
                                case 0:
                                    DataSize = DataSize + 7;
                                    Array.ConstrainedCopy(CANDataIn, 1, Data, I, 7);
                                    break;
                                case 2:
                                    DataSize = DataSize + 6;
                                    Array.ConstrainedCopy(CANDataIn, 1, Data, I, 6);
                                    break;
                                case 4:
                                    DataSize = DataSize + 5;
                                    Array.ConstrainedCopy(CANDataIn, 1, Data, I, 5);
                                    break;
                                case 6:
                                    DataSize = DataSize + 4;
                                    Array.ConstrainedCopy(CANDataIn, 1, Data, I, 4);
                                    break;
                                case 8:
                                    DataSize = DataSize + 3;
                                    Array.ConstrainedCopy(CANDataIn, 1, Data, I, 3);
                                    break;
                                case 10:
                                    DataSize = DataSize + 2;
                                    Array.ConstrainedCopy(CANDataIn, 1, Data, I, 2);
                                    break;
                                case 12:
                                    DataSize = DataSize + 1;
                                    Data[I] = CANDataIn[1];
                                    break;
                            }

                            // Any final segment ends the read with OK_Segmented, including a label
                            // outside these cases, which copies nothing.
                            Status = (int)Result.OK_Segmented;
                            this.State = Condition.EndSequence;
                        }
                        else
                        {
                            // A non-final segment always carries 7 bytes, stored at offset I.
                            // Flipping ToggleBit and returning to SegmentedToggle requests the
                            // next segment.
                            DataSize = DataSize + 7;
                            Array.ConstrainedCopy(CANDataIn, 1, Data, I, 7);
                            I = I + 7;
                            ToggleBit = !this.ToggleBit;
                            this.State = Condition.SegmentedToggle;
                        }
                        break;                        

                    #endregion

                    case Condition.EndSequence:
                        break;
                }
            }
            }
            finally
            {
                // Runs on the same thread that called WaitOne, as Mutex ownership requires.
                this.mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Same upload, addressed to the node stored in CANFunctions.NodeID.
        /// </summary>
        public void SDORead(ref CANInterfaceFunctions CANFunctions, int Index, int SubIndex, int timeout, ref int DataSize, ref byte[] Data, ref int Status)
        {
            this.SDORead(ref CANFunctions, CANFunctions.NodeID, Index, SubIndex, timeout, ref DataSize, ref Data, ref Status);
        }




        #endregion " READ SDO "
        #region " IDisposable Support "

        // IDisposable
        protected virtual void Dispose(bool disposing)
        {
            // Only the Mutex is released; later calls do nothing more because disposedValue stays
            // true.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    mut.Dispose();
                }
            }
            this.disposedValue = true;
        }

        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(ByVal disposing As Boolean) above.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

namespace AlmeTro.CanCommunication.CANOpen
{
    /// <summary>
    /// Downloads one value per SDOWrite call: expedited for up to 4 bytes, segmented above that.
    /// FTU exposes the progress of the last segmented transfer.
    /// </summary>
    public class WRITESDO : IDisposable
    {

        #region "  Write SDO "

        //Write SDO
        public enum Condition
        {
            Initialize = 0,
            SingleRequest = 1,
            SingleResponse = 2,
            SingleData = 3,
            SegmentedRequest = 10,
            SegmentedResponse = 11,
            SegmentedData = 12,
            SegmentedBuildArray = 13,
            SegmentedReqPacket = 14,
            SegmentedRecPacket = 15,
            SegmentedChkPacket = 16,
            SegmentedToggle = 17,
            EndSequence = 20
        }

        /// <summary>
        /// Same code scheme as READSDO.Result but with no abort code. An abort reply fails the
        /// specifier checks below and surfaces as IncorrectResponse.
        /// </summary>
        public enum Result
        {
            OK_Segmented = (2),
            OK_Single = (1),
            InProcess = (0),
            NodeOutofRange = -1,
            IndexOutofRange = -2,
            SubIndexOutofRange = -3,
            RequestTimeout = -4,
            ErrorCondition = -5,
            IncorrectResponse = -6
        }
        private Condition State = new Condition();
        private Result Status = new Result();
        private bool ToggleBit;
        private bool Finished;
        /// <summary>
        /// Offset of the next unsent byte in Data; it overshoots DataSize after the last segment.
        /// </summary>
        private int I;
        private byte[] CANDataOut = new byte[9];
        private byte[] CANDataIn = new byte[9];
        private int CANDatasize;
        private int dlc;
        private int dlc1;
        private int flag;
        private long time;
        private int Response;
        private bool Timeout_Done;
        private DelayOnTimer CommTimeout = new DelayOnTimer();
        private int idw;
        private int LengthCheck;
        /// <summary>
        /// Progress counters read by FTU; only the segmented path sets or clears them.
        /// </summary>
        private int BytesWritten = 0;
        private int DataSizeTotal = 0;
        private System.Threading.Mutex mut = new System.Threading.Mutex(false);
        private bool disposedValue; // To detect redundant calls

        /// <summary>
        /// Sends DataSize bytes from Data to Index/SubIndex and blocks until the node confirms or
        /// the transfer fails. Status is the ref parameter, which hides the field.
        /// </summary>
        public void SDOWrite(ref CANInterfaceFunctions CANFunctions, int NodeId, int Index, int SubIndex, int timeout, int DataSize, ref byte[] Data, ref int Status)
        {
            // Validation returns before locking; for example SubIndex 256 yields -3.
            if (NodeId < 0 | NodeId > 127)
            {
                Status = (int)Result.NodeOutofRange;
                return;
            }
            else if (Index < 0 | Index > 65535)
            {
                Status = (int)Result.IndexOutofRange;
                return;
            }
            else if (SubIndex < 0 | SubIndex > 255)
            {
                Status = (int)Result.SubIndexOutofRange;
                return;
            }



            this.mut.WaitOne();
            try
            {
            this.CommTimeout.TIMER(false, timeout, ref this.Timeout_Done);
            this.State = Condition.Initialize;
            while (!(this.State == Condition.EndSequence))
            {

                // The timer is enabled in every reply-wait state, including the acknowledgement
                // after each segment.
                this.CommTimeout.TIMER((State == Condition.SingleResponse | State == Condition.SegmentedResponse | State == Condition.SegmentedRecPacket), timeout, ref this.Timeout_Done);

                switch (this.State)
                {
                    #region "  Initialize Packet "
                    case Condition.Initialize:  //Initize single byte packet
                        ToggleBit = false;
                        I = 0;
                        // Expedited specifier is 35 (0x23) plus n = 4 - DataSize in bits 2-3; for
                        // example DataSize 2 gives 35 + 8 = 43 (0x2B). A DataSize of zero or less
                        // falls to default 35, and a negative one makes the copy throw.
                        if (DataSize <= 4)
                        {
                            switch (DataSize - 1)
                            {
                                case 0:    //One data byte
                                    CANDataOut[0] = (Convert.ToByte(47));
                                    break;
                                case 1:   //Two data bytes
                                    CANDataOut[0] = (Convert.ToByte(43));
                                    break;
                                case 2:   //Three data bytes
                                    CANDataOut[0] = (Convert.ToByte(39));
                                    break;
                                default:    //Four data bytes (testcondition = 3)
                                    CANDataOut[0] = (Convert.ToByte(35));
                                    break;
                            }
                            CANDataOut[1] = (Convert.ToByte(Index % 256));
                            CANDataOut[2] = (Convert.ToByte(Index / 256));
                            CANDataOut[3] = (Convert.ToByte(SubIndex));
                            // Places the DataSize payload bytes at frame bytes 4-7.
                            Array.ConstrainedCopy(Data, 0, CANDataOut, 4, DataSize);
                            this.State = Condition.SingleRequest;
                        }
                        else
                        {
                            BytesWritten = 0;
                            // 33 (0x21) is initiate download with size given. Bytes 4-7 carry
                            // DataSize from BitConverter, which uses host byte order
                            // (little-endian on common platforms).
                            CANDataOut[0] = 33;
                            CANDataOut[1] = (Convert.ToByte(Index % 256));
                            CANDataOut[2] = (Convert.ToByte(Index / 256));
                            CANDataOut[3] = (Convert.ToByte(SubIndex));
                            Array.ConstrainedCopy(BitConverter.GetBytes(DataSize), 0, CANDataOut, 4, 4);
                            State = Condition.SegmentedRequest;
                        }
                        break;

                    case Condition.SingleRequest:
                        Status = (int)Result.InProcess;
                        // 1536 is 0x600, the client-to-server SDO base.
                        CANFunctions.writeStd((1536 + NodeId), ref this.CANDataOut, 8);
                        this.State = Condition.SingleResponse;
                        break;

                    case Condition.SingleResponse:
                        Response = CANFunctions.readStd((1408 + NodeId), ref this.CANDataIn, ref CANDatasize, 16777215);
                        if ((1 == Response))
                        {
                            if ((DataSize > Data.Length))
                            {
                                Status = (int)Result.ErrorCondition;
                                this.State = Condition.EndSequence;
                            }
                            else
                                this.State = Condition.SingleData;
                        }
                        else if (this.Timeout_Done)
                        {
                            Status = (int)Result.RequestTimeout;
                            this.State = Condition.EndSequence;
                        }
                        else if ((-1 == Response))
                        {
                            Status = (int)Result.ErrorCondition;
                            this.State = Condition.EndSequence;
                        }
                        break;

                    case Condition.SingleData:
                        // Accepts only 0x60, the initiate-download response, echoing the requested
                        // index and subindex; anything else, including an abort frame, is
                        // IncorrectResponse.
                        if (((CANDataIn[0] & 224) != 96) | (CANDataIn[1] != Index % 256) | (CANDataIn[2] != Index / 256) | (CANDataIn[3] != SubIndex))
                        {
                            Status = (int)Result.IncorrectResponse;
                            this.State = Condition.EndSequence;
                        }
                        else
                        {
                            Status = (int)Result.OK_Single;
                            this.State = Condition.EndSequence;
                        }
                        break;

                    case Condition.SegmentedRequest:
                        // Clears progress so FTU reports 0 while the initiate handshake runs.
                        BytesWritten = 0;
                        DataSizeTotal = 0;
                        Status = (int)Result.InProcess;
                        CANFunctions.writeStd((1536 + NodeId), ref this.CANDataOut, 8);
                        this.State = Condition.SegmentedResponse;
                        break;

                    case Condition.SegmentedResponse:
                        Response = CANFunctions.readStd((1408 + NodeId), ref this.CANDataIn, ref this.CANDatasize, 16777215);
                        if ((1 == Response))
                            this.State = Condition.SegmentedData;
                        else if (this.Timeout_Done)
                        {
                            Status = (int)Result.RequestTimeout;
                            this.State = Condition.EndSequence;
                        }
                        else if ((-1 == Response))
                        {
                            Status = (int)Result.ErrorCondition;
                            this.State = Condition.EndSequence;
                        }
                        break;

                    case Condition.SegmentedData:
                        if (((CANDataIn[0] & 224) != 96) | (CANDataIn[1] != Index % 256) | (CANDataIn[2] != Index / 256) | (CANDataIn[3] != SubIndex))
                        {
                            Status = (int)Result.IncorrectResponse;
                            this.State = Condition.EndSequence;
                        }
                        else
                        {
                            this.State = Condition.SegmentedBuildArray;
                            Finished = false;
                        }
                        break;

                    case Condition.SegmentedBuildArray:
                        // Takes the final-segment branch when 7 or fewer bytes remain. After I +=
                        // 7, I - DataSize equals n, the unused bytes, placed in bits 1-3 beside
                        // the last-segment bit 0, with 16 added for the toggle. For example
                        // DataSize 10: the first segment sends 7 (I = 7), the next copies 3, I =
                        // 14, n = 4, so byte 0 is 1 + 8 = 9, or 25 with the toggle set, as it is
                        // by then.
                        if ((I + 8 > DataSize))
                        {
                            Finished = true;
                            Array.ConstrainedCopy(Data, I, CANDataOut, 1, DataSize - I);
                            I = I + 7;
                            if (ToggleBit)
                                CANDataOut[0] = (Convert.ToByte(17 + 2 * (I - DataSize)));
                            else
                                CANDataOut[0] = (Convert.ToByte(1 + 2 * (I - DataSize)));
                        }
                        else
                        {
                            // Full segment: 7 bytes from offset I, with byte 0 carrying only the
                            // toggle bit.
                            if (ToggleBit)
                                CANDataOut[0] = (Convert.ToByte(16));
                            else
                                CANDataOut[0] = (Convert.ToByte(0));
                            Array.ConstrainedCopy(Data, I, CANDataOut, 1, 7);
                            I = I + 7;
                        }
                        State = Condition.SegmentedReqPacket;
                        break;

                    case Condition.SegmentedReqPacket:
                        // Unlike the other sends, this writeStd result is checked, and false ends
                        // the transfer with ErrorCondition.
                        if ((CANFunctions.writeStd((1536 + NodeId), ref this.CANDataOut, 8)))
                            this.State = Condition.SegmentedRecPacket;
                        else
                        {
                            Status = (int)Result.ErrorCondition;
                            this.State = Condition.EndSequence;
                        }
                        break;

                    case Condition.SegmentedRecPacket:
                        // Waits for the node's acknowledgement of the segment just sent.
                        this.Response = CANFunctions.readStd((1408 + NodeId), ref this.CANDataIn, ref this.dlc, 16777215);
                        if ((1 == Response))
                        {
                            if(LengthCheck > Data.Length)
                            {
                                Status = (int)Result.ErrorCondition;
                                this.State = Condition.EndSequence;
                            }
                            else
                            {
                                State = Condition.SegmentedChkPacket;
                            }
                            

                        }
                        else if (Timeout_Done)
                        {
                            Status = (int)Result.RequestTimeout;
                            this.State = Condition.EndSequence;
                        }
                        else if ((-1 == Response))
                        {
                            Status = (int)Result.ErrorCondition;
                            this.State = Condition.EndSequence;
                        }
                        break;

                    case Condition.SegmentedChkPacket:
                        // Requires 32 (0x20), the download-segment response, whose toggle bit 0x10
                        // must match the bit just sent; the XOR is true on any mismatch.
                        if (((CANDataIn[0] & 224) != 32))
                        {
                            Status = (int)Result.IncorrectResponse;
                            this.State = Condition.EndSequence;
                        }
                        else if (((CANDataIn[0] & 16) != 0 ^ ToggleBit))
                        {
                            Status = (int)Result.IncorrectResponse;
                            this.State = Condition.EndSequence;
                        }
                        else
                        {
                            this.State = Condition.SegmentedToggle;
                        }
                        break;

                    case Condition.SegmentedToggle:
                        DataSizeTotal = DataSize;
                        BytesWritten = Math.Min(I, DataSize);
                        // Flipped after each acknowledged segment so the next segment alternates.
                        ToggleBit = !ToggleBit;
                        if (Finished)
                        {
                            Status = (int)Result.OK_Segmented;
                            this.State = Condition.EndSequence;
                        }
                        else
                        {
                            this.State = Condition.SegmentedBuildArray;
                        }
                        break;

                    case Condition.EndSequence:
                        break;
                    #endregion
                }
            }
            }
            finally
            {
                this.mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Same download, addressed to CANFunctions.NodeID.
        /// </summary>
        public void SDOWrite(ref CANInterfaceFunctions CANFunctions, int Index, int SubIndex, int timeout, int DataSize, ref byte[] Data, ref int Status)
        {
            this.SDOWrite(ref CANFunctions, CANFunctions.NodeID, Index, SubIndex, timeout, DataSize, ref Data, ref Status);
        }

        /// <summary>
        /// Returns the percent of the last segmented download acknowledged so far; for example 7 of
        /// 10 bytes gives 70. Decimal division avoids integer truncation before Convert.ToInt32
        /// rounds, and the zero test avoids dividing by zero. It reads the counters without taking
        /// mut.
        /// </summary>
        public int FTU()
        {
            if ((this.DataSizeTotal > 0))
                return Convert.ToInt32(100 * (Convert.ToDecimal(this.BytesWritten) / Convert.ToDecimal(this.DataSizeTotal)));
            else
                return 0;
        }

        #endregion " Write SDO "

        #region " IDisposable Support "

        // IDisposable
        protected virtual void Dispose(bool disposing)
        {
            // Disposes the Mutex once; later calls only set disposedValue again.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    mut.Dispose();
                }
            }
            this.disposedValue = true;
        }

        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(ByVal disposing As Boolean) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
