/*
 * Builds 29-bit J1939 identifiers and runs the transport protocol for data longer than one frame:
 * connection-management frames go on PGN 60416 and numbered data frames on PGN 60160. Incoming IDs
 * take the ECU as source and this node's internal address as destination, and outgoing IDs the
 * reverse, so each Send helper pairs with a Receive helper for the same peer. Reads use mask
 * 0xFFFFFF, the low 24 bits that hold PDU format, PDU specific and source address. DT_Receive
 * gathers data frames into a table that DataTransfer flattens, while DT_Send slices a byte array
 * into frames and advances the caller's counters.
 */
using System;

namespace AlmeTro.CanCommunication.J1939
{
    static class Functions
    {

        /// <summary>
        /// Control codes written to and matched in byte 0 of a connection-management frame.
        /// </summary>
        public enum TP_
        {
            CM_RTS = 0x10,
            CM_CTS = 0x11,
            CM_EndOfMsgACK = 0x13,
            CM_BAM = 0x20,
            Conn_Abort = 0xFF
        }

        public static Int32 CreateIdIncoming( Int32 PGN, CANInterfaceFunctions CANFunctions)
        {
            return CreateIdIncoming(PGN, CANFunctions.InternalJ1939Address, CANFunctions);
        }

        /// <summary>
        /// Priority bits stay zero. The PDU format byte is (PGN &gt;&gt; 8) &amp; 0xFF; at 239 or
        /// below the ID is PF &lt;&lt; 16 plus the destination in bits 8-15 plus the ECU address,
        /// and the PGN's low byte is not used. Above 239 the whole PGN is shifted up 8 with no
        /// destination. E.g. PGN 60416 (0xEC00) gives 0xEC0000 + (destination &lt;&lt; 8) + source.
        /// </summary>
        public static Int32 CreateIdIncoming( Int32 PGN, Int32 DestinationAddress, CANInterfaceFunctions CANFunctions)
        {
            Int32[] UserString = new Int32[11];
            Array.Clear(UserString, 0, 10);

            UserString[1] = CANFunctions.ecuAddress;
            UserString[3] = PGN << 8;
            UserString[4] = PGN >> 8;
            UserString[5] = UserString[4] & 0xFF;
            UserString[6] = UserString[5] << 16;
            UserString[7] = DestinationAddress;
            UserString[8] = UserString[7] << 8;
            if( UserString[5] <= 239 )
                return (UserString[6] + UserString[8] + UserString[1]);
            else
                return (UserString[3] + UserString[1]);

        }

        /// <summary>
        /// With no destination given, frames go to the ECU address.
        /// </summary>
        public static Int32 CreateIdOutgoing(Int32 PGN, CANInterfaceFunctions CANFunctions)
        {
            return CreateIdOutgoing(PGN, (Int32)CANFunctions.ecuAddress, CANFunctions);
        }

        /// <summary>
        /// Same layout as CreateIdIncoming, but with the internal address as source and 0x18000000
        /// added, which sets priority 6; the destination is cut to its low byte. E.g. PGN 0xEF00 to
        /// 0x00 from 0x80 gives 0x18EF0080.
        /// </summary>
        public static Int32 CreateIdOutgoing( Int32 PGN, Int32 DestinationAddress, CANInterfaceFunctions CANFunctions)
        {
            Int32[] UserString = new Int32[11];
            Array.Clear(UserString, 0, 10);

            UserString[1] = CANFunctions.InternalJ1939Address;
            UserString[3] = PGN << 8;
            UserString[4] = PGN >> 8;
            UserString[5] = UserString[4] & 0xFF;
            UserString[6] = UserString[5] << 16;
            UserString[7] = (Byte)DestinationAddress;
            UserString[8] = UserString[7] << 8;
            UserString[9] = 0x18000000;
            if( UserString[5] <= 239 )
                return (UserString[9] + UserString[6] + UserString[8] + CANFunctions.InternalJ1939Address);
            else
                return (UserString[9] + UserString[3] + CANFunctions.InternalJ1939Address);
        }

        /// <summary>
        /// True only when readExt returns 1 for this PGN from the ECU to DestinationAddress; the
        /// data and its length land in SData and DataSize.
        /// </summary>
        public static Boolean SingleFrame(Int32 PGN, CANInterfaceFunctions CANFunctions, Int32 DestinationAddress, ref Byte[] SData,  ref Int32 DataSize)
        {

            if ( 1 == CANFunctions.readExt(CreateIdIncoming(PGN, DestinationAddress, CANFunctions), ref SData, ref DataSize, 0xFFFFFF))
                return true;

            return false;
        }

        /// <summary>
        /// Byte 0 of a data frame is its sequence number and also the row it is stored in. It must
        /// lie in DTStart..DTEnd and inside the table, which needs 8 columns since bytes 1-7 go to
        /// columns 1-7. DTCount counts accepted frames, not distinct numbers, so with DTStart 1 and
        /// DTEnd 5 the call returns true on the fifth accepted frame.
        /// </summary>
        public static Boolean DT_Receive( CANInterfaceFunctions CANFunctions, Int32 DTStart, ref Int32 DTEnd, ref Byte[,] DTPackets, Int32 DestinationAddress, ref Int32 DTCount)
        {

            Int32 Data1Size = 0;
            Int32 sent = 0;
            Byte[] SData = new Byte[9];

            if( 1 == CANFunctions.readExt(CreateIdIncoming( 60160, DestinationAddress, CANFunctions), ref SData, ref Data1Size, 0xFFFFFF))
            {
                if( (SData[0] >= DTStart) && (SData[0] <= DTEnd) && (SData[0] < DTPackets.GetLength(0)) && (DTPackets.GetLength(1) > 7) )
                {
                    sent = SData[0];
                    DTCount++;
                    for(Int32 j = 1; j <= 7; j++)
                    {
                        DTPackets[sent, j] = SData[j];
                    }

                    if (DTCount >= (DTEnd - DTStart + 1))
                        return true;

                    return false;
                }
                return false;
            }
            return false;

        }

        /// <summary>
        /// Copies columns 1-7 of each row in turn, so row DTStart fills Data[0..6] and the next row
        /// fills Data[7..13]. Copying stops at the table's end, at Data's end, or when the count
        /// reaches MaxBytes, and the method always returns true.
        /// </summary>
        public static Boolean DataTransfer(Int32 MaxBytes, Int32 DTStart, ref Int32 DTEnd, Byte[,] DTPackets, ref Byte[] Data)
        {

            int Count = 0;
            for (int i = DTStart; i <= (DTEnd) && i < DTPackets.GetLength(0); i++)
            {
                for (int j = 1; j <= 7 && j < DTPackets.GetLength(1); j++)
                {
                    if (Count >= Data.Length)
                        break;
                    Data[Count] = DTPackets[i, j];
                    if (Count >= MaxBytes)
                        break;
                    Count++;
                }
                if (Count >= MaxBytes)
                    break;
            }

            return true;

        }

        /// <summary>
        /// Each frame carries PacketCount in byte 0 and the next seven bytes or fewer from
        /// ByteCount. All three counters are ref, so a call after the next CTS resumes where this
        /// one stopped.
        /// </summary>
        public static Boolean DT_Send( CANInterfaceFunctions CANFunctions, Byte[] Data, Int32 NumPackets, ref Int32 ByteCount, ref Int32 PacketCount, ref Int32 PacketSendCount, Int32 DestinationAddress)
        {


            for (Int32 i = 1; i <= NumPackets; i++)
            {
                Byte[] Packet = new Byte[8];

                int DestCount;
                // E.g. 17 bytes with ByteCount 14 copies 3 bytes and pads bytes 4-7 with 0xFF.
                if (Data.Length - ByteCount < 7)
                    DestCount = Data.Length - ByteCount;
                else
                    DestCount = 7;
                Array.ConstrainedCopy(Data, ByteCount, Packet, 1, DestCount);

                if (DestCount < 7)
                    for (int y = DestCount + 1; y <= 7; y++)
                    {
                        Packet[y] = 0xFF;
                    }
                Packet[0] = (Byte)PacketCount;
                CANFunctions.writeExt(CreateIdOutgoing(60160, CANFunctions), ref Packet, 8);
                ByteCount += DestCount;
                PacketCount++;
                PacketSendCount++;
            }

            return true;
        }

        /// <summary>
        /// Reads an RTS frame from the ECU for this PGN: the size is bytes 1-2 low byte first
        /// (0x2C, 0x01 gives 300), byte 3 is the packet count and byte 4 the most packets per CTS.
        /// </summary>
        public static Boolean Receive_TPCM_RTS(Int32 PGN, CANInterfaceFunctions CANFunctions, ref Int32 TotalMessageSize, ref Int32 TotalNumPackets, ref Int32 MaxNumPackets)
        {
            Byte[] SData = new Byte[9];
            Int32 Size = 0;
            Int32[] UserString = new Int32[3];
            if( 1 == CANFunctions.readTPCM( CreateIdIncoming(60416, CANFunctions), PGN, (Int32)TP_.CM_RTS, ref SData, ref Size, 0xFFFFFF))
            {
                UserString[0] = SData[1];
                UserString[1] = SData[2];
                TotalMessageSize = (UserString[1] << 8 | UserString[0]);
                TotalNumPackets = SData[3];
                MaxNumPackets = SData[4];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Byte 1 is how many packets the peer will take next and byte 2 the first sequence number
        /// it wants, matching DT_Send's NumPackets and PacketCount.
        /// </summary>
        public static Boolean Receive_TPCM_CTS(Int32 PGN, CANInterfaceFunctions CANFunctions, ref Int32 NumPackets, ref Int32 NextPacket)
        {
            Byte[] SData = new Byte[9];
            Int32 Size = 0;
            Int32[] UserString = new Int32[3];
            if (1 == CANFunctions.readTPCM(CreateIdIncoming(60416, CANFunctions), PGN, (Int32)TP_.CM_CTS, ref SData, ref Size, 0xFFFFFF))
            {
                NumPackets = SData[1];
                NextPacket = SData[2];
                return true;
            }
            return false;
        }

        public static Boolean Receive_TPCM_EndOfMessage(Int32 PGN, CANInterfaceFunctions CANFunctions, ref Int32 TotalMessageSize, ref Int32 TotalNumPackets)
        {
            Byte[] SData = new Byte[9];
            Int32 Size = 0;
            Int32[] UserString = new Int32[3];
            if (1 == CANFunctions.readTPCM(CreateIdIncoming(60416, CANFunctions), PGN, (Int32)TP_.CM_EndOfMsgACK, ref SData, ref Size, 0xFFFFFF))
            {
                UserString[0] = SData[1];
                UserString[1] = SData[2];
                TotalMessageSize = (UserString[1] << 8 | UserString[0]);
                TotalNumPackets = SData[3];
                return true;
            }
            return false;
        }

        public static Boolean Receive_TPCM_Abort( Int32 PGN, CANInterfaceFunctions CANFunctions, ref Int32 AbortReason)
        {
            Byte[] SData = new Byte[9];
            Int32 Size = 0;
            Int32[] UserString = new Int32[3];
            if( 1 == CANFunctions.readTPCM( CreateIdIncoming(60416, CANFunctions), PGN, (Int32)TP_.Conn_Abort, ref SData, ref Size, 0xFFFFFF))
            {
                AbortReason = SData[1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Broadcast announcements are matched with destination 0xFF rather than the internal
        /// address.
        /// </summary>
        public static Boolean Receive_TPCM_BAM( Int32 PGN, CANInterfaceFunctions CANFunctions, ref Int32 TotalMessageSize, ref Int32 TotalNumPackets)
        {
            Byte[] SData = new Byte[9];
            Int32 Size = 0;
            Int32[] UserString = new Int32[3];
            if( 1 == CANFunctions.readTPCM( CreateIdIncoming(60416, 0xFF, CANFunctions), PGN, (Int32)TP_.CM_BAM, ref SData, ref Size, 0xFFFFFF))
            {
                UserString[0] = SData[1];
                UserString[1] = SData[2];
                TotalMessageSize = (UserString[1] << 8 | UserString[0]);
                TotalNumPackets = SData[3];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Bytes 1-2 carry the size low byte first, byte 3 the packet count and byte 4 the per-CTS
        /// limit; TP_CM adds the PGN and sends the frame to the ECU. The Send helpers return true
        /// without checking the write.
        /// </summary>
        public static Boolean SendRTS( Int32 PGN, CANInterfaceFunctions CANFunctions, Int32 TotalNumBytes, Byte TotalNumPackets, Byte MaxNumPackets)
        {

            Byte[] Control = new Byte[6];
            Control[0] = (Byte)TP_.CM_RTS;
            Control[1] = (Byte)(TotalNumBytes & 0x00ff);
            Control[2] = (Byte)((TotalNumBytes & 0xff00) >> 8);
            Control[3] = TotalNumPackets;
            Control[4] = MaxNumPackets;
            TP_CM(PGN, Control, CANFunctions.ecuAddress, CANFunctions);
            return true;
        }

        public static Boolean SendCTS( Int32 PGN, CANInterfaceFunctions CANFunctions, Int32 SendPackets, Int32 PacketCount)
        {

            Byte[] Control = new Byte[6];
            Control[0] = (Byte)TP_.CM_CTS;
            Control[1] = (Byte)SendPackets;
            Control[2] = (Byte)PacketCount;
            Control[3] = 0xff;
            Control[4] = 0xff;
            TP_CM(PGN, Control, CANFunctions.ecuAddress, CANFunctions);
            return true;
        }

        public static Boolean Send_EndOfMessage( Int32 ByteCount, CANInterfaceFunctions CANFunctions, Int32 PacketCount, Int32 PGN)
        {
            Byte[] Control = new Byte[6];
            Control[0] = (Byte)TP_.CM_EndOfMsgACK;
            Control[1] = (Byte)(ByteCount & 0xFF);
            Control[2] = (Byte)(ByteCount >> 8);
            Control[3] = (Byte)PacketCount;
            Control[4] = 0xFF;
            TP_CM(PGN, Control, CANFunctions.ecuAddress, CANFunctions);
            return true;
        }

        /// <summary>
        /// Byte 1 carries 0x03 and bytes 2-4 are filled with 0xFF.
        /// </summary>
        public static Boolean SendAbort( CANInterfaceFunctions CANFunctions, int PGN)
        {
            Byte[] Control = new Byte[6];
            Control[0] = (Byte)TP_.Conn_Abort;
            Control[1] = 0x03;
            Control[2] = 0xFF;
            Control[3] = 0xFF;
            Control[4] = 0xFF;
            TP_CM(PGN, Control, CANFunctions.ecuAddress, CANFunctions);
            return true;
        }

        /// <summary>
        /// Sent to 0xFF so that every node receives it.
        /// </summary>
        public static Boolean SendBAM( Int32 PGN, CANInterfaceFunctions CANFunctions, Int32 TotalNumBytes, Byte TotalNumPackets)
        {

            Byte[] Control = new Byte[6];
            Control[0] = (Byte)TP_.CM_BAM;
            Control[1] = (Byte)(TotalNumBytes & 0xFF);
            Control[2] = (Byte)((TotalNumBytes & 0xFF00) >> 8);
            Control[3] = TotalNumPackets;
            Control[4] = 0xFF;
            TP_CM(PGN, Control, 0xFF, CANFunctions);

            return true;
        }

        /// <summary>
        /// Puts the PGN low byte first in bytes 5-7, e.g. 0xFECA as 0xCA, 0xFE, 0x00, then writes
        /// all 8 bytes on PGN 60416 to DestinationAddress.
        /// </summary>
        public static Boolean TP_CM( Int32 PGN, Byte[] Control, Int32 DestinationAddress, CANInterfaceFunctions CANFunctions)
        {

            Byte[] SData = new Byte[9];
            SData[0] = Control[0];
            SData[1] = Control[1];
            SData[2] = Control[2];
            SData[3] = Control[3];
            SData[4] = Control[4];
            SData[5] = (Byte)(PGN & 0xFF);
            SData[6] = (Byte)((PGN & 0xFF00) >> 8);
            SData[7] = (Byte)((PGN & 0xFF0000) >> 16);

            CANFunctions.writeExt(CreateIdOutgoing(60416, DestinationAddress, CANFunctions), ref SData, 8);

            return true;
        }

        /// <summary>
        /// Reads a request (PGN 59904) from the ECU to the internal address and rebuilds the
        /// requested PGN from bytes 0-2, low byte first; true only if it equals PGN.
        /// </summary>
        public static Boolean ReceiveRequest( Int32 PGN, CANInterfaceFunctions CANFunctions)
        {

            Byte[] SData = new Byte[9];
            Int32 Size = 0;
            UInt32[] UserByte = new UInt32[4];
            UInt32[] UserLong = new UInt32[5];
            if( 1 == CANFunctions.readExt( CreateIdIncoming(59904, CANFunctions.InternalJ1939Address, CANFunctions), ref SData, ref Size, 0xFFFFFF))
            {
                UserByte[1] = SData[0];
                UserByte[2] = SData[1];
                UserByte[3] = SData[2];
                UserLong[1] = UserByte[1];
                UserLong[2] = UserByte[2] << 8;
                UserLong[3] = UserByte[3] << 16;
                UserLong[4] = (UserLong[3] | UserLong[2] | UserLong[1]);
                if( (UInt32)PGN == UserLong[4])
                    return true;
                return false;
            }
            return false;

        }

    }
}
