/*
 * Sends commands to the device as 8-byte extended CAN frames and reads 16-bit feedback values
 * through proprietary J1939 reads. The transmit overloads shift each command to a 1-based bit
 * position, encode the resulting ulong as the payload, and build the identifier from the PGN and
 * the module's internal J1939 address. The read methods return 1 with the value filled in, or -1
 * leaving it unchanged.
 */
using System;
using System.ComponentModel.Composition;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Evdr0201a.Resources.Strings;

namespace AlmeTro.Modules.Evdr0201a.Device
{
  /// <summary>
  /// Sends commands to and reads live data from the Evdr0201a device
  /// </summary>
  public class OnlineData
  {
    /// <summary>
    /// Puts 6 in bits 26–28, the J1939 priority field of a 29-bit identifier, giving 0x18000000.
    /// </summary>
    private const int PDUFrame = ( 6 << 26 ); 

    public static void transmit(int PGN, decimal bit, ulong command, IModuleCommunicationInfo moduleCommunication)
    {
      byte[] TX_Data = new byte[9];
      byte[] Data = new byte[11];
      int[] ID = new int[4];
      Array.Clear(Data, 0, 10);
      Array.Clear(TX_Data, 0, 8);

      // bit is 1-based: bit 3 with command 1 gives 1 << 2 = 4, so the first payload byte is 0x04
      // on a little-endian machine.
      TX_Data = BitConverter.GetBytes(command << (int)(bit - 1));

      ID[1] = PGN;
      ID[2] = ID[1] << 8;
      // The PGN is shifted up 8 bits and ORed with the priority and the source address: PGN 0xFF10
      // with address 0x80 gives 0x18FF1080.
      int ID_28bit = PDUFrame | ID[2] | (int)moduleCommunication.InternalJ1939Address;

      moduleCommunication.writeExt(ID_28bit, ref TX_Data, 8);

    }

    public static void transmit(int PGN, decimal bit1, ulong command1, decimal bit2, ulong command2, IModuleCommunicationInfo moduleCommunication)
    {
      byte[] TX_Data = new byte[9];
      byte[] Data = new byte[11];
      int[] ID = new int[4];
      Array.Clear(Data, 0, 10);
      Array.Clear(TX_Data, 0, 8);

      ulong test1;
      ulong test2;
      ulong test3;

      test1 = command1 << (int)(bit1 - 1);
      test2 = command2 << (int)(bit2 - 1);
      // The addition combines the two fields only when they do not overlap; overlapping bits carry
      // into higher bits instead.
      test3 = test1 + test2;

      TX_Data = BitConverter.GetBytes(test3);

      ID[1] = PGN;
      ID[2] = ID[1] << 8;
      int ID_28bit = PDUFrame | ID[2] | (int)moduleCommunication.InternalJ1939Address;

      moduleCommunication.writeExt(ID_28bit, ref TX_Data, 8);

    }

    public static int FeedbackCurrentA(IModuleCommunicationInfo moduleCommunication, ref int value)
    {
      int status = 0;
      Byte[] response = new Byte[255];
      status = moduleCommunication.J1939ProprietaryRead(0x7F08A, ref response, 200, 4);
      if (status > 0)
      {
        // The first two response bytes are read as a signed 16-bit value, so 0xFFFF becomes -1;
        // ExternalInput reads the same bytes unsigned.
        value = BitConverter.ToInt16(response, 0);
        return 1;
      }
      else
      {
        return -1;
      }

    }

    public static int FeedbackCurrentB(IModuleCommunicationInfo moduleCommunication, ref int value)
    {
      int status = 0;
      Byte[] response = new Byte[255];
      status = moduleCommunication.J1939ProprietaryRead(0x7F08B, ref response, 200, 4);
      if (status > 0)
      {
        value = BitConverter.ToInt16(response, 0);
        return 1;
      }
      else
      {
        return -1;
      }

    }

    public static int ExternalInput(IModuleCommunicationInfo moduleCommunication, ref uint value)
    {
      int status = 0;
      Byte[] response = new Byte[255];
      status = moduleCommunication.J1939ProprietaryRead(0x7F089, ref response, 200, 4);
      if (status > 0)
      {
        value = BitConverter.ToUInt16(response, 0);
        return 1;
      }
      else
      {
        return -1;
      }
        
    }

  }//End class OnlineData
}//End namespace AlmeTro.Modules.Evdr0201a.Device
