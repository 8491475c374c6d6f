using System;
using System.Runtime.InteropServices;
namespace Peak.Can.Basic
{
  /// <summary>
  /// Represents a PCAN message
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
  public struct TPCANMsg
	{
    /// <summary>
    /// 11/28 bit Message Identifier (PCANBasic.MAX_STANDARD_ID / PCANBasic.MAX_EXTENDED_ID)
    /// </summary>
    public UInt32 ID;
    /// <summary>
    /// Type of the message (PCANBasic.MESSAGE_TYPE_* )
    /// </summary>
    [MarshalAs(UnmanagedType.U1)]
    public TPCANMessageType MSGTYPE;
    /// <summary>
    /// Data length Code of the message (0..8)
    /// </summary>
    public byte LEN;
    /// <summary>
    /// Data of the message (DATA[0]..DATA[7])
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public byte[] DATA;
	}
  /// <summary>
  /// Represents a timestamp of a received PCAN message
	/// Total Microseconds = micros + (1000 * millis) + (0x100000000 * 1000 * millis_overflow)
  /// </summary>
	[StructLayout(LayoutKind.Sequential)]
  public struct TPCANTimestamp
	{
    /// <summary>
    /// Base-value: milliseconds: 0.. 2^32-1
    /// </summary>
    public UInt32 millis;
    /// <summary>
    /// Roll-arounds of millis
    /// </summary>
    public UInt16 millis_overflow;
    /// <summary>
    /// Microseconds: 0..999
    /// </summary>
    public UInt16 micros;
	}
	/// <summary>
	/// Represents the type or status of a PCAN message
	/// </summary>
  [Flags]
  public enum TPCANMessageType : byte
	{
    /// <summary>
    /// The PCAN message is a CAN Standard Frame (11-bit identifier)
    /// </summary>
    PCAN_MESSAGE_STANDARD = 0x00,
    /// <summary>
    /// The PCAN message is a CAN Remote-Transfer-Request Frame (11-bit identifier)
	  /// </summary>
    PCAN_MESSAGE_RTR = 0x01,
    /// <summary>
    /// The PCAN message is a CAN Extended Frame (29-bit identifier)
    /// </summary>
    PCAN_MESSAGE_EXTENDED = 0x02,
    /// <summary>
    /// The PCAN message represents a PCAN status message
    /// </summary>
    PCAN_MESSAGE_STATUS = 0x80
	}
	/// <summary>
  /// Represents the type of a PCAN device
	/// </summary>
  public enum TPCANType : byte
	{
    /// <summary>
    /// PCAN-ISA 82C200
    /// </summary>
    PCAN_TYPE_ISA = 0x01,
    /// <summary>
    /// PCAN-ISA SJA1000
    /// </summary>
    PCAN_TYPE_ISA_SJA = 0x09,
    /// <summary>
    /// PHYTEC ISA
    /// </summary>
    PCAN_TYPE_ISA_PHYTEC = 0x04,
    /// <summary>
    /// PCAN-Dongle 82C200
    /// </summary>
    PCAN_TYPE_DNG = 0x02,
    /// <summary>
    /// PCAN-Dongle EPP 82C200
    /// </summary>
    PCAN_TYPE_DNG_EPP = 0x03,
    /// <summary>
    /// PCAN-Dongle SJA1000
    /// </summary>
    PCAN_TYPE_DNG_SJA = 0x05,
    /// <summary>
    /// PCAN-Dongle EPP SJA1000
    /// </summary>
    PCAN_TYPE_DNG_SJA_EPP = 0x06
	}

	/// <summary>
  /// Represents a Hardware type
	/// </summary>
  public enum TPCANDevice : byte
	{
    /// <summary>
    /// Undefined Device
    /// </summary>
    PCAN_NONE = 0x00,
    /// <summary>
    /// PCAN Virtual Device
    /// </summary>
    PCAN_PEAKCAN = 0x01,
    /// <summary>
    /// PCAN-ISA Device
    /// </summary>
    PCAN_ISA = 0x02,
    /// <summary>
    /// PCAN-Dongle (LPT) Device
    /// </summary>
    PCAN_DNG = 0x03,
    /// <summary>
    /// PCAN-PCI Device
    /// </summary>
    PCAN_PCI = 0x04,
    /// <summary>
    /// PCAN-USB Device
    /// </summary>
    PCAN_USB = 0x05,
    /// <summary>
    /// PCAN-PC-Card Device
    /// </summary>
    PCAN_PCC = 0x06
	}
	/// <summary>
  /// Represents a PCAN transmitting mode
	/// </summary>
  public enum TPCANMode : byte
	{
    /// <summary>
    /// PCAN Standard transmitting type (11-bit identifier)
    /// </summary>
    PCAN_MODE_STANDARD = 0x00,
    /// <summary>
    /// PCAN Extended transmitting type (29-bit identifier)
    /// </summary>
    PCAN_MODE_EXTENDED = 0x02
	}
  /// <summary>
  /// Result of a PCAN-Basic call
  /// </summary>
  public enum TPCANStatus : uint
  {
    /// <summary>
    /// No error
    /// </summary>
    PCAN_ERROR_OK = 0x00000
  }
  /// <summary>
  /// Baud rate codes (BTR0/BTR1 register values)
  /// </summary>
  public enum TPCANBaudrate : ushort
  {
    PCAN_BAUD_500K = 0x001C,
    PCAN_BAUD_250K = 0x011C,
    PCAN_BAUD_125K = 0x031C,
    PCAN_BAUD_100K = 0x432F,
    PCAN_BAUD_83K = 0x852B,
    PCAN_BAUD_50K = 0x472F,
    PCAN_BAUD_20K = 0x532F,
    PCAN_BAUD_10K = 0x672F
  }
  /// <summary>
  /// Calls into the PCAN-Basic driver (PCANBasic.dll) as this library uses it
  /// </summary>
  public class PCANBasic
  {
    /// <summary>
    /// Handle of the first PCAN-USB channel
    /// </summary>
    public const byte PCAN_USBBUS1 = 0x51;

    [DllImport("PCANBasic.dll", EntryPoint = "CAN_Initialize")]
    public static extern TPCANStatus Initialize(byte Channel, TPCANBaudrate Btr0Btr1, TPCANType HwType = 0, UInt32 IOPort = 0, UInt16 Interrupt = 0);

    [DllImport("PCANBasic.dll", EntryPoint = "CAN_Uninitialize")]
    public static extern TPCANStatus Uninitialize(byte Channel);

    [DllImport("PCANBasic.dll", EntryPoint = "CAN_Reset")]
    public static extern TPCANStatus Reset(byte Channel);

    [DllImport("PCANBasic.dll", EntryPoint = "CAN_Read")]
    public static extern TPCANStatus Read(byte Channel, ref TPCANMsg MessageBuffer, ref TPCANTimestamp TimestampBuffer);

    [DllImport("PCANBasic.dll", EntryPoint = "CAN_Write")]
    public static extern TPCANStatus Write(byte Channel, ref TPCANMsg MessageBuffer);
  }
}
