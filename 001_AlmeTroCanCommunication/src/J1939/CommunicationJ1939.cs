/*
 * Runs J1939 exchanges as polled state machines that loop inside a single call until a result code
 * is set. ProprietaryWriteJ1939 packs a function code, a three-byte SPN and four data bytes into
 * one frame on PGN 0xEF00, then waits for the unit's acknowledgement within a caller-given
 * timeout. Read listens for a transport-protocol announcement (BAM or RTS) or a single frame,
 * drives the CTS handshake, collects data packets and reassembles them. Write does the reverse,
 * choosing single frame, BAM or RTS/CTS by data length and destination. Read and Write count state
 * changes in Change and treat an unchanged count as a stall that feeds a timeout, and each
 * instance holds a Mutex so concurrent calls on it run one after another.
 */
using System;
using System.Threading;
using AlmeTro.CanCommunication;

namespace AlmeTro.CanCommunication.J1939
{

  /// <summary>
  /// Sends one proprietary write request and blocks until an acknowledgement arrives, a read error
  /// occurs or the timeout elapses. The outcome is returned through Status as a Result value.
  /// </summary>
  public class ProprietaryWriteJ1939 : IDisposable
  {

    /// <summary>
    /// Held for the whole of Write, so calls on one instance from several threads run in turn. A
    /// Mutex must be released by the thread that acquired it.
    /// </summary>
    Mutex mut;

    #region VARIABLES
    /// <summary>
    /// Limits how long Write waits in the Response state; the preset comes from the caller's
    /// timeout argument.
    /// </summary>
    private DelayOnTimer CommTimeout;
    private bool disposedValue; // To detect redundant calls
    #endregion

    #region PUBLIC ENUMS
    public enum FunctionExtended : byte
    {
      Request = 0x0,     // 0.-	Request
      WriteRAM = 0x1,     // 1.-	Write RAM
      WriteEEPROM = 0x2,    // 2.-	Write EEPROM
      AckSuccess = 0x3,     // 3.-	Acknowledged (Success)
      AckFailure = 0x4,     // 4.-	Acknowledged (Failure)
      AckFailureLimit = 0x5,     // 5.-	Acknowledged (Failure 2 Limit exceeded. Attempt to write a limit that are outside the established range.)
      AckFailureSENT = 0x7    // 7.-	Ack Failure SENT module in use by different ECU/application
    }
    /// <summary>
    /// Steps of the Write loop. Reaching EndSequence ends the loop, so every branch that finishes
    /// sets it together with a Status.
    /// </summary>
    public enum Condition
    {
      Initialize = 0,
      SendRequest = 1,
      Response = 2,
      Read = 3,
      EndSequence = 20
    }
    /// <summary>
    /// Values written to Status: one is success, zero means the loop is still running, and negative
    /// values are failures.
    /// </summary>
    public enum Result
    {
      OK = 1,
      InProcess = 0,
      FailureSPN = -1,
      FailureData = -2,
      RequestTimeout = -3,
      FailureUnknownResponse = -4,
      ErrorCondition = -5,
      ErrorSENTModule = -6
    }
    #endregion

    public ProprietaryWriteJ1939()
    {
      mut = new Mutex(false);
      CommTimeout = new DelayOnTimer();
    }

    /// <summary>
    /// Runs Initialize, SendRequest and Response in that order on the calling thread. Data must
    /// hold at least four bytes or ConstrainedCopy throws ArgumentException, and only its first
    /// four bytes are sent. The SPN goes out little-endian in three bytes, so bits above 23 are
    /// dropped; for SPN 0x012345 the frame starts Type, 0x45, 0x23, 0x01.
    /// </summary>
    public void Write(ref CANInterfaceFunctions CANFunctions, uint SPN, byte[] Data, int timeout, ref int Status, FunctionExtended Type)
    {

      mut.WaitOne();
      try
      {

      byte[] Buffer = new byte[9];
      int BuffCount = 0;
      int RcvResult;
      Condition ConditionState;
      bool DONE = false;

      // Starts with the timer input low, so the timeout is counted only while the loop sits in
      // Response.
      CommTimeout.TIMER(false, timeout, ref DONE);

      ConditionState = Condition.Initialize;

      while (ConditionState != Condition.EndSequence)
      {
        // The timer input is true only in Response, so building and sending the frame do not use
        // up the timeout.
        CommTimeout.TIMER(ConditionState == Condition.Response, timeout, ref DONE);
        switch (ConditionState)
        {
          case Condition.Initialize:
            Status = (int)Result.InProcess;
            Buffer[0] = (byte)Type;                          // Request function (Extended SPN)
            Buffer[1] = Convert.ToByte(SPN & 0xFF);            // LSB of Extended SPN
            Buffer[2] = Convert.ToByte((SPN & 0xFF00) >> 8);       // Middle byte of Extended SPN
            Buffer[3] = Convert.ToByte((SPN & 0xFF0000) >> 16);     // MSB of Extended SPN
            Array.ConstrainedCopy(Data, 0, Buffer, 4, 4);             // Data To be sent
            ConditionState = Condition.SendRequest;
            break;

          case Condition.SendRequest:
            // 0xEF00 is the J1939 Proprietary A PGN. Eight bytes are sent, although Buffer holds
            // nine.
            CANFunctions.writeExt(Functions.CreateIdOutgoing(0xEF00, CANFunctions), ref Buffer, 8);

            ConditionState = Condition.Response;
            break;

          case Condition.Response:
            // Polls for an incoming Proprietary A frame. A result of 1 means a frame was placed in
            // Buffer, -1 ends the exchange unless the timer is already done, and any other value
            // keeps the loop in Response.
            RcvResult = CANFunctions.readExt(Functions.CreateIdIncoming(0xEF00, CANFunctions), ref Buffer, ref BuffCount, 0xFFFFFF);

            if (RcvResult == 1)
            {
              // The first byte of the reply carries the function code. Only AckSuccess leads to
              // OK; every other code ends the sequence with a failure Status.
              switch ((FunctionExtended)Buffer[0])
              {
                case FunctionExtended.AckSuccess:
                  ConditionState = Condition.Read;
                  break;
                case FunctionExtended.AckFailure:
                  Status = (int)Result.RequestTimeout;
                  ConditionState = Condition.EndSequence;
                  break;
                case FunctionExtended.AckFailureLimit:
                  Status = (int)Result.RequestTimeout;
                  ConditionState = Condition.EndSequence;
                  break;
                case FunctionExtended.AckFailureSENT:
                  Status = (int)Result.ErrorSENTModule;
                  ConditionState = Condition.EndSequence;
                  break;
                default:
                  Status = (int)Result.FailureUnknownResponse;
                  ConditionState = Condition.EndSequence;
                  break;
              }

            }
            else
            {
              // The timeout is checked before the -1 error, so a read error after expiry is
              // reported as RequestTimeout.
              if (DONE)
              {
                Status = (int)Result.RequestTimeout;
                ConditionState = Condition.EndSequence;

              }
              else if (RcvResult == -1)
              {
                Status = (int)Result.ErrorCondition;
                ConditionState = Condition.EndSequence;

              }

            }
            break;

          // Reached only after AckSuccess. It sets OK, and the loop ends on its next condition
          // check.
          case Condition.Read:
            Status = (int)Result.OK;
            ConditionState = Condition.EndSequence;
            break;

          case Condition.EndSequence:
            break;
        }
      }

      }
      finally
      {
        mut.ReleaseMutex();
      }

    }

    /// <summary>
    /// Sends Data as an EEPROM write request through Write, blocking and reporting through Status
    /// the same way.
    /// </summary>
    public void WriteEEPROM(ref CANInterfaceFunctions CANFunctions, uint SPN, byte[] Data, int timeout, ref int Element, ref int Status)
    {

      Write(ref CANFunctions, SPN, Data, timeout, ref Status, FunctionExtended.WriteEEPROM);

    }

    /// <summary>
    /// Sends Data as a RAM write request through Write, blocking and reporting through Status the
    /// same way.
    /// </summary>
    public void WriteRAM(ref CANInterfaceFunctions CANFunctions, uint SPN, byte[] Data, int timeout, ref int Element, ref int Status)
    {

      Write(ref CANFunctions, SPN, Data, timeout, ref Status, FunctionExtended.WriteRAM);

    }



    #region IDisposable Support

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes the mutex only when called from Dispose, and only on the first call. disposedValue
    /// is set in every case, so later calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          mut.Dispose();
        }
      }
      disposedValue = true;
    }
    #endregion

  }

  /// <summary>
  /// Receives one J1939 message per call, either a single frame or a transport-protocol transfer.
  /// The bytes are returned in Data and their count in DataSize. All progress lives in fields, so
  /// an instance serves one reception at a time, which the mutex enforces.
  /// </summary>
  public class Read : IDisposable
  {

    Mutex mut;

    State controlState;
    byte[] SData = new byte[9];
    int SDataSize;
    int DTCount;
    /// <summary>
    /// Holds received data-transfer packets, up to 256 rows of eight bytes, until DataTransfer
    /// joins them into Data.
    /// </summary>
    byte[,] DTPackets = new byte[256, 8];
    int TotalNumPackets;
    int MaxSend;
    int PacketCount;
    int SendPackets;
    int TotalNumBytes;
    /// <summary>
    /// Change is incremented on every state transition, and ChangeMem keeps its value from the
    /// previous pass. Equal values mean nothing moved, which enables the 1500 ms stall timer U_TON.
    /// </summary>
    int Change;
    int ChangeMem;
    DelayOnTimer U_TON = new DelayOnTimer();
    bool Stalled;

    private bool disposedValue; // To detect redundant calls

    public Read()
    {
      mut = new Mutex(false);
    }

    public enum State
    {
      Initialize = 0,
      Monitor = 1,
      BAM = 2,
      RTS = 3,
      SendCTS = 4,
      SingleFrame = 6,
      EndSequence = 20,
      Abort = 30,
      AbortMessage = 35,
      EndState = 40
    }
    /// <summary>
    /// Positive values name the path that succeeded, zero keeps the Receive loop running, and
    /// negative values are failures.
    /// </summary>
    public enum Result
    {
      OK_BAM = 3,
      OK_RTS = 2,
      OK_Single = 1,
      InProcess = 0,
      timeoutBAM = -6,
      timeoutRTS = -7,
      timeoutMonitor = -8,
      receivedAbort = -9,
      packetCountError = -10
    }


    /// <summary>
    /// Setting ChangeMem to Change - 1 makes the first pass of Receive count as progress, so the
    /// stall timer does not start on entry.
    /// </summary>
    private void ResetVars()
    {
      controlState = State.Initialize;
      bool done = false;
      U_TON.TIMER(false, 1500, ref done);
      Stalled = false;
      ChangeMem = Change - 1;

      Array.Clear(DTPackets, 0, 255 * 7);
      Array.Clear(SData, 0, SData.Length);
      SDataSize = 0;
      DTCount = 0;
      TotalNumPackets = 0;
      MaxSend = 0;
      PacketCount = 0;
      SendPackets = 0;
      TotalNumBytes = 0;

    }


    public void Receive(ref CANInterfaceFunctions CANFunctions, ref int PGN, ref byte[] Data, ref int DataSize, ref int Status)
    {

      Receive(ref CANFunctions, ref PGN, CANFunctions.InternalJ1939Address, ref Data, ref DataSize, ref Status);

    }

    /// <summary>
    /// Each pass checks for a stall, runs one state and sleeps 10 ms. The loop ends once Status
    /// leaves InProcess. States that set a result inside the switch end the call at the bottom of
    /// that pass, while a timeout set before the switch still lets Abort or AbortMessage run in the
    /// same pass. Data must be non-null and large enough for the incoming message.
    /// </summary>
    public void Receive(ref CANInterfaceFunctions CANFunctions, ref int PGN, int DestinationAddress, ref byte[] Data, ref int DataSize, ref int Status)
    {

      bool done = false;
      int Abort = 0;
      int CTS_MaxPackets = 0;

      mut.WaitOne();
      try
      {

      ResetVars();

      Status = (int)Result.InProcess;
      while (Status == (int)Result.InProcess)
      {

        if (Change == ChangeMem)
        {
          Stalled = true;
        }
        else
        {
          Stalled = false;
        }
        ChangeMem = Change;

        // The stall timer runs only in Monitor, BAM and RTS, the states that wait on the bus, with
        // a 1500 ms preset.
        U_TON.TIMER(Stalled && (controlState == State.Monitor || controlState == State.BAM || controlState == State.RTS), 1500, ref done);
        if (done)
        {

          // An RTS timeout goes to AbortMessage, which sends an abort for PGN in the same pass.
          // BAM and Monitor timeouts go to Abort, which sends nothing.
          if (controlState == State.BAM)
          {
            Status = (int)Result.timeoutBAM;
            controlState = State.Abort;
            Change = Change + 1;

          }
          else if (controlState == State.RTS)
          {
            Status = (int)Result.timeoutRTS;
            controlState = State.AbortMessage;
            Change = Change + 1;

          }
          else if (controlState == State.Monitor)
          {
            Status = (int)Result.timeoutMonitor;
            controlState = State.Abort;
            Change = Change + 1;

          }

        }

        switch (controlState)
        {

          case State.Initialize:
            Status = (int)Result.InProcess;
            PacketCount = 0;
            controlState = State.Monitor;
            Change = Change + 1;
            break;

          // Checks the bus in a fixed order: BAM, RTS, abort, then a single frame addressed to
          // DestinationAddress. Only the first match on a pass is taken. Data and the packet
          // buffer are cleared on every Monitor pass.
          case State.Monitor:
            Array.Clear(DTPackets, 0, 255 * 7);
            Array.Clear(Data, 0, Data.Length);
            DTCount = 0;
            if (Functions.Receive_TPCM_BAM(PGN, CANFunctions, ref TotalNumBytes, ref TotalNumPackets))
            {
              controlState = State.BAM;
              Change = Change + 1;
              SendPackets = 1;

            }
            else if (Functions.Receive_TPCM_RTS(PGN, CANFunctions, ref TotalNumBytes, ref TotalNumPackets, ref CTS_MaxPackets))
            {
              // An RTS maximum of 255 is turned into a window of one packet per CTS. Any other
              // value is used as the window unchanged, so 4 gives MaxSend 4.
              if (CTS_MaxPackets == 255)
              {
                MaxSend = 1;
              }
              else
              {
                MaxSend = CTS_MaxPackets;
              }
              controlState = State.SendCTS;
              Change = Change + 1;

            }
            else if (Functions.Receive_TPCM_Abort(PGN, CANFunctions, ref Abort))
            {
              Status = (int)Result.receivedAbort;
              controlState = State.Abort;
              Change = Change + 1;

            }
            else if (Functions.SingleFrame(PGN, CANFunctions, DestinationAddress, ref SData, ref SDataSize))
            {
              controlState = State.SingleFrame;
              Change = Change + 1;

            }
            break;


          // Requests the smaller of MaxSend and the packets still missing, starting at the next
          // packet number. With 10 packets in total, 8 received and MaxSend 4, the CTS asks for 2
          // packets starting at packet 9.
          case State.SendCTS:
            int RtsRemainingPackets = TotalNumPackets - PacketCount;
            if (MaxSend > RtsRemainingPackets)
            {
              SendPackets = RtsRemainingPackets;
            }
            else
            {
              SendPackets = MaxSend;
            }

            // Send CTS
            Functions.SendCTS(PGN, CANFunctions, SendPackets, PacketCount + 1);
            controlState = State.RTS;
            Change = Change + 1;
            break;

          // Waits for the packets numbered PacketRestart through Packets. Once DT_Receive reports
          // them, DTCount is added to PacketCount, and the next CTS, the reassembly or a count
          // error follows.
          case State.RTS:
            int PacketRestart = PacketCount + 1;
            int Packets = PacketCount + SendPackets;

            if (Functions.DT_Receive(CANFunctions, PacketRestart, ref Packets, ref DTPackets, DestinationAddress, ref DTCount) == true)
            {
              Change = Change + 1;
              PacketCount = PacketCount + DTCount;
              DTCount = 0;

              // The whole message has arrived. DataTransfer joins the packets into Data, and
              // EndSequence sends the end-of-message acknowledgement on the next pass before
              // OK_RTS is set.
              if (TotalNumPackets == PacketCount)
              {
                Functions.DataTransfer(TotalNumBytes, 1, ref PacketCount, DTPackets, ref Data);
                controlState = State.EndSequence;
                DataSize = TotalNumBytes;
                Change = Change + 1;

              }
              else if (TotalNumPackets < PacketCount)
              {
                Status = (int)Result.packetCountError;
                controlState = State.Abort;
                Change = Change + 1;

              }
              else
              {
                controlState = State.SendCTS;
                Change = Change + 1;

              }
            }
            break;

          // A broadcast has no CTS, so SendPackets stays 1 and each DT_Receive call waits for
          // exactly the next packet. Only the stall timer ends a broadcast whose packets stop
          // arriving.
          case State.BAM:
            int BamPacketRestart = PacketCount + 1;
            int BamPackets = PacketCount + SendPackets;

            if (Functions.DT_Receive(CANFunctions, BamPacketRestart, ref BamPackets, ref DTPackets, DestinationAddress, ref DTCount) == true)
            {
              Change = Change + 1;
              PacketCount = PacketCount + DTCount;
              DTCount = 0;

              if (TotalNumPackets == PacketCount)
              {
                Functions.DataTransfer(TotalNumBytes, 1, ref PacketCount, DTPackets, ref Data);
                controlState = State.EndState;
                Change = Change + 1;
                Status = (int)Result.OK_BAM;
                DataSize = TotalNumBytes;

              }
              else if (TotalNumPackets < PacketCount)
              {
                Status = (int)Result.packetCountError;
                controlState = State.Abort;
                Change = Change + 1;

              }
            }
            break;

          // Data must be at least SDataSize long, or ConstrainedCopy throws ArgumentException.
          case State.SingleFrame:
            Array.ConstrainedCopy(SData, 0, Data, 0, SDataSize);
            DataSize = SDataSize;
            Status = (int)Result.OK_Single;
            controlState = State.EndState;
            Change = Change + 1;
            break;


          case State.EndSequence:
            Functions.Send_EndOfMessage(TotalNumBytes, CANFunctions, PacketCount, PGN);
            Status = (int)Result.OK_RTS;
            controlState = State.EndState;
            Change = Change + 1;
            break;

          case State.Abort:
            controlState = State.Initialize;
            Change = Change + 1;
            break;

          case State.AbortMessage:
            controlState = State.Initialize;
            Functions.SendAbort(CANFunctions, PGN);
            Change = Change + 1;
            break;

          case State.EndState:
            controlState = State.Initialize;
            Status = (int)Result.InProcess;
            Change = Change + 1;
            break;

        }

        // The 10 ms pause sets the polling rate, so the 1500 ms stall timeout spans roughly 150
        // passes without a transition.
        Thread.Sleep(10);
      }

      }
      finally
      {
        mut.ReleaseMutex();
      }

    }



    #region IDisposable Support

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes the mutex only when called from Dispose, and only on the first call; later calls do
    /// nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          mut.Dispose();
        }
      }
      disposedValue = true;
    }
    #endregion

  }

  /// <summary>
  /// Sends one J1939 message per call and blocks until it completes or fails, reporting through
  /// Status. Messages of up to eight bytes go as a single frame. Longer ones go by BAM when
  /// DestinationAddress is 255, otherwise by the RTS/CTS handshake.
  /// </summary>
  public class Write : IDisposable
  {

    Mutex mut;

    State controlState;
    int Change;
    int Change_Mem;
    DelayOnTimer U_TON = new DelayOnTimer();
    /// <summary>
    /// CTS_MaxPackets and CTS_NextPacket come from the latest CTS received. PacketCount is the
    /// number of the next packet to send, and ByteCount is the number of bytes already sent.
    /// </summary>
    int CTS_MaxPackets;
    int CTS_NextPacket;
    int PacketCount;
    int ByteCount;
    int PacketSendCount;
    byte NmbPackets;
    /// <summary>
    /// Enforces a 50 ms delay before each broadcast data packet; B_Ton_Done is its output.
    /// </summary>
    DelayOnTimer B_TON = new DelayOnTimer();
    bool B_Ton_Done;

    private bool disposedValue; // To detect redundant calls

    #region PUBLIC ENUMS
    public enum State
    {
      Initialize = 0,
      Send_BAMorRTS = 1,
      BAM = 2,
      CTS = 3,
      BAM_DT = 4,
      CTS_DT = 5,
      EndOfMessage = 6,
      SingleFrame = 11,
      Abort = 30,
      AbortMessage = 35,
      EndState = 40
    }
    /// <summary>
    /// Positive values name the path that succeeded, zero keeps the Send loop running, and negative
    /// values are failures.
    /// </summary>
    public enum Result
    {
      OK_BAM = 3,
      OK_CTS = 2,
      OK_Single = 1,
      InProcess = 0,
      timeoutCTS = -6,
      timeoutEndOfMessage = -7,
      receivedAbort = -9,
      packetCountError = -10
    }
    #endregion

    public Write()
    {
      mut = new Mutex(false);
    }

    private void ResetVars()
    {
      controlState = State.Initialize;
      bool Done = false;
      U_TON.TIMER(false, 1250, ref Done);
      B_TON.TIMER(false, 50, ref B_Ton_Done);
      Change_Mem = Change_Mem - 1;

      CTS_MaxPackets = 0;
      CTS_NextPacket = 0;
      PacketCount = 0;
      ByteCount = 0;
      PacketSendCount = 0;
      NmbPackets = 0;
    }

    public void Send(ref CANInterfaceFunctions CANFunctions, ref int PGN, byte[] Data, ref int Status)
    {

      Send(ref CANFunctions, ref PGN, CANFunctions.InternalJ1939Address, Data, ref Status);

    }

    /// <summary>
    /// Each pass checks for a stall and runs one state, with no pause between passes. The loop ends
    /// as soon as Status leaves InProcess. Data must be non-null.
    /// </summary>
    public void Send(ref CANInterfaceFunctions CANFunctions, ref int PGN, int DestinationAddress, byte[] Data, ref int Status)
    {

      mut.WaitOne();
      try
      {

      bool done = false;
      int Abort = 0;
      int RcvEndByte = 0;
      int RcvEndPacket = 0;

      ResetVars();

      Status = (int)Result.InProcess;
      while (Status == (int)Result.InProcess)
      {

        bool Stalled;
        if (Change == Change_Mem)
        {
          Stalled = true;
        }
        else
        {
          Stalled = false;
        }
        Change_Mem = Change;

        // Only CTS and EndOfMessage wait on the receiver, so only they can time out, after 1250 ms
        // without a transition. Both timeouts reach AbortMessage in the same pass, which sends an
        // abort before the call returns.
        U_TON.TIMER(Stalled && (controlState == State.CTS || controlState == State.EndOfMessage), 1250, ref done);
        if (done)
        {
          if (controlState == State.CTS)
          {
            Status = (int)Result.timeoutCTS;
            controlState = State.AbortMessage;
            Change = Change + 1;

          }
          else if (controlState == State.EndOfMessage)
          {
            Status = (int)Result.timeoutEndOfMessage;
            controlState = State.AbortMessage;
            Change = Change + 1;

          }
        }

        // The enable is true only in BAM and false during the BAM_DT pass, so each broadcast
        // packet waits on a newly enabled 50 ms delay.
        B_TON.TIMER(controlState == State.BAM, 50, ref B_Ton_Done);

        switch (controlState)
        {

          case State.Initialize:
            Status = (int)Result.InProcess;
            controlState = State.Send_BAMorRTS;
            Change = Change + 1;
            break;

          case State.Send_BAMorRTS:

            // NmbPackets is the data length divided into seven-byte packets, rounded up: 20 bytes
            // give remainder 6 and 3 packets, and 14 bytes give remainder 0 and 2 packets. The
            // checked casts throw OverflowException above 255 packets, which means more than 1785
            // bytes.
            byte Remainder = checked((byte)(Data.Length % 7));
            PacketCount = 1;
            ByteCount = 0;

            if (Remainder == 0)
            {
              NmbPackets = checked((byte)Math.Round(Math.Truncate(Convert.ToDouble(Data.Length) / 7)));
            }
            else
            {
              NmbPackets = checked((byte)Math.Round(Math.Truncate(Convert.ToDouble(Data.Length) / 7 + 1)));
            }

            // Length is tested after the packet count, so single frames also pass through that
            // computation. 255 is the J1939 global address, so such messages are broadcast.
            if (Data.Length <= 8)
            {
              controlState = State.SingleFrame;
              Change = Change + 1;

            }
            else if (DestinationAddress == 255)
            {
              Functions.SendBAM(PGN, CANFunctions, Data.Length, NmbPackets);
              controlState = State.BAM;
              Change = Change + 1;

            }
            else
            {
              // The RTS allows up to 255 packets per CTS; the receiver's CTS then sets the window
              // actually used.
              Functions.SendRTS(PGN, CANFunctions, Data.Length, NmbPackets, 255);
              controlState = State.CTS;
              Change = Change + 1;

            }
            break;

          // A CTS is accepted only when it asks for the packet that is due next. A CTS beyond
          // NmbPackets or for any other packet sets packetCountError, and the call returns on that
          // pass.
          case State.CTS:
            if (Functions.Receive_TPCM_CTS(PGN, CANFunctions, ref CTS_MaxPackets, ref CTS_NextPacket))
            {
              if (CTS_NextPacket > NmbPackets)
              {
                Status = (int)Result.packetCountError;
                controlState = State.AbortMessage;
                Change = Change + 1;

              }
              else if (CTS_NextPacket == PacketCount)
              {
                controlState = State.CTS_DT;
                Change = Change + 1;

              }
              else
              {
                Status = (int)Result.packetCountError;
                controlState = State.AbortMessage;
                Change = Change + 1;

              }

            }
            else if (Functions.Receive_TPCM_Abort(PGN, CANFunctions, ref Abort))
            {
              controlState = State.Abort;
              Status = (int)Result.receivedAbort;
              Change = Change + 1;

            }
            break;

          case State.CTS_DT:
            // Sends up to CTS_MaxPackets packets from the current position, advancing ByteCount,
            // PacketCount and PacketSendCount. It passes InternalJ1939Address, not
            // DestinationAddress.
            Functions.DT_Send(CANFunctions, Data, CTS_MaxPackets, ref ByteCount, ref PacketCount, ref PacketSendCount, CANFunctions.InternalJ1939Address);
            if (ByteCount >= Data.Length)
            {
              controlState = State.EndOfMessage;
              Change = Change + 1;
            }
            else
            {
              controlState = State.CTS;
              Change = Change + 1;
            }
            break;

          case State.BAM:
            if (B_Ton_Done)
            {
              controlState = State.BAM_DT;
              Change = Change + 1;
            }
            break;

          case State.BAM_DT:
            Functions.DT_Send(CANFunctions, Data, 1, ref ByteCount, ref PacketCount, ref PacketSendCount, CANFunctions.InternalJ1939Address);
            if (ByteCount >= Data.Length)
            {
              controlState = State.EndState;
              Status = (int)Result.OK_BAM;
              Change = Change + 1;
            }
            else
            {
              controlState = State.BAM;
              Change = Change + 1;
            }
            break;

          case State.EndOfMessage:
            if (Functions.Receive_TPCM_EndOfMessage(PGN, CANFunctions, ref RcvEndByte, ref RcvEndPacket))
            {
              // PacketCount already points one past the last packet sent, so the receiver's packet
              // count must equal PacketCount - 1, and its byte count must equal ByteCount.
              if (RcvEndByte == ByteCount && RcvEndPacket == (PacketCount - 1))
              {
                controlState = State.EndState;
                Status = (int)Result.OK_CTS;
                Change = Change + 1;

              }
              else
              {
                Status = (int)Result.packetCountError;
                controlState = State.AbortMessage;
                Change = Change + 1;
              }
            }
            break;

          case State.SingleFrame:
            // Sends the data as one frame of Data.Length bytes on PGN, with no handshake and no
            // acknowledgement.
            CANFunctions.writeExt(Functions.CreateIdOutgoing(PGN, CANFunctions), ref Data, Data.Length);
            controlState = State.EndState;
            Status = (int)Result.OK_Single;
            Change = Change + 1;
            break;

          case State.Abort:
            controlState = State.Initialize;
            Change = Change + 1;
            break;

          case State.AbortMessage:
            controlState = State.Initialize;
            Functions.SendAbort(CANFunctions, PGN);
            Change = Change + 1;
            break;

          case State.EndState:
            controlState = State.Initialize;
            Status = (int)Result.InProcess;
            Change = Change + 1;
            break;

        }

      }

      }
      finally
      {
        mut.ReleaseMutex();
      }

    }



    #region IDisposable Support

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes the mutex only when called from Dispose, and only on the first call; later calls do
    /// nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          mut.Dispose();
        }
      }
      disposedValue = true;
    }
    #endregion

  }

}
