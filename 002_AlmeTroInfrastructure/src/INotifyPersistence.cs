/*
 * Declares the communication contracts that modules import: IModbusCommunicationInfo for serial
 * Modbus and IModuleCommunicationInfo for CAN devices with CANopen and J1939 services. Both derive
 * from INotifyPropertyChanged, so their settings and status can be bound. Both carry
 * InheritedExport, so any class implementing either is exported through MEF without needing
 * attributes of its own.
 */
using System.ComponentModel.Composition;

using AlmeTro.Infrastructure.ProjectManagement;

namespace AlmeTro.Infrastructure
{
    #region Publish Communication Interfaces
    [InheritedExport]
    public interface IModbusCommunicationInfo : System.ComponentModel.INotifyPropertyChanged
    {
        string modbusStatus { get; set; }
        int Baud { get; set; }
        int Slaveid { get; set; }

        /// <summary>
        /// Get serial port list.
        /// </summary>
        string[] PortName { get; }
        string Device { get; set; }

        /// <summary>
        /// Open a serial device
        /// </summary>
        bool Open(string portName, int baudRate, int databits, System.IO.Ports.Parity parity, System.IO.Ports.StopBits stopBits);

        /// <summary>
        /// Close a serial device
        /// </summary>
        bool Close();

        /// <summary>
        /// Used to send FC16 command
        /// </summary>
        /// <param name="address"> Slave ID </param>
        /// <param name="start">In HYDRA, it starts from adress 40001</param>
        /// <param name="registers"> number of register to be sent</param>
        /// <param name="values">Values you can say it data to be send</param>
        /// <returns></returns>
        bool SendFc16(byte address, ushort start, ushort registers, ushort[] values);

        /// <summary>
        /// Modbus function 17 (report slave ID) addresses no registers, so only the slave address
        /// is passed.
        /// </summary>
        bool SendFc17(byte address);

        /// <summary>
        /// Takes the same parameters as SendFc16. Modbus function 3 reads holding registers, and
        /// values is an array, so an implementation can fill it in place.
        /// </summary>
        bool SendFc3(byte address, ushort start, ushort registers, ushort[] values);

        /// <summary>
        /// To read buffer
        /// </summary>
        bool ReadBuffer(ref string data);
    }

    [InheritedExport]
    public interface IModuleCommunicationInfo : System.ComponentModel.INotifyPropertyChanged
    {
        string[] SupportedDevices { get; }
        string Device { get; set; }
        byte J1939Address { get; set; }
        byte CanNodeId { get; set; }
        byte CoDeSysId { get; set; }
        int BaudRate { get; set; }
        int InternalJ1939Address { get; }
        bool Enable();
        void Disable();
        bool IsConnected();
        /// <summary>
        /// The buffer and its size are both ref, so the callee can replace the array and report how
        /// many bytes it holds.
        /// </summary>
        int readStd(int id, ref byte[] data, ref int dataSize, int mask);
        int readExt(int id, ref byte[] data, ref int dataSize, int mask);
        bool writeStd(int id, ref byte[] data, int dataSize);
        bool writeExt(int id, ref byte[] data, int dataSize);
        int PercentComplete();

        /// <summary>
        /// The overloads differ in whether nodeID and a timeout are given. Index and subindex
        /// select a CANopen object dictionary entry.
        /// </summary>
        int ReadSDO(byte nodeID, int index, int subindex, ref byte[] data, ref int dataSize);
        int ReadSDO(byte nodeID, int index, int subindex, int timeout, ref byte[] data, ref int dataSize);
        int ReadSDO(int index, int subindex, ref byte[] data, ref int dataSize);
        int WriteSDO(byte nodeID, int index, int subindex, byte[] data, int dataSize);
        int WriteSDO(byte nodeID, int index, int subindex, int timeout, byte[] data, int dataSize);
        int WriteSDO(int index, int subindex, byte[] data, int dataSize);
        int HeartbeatCheck(byte nodeID, bool enable);
        int NMTReset(byte newNodeID, byte oldNodeID);

        int CreateIdOutgoing(int pgn);
        int CreateIdIncoming(int pgn);
        int CreateIdIncoming(int pgn, int destinationAddress);
        int J1939Receive(int pgn, ref byte[] data, ref int dataSize);
        int J1939Receive(int pgn, int destinationAddress, ref byte[] data, ref int dataSize);
        int J1939Send(int pgn, byte[] data);
        int J1939ProprietaryRead(uint spn, ref byte[] data, int timeout, int element);
        /// <summary>
        /// In J1939, PGN 59904 is the Request message, used to ask another node to send the given
        /// PGN.
        /// </summary>
        int J1939Request59904(int pgn, ref byte[] data, byte da, int timeout, int mask);
        int J1939ProprietaryWriteRam(uint spn, byte[] data, int timeout, int element);

        /// <summary>
        /// A J1939 diagnostic trouble code packs an SPN and an FMI, and both are returned through
        /// ref parameters.
        /// </summary>
        void GetDtcInfo(byte[] data, ref uint spn, ref byte fmi);
    }
    #endregion
}
