/*
 * Each SendFc method builds a request frame whose last two bytes are left for the CRC, and hands
 * it to Transact. Send fills in the CRC, clears the port buffers and writes the frame. Transact
 * then reads the reply at a fixed size or at the size its byte count gives, and Check tests the
 * CRC and the function code. The port must first be opened through Open. Each step writes its
 * outcome to modbusStatus, and the last accepted reply is kept for ReadBuffer.
 */
using System;
using System.IO.Ports;

using AlmeTro.Infrastructure;
using DmcLib.Events;

namespace AlmeTro.CanCommunication
{
    /// <summary>
    /// Modbus RTU master over a serial port (function codes 3, 16 and 17), exported through IModbusCommunicationInfo.
    /// </summary>
    public class ModbusCommunicationFunctions : NotifyPropertyChanged, IModbusCommunicationInfo
    {
        /// <summary>
        /// Milliseconds, used as both ReadTimeout and WriteTimeout; a reply that stalls longer
        /// makes port.Read throw TimeoutException, which Transact turns into a read-error status
        /// and a failed result.
        /// </summary>
        private const int ResponseTimeout = 1000;

        private SerialPort port = new SerialPort();
        /// <summary>
        /// Requests always leave their outcome here; Open and Close do too, unless the port was
        /// already in the wanted state.
        /// </summary>
        private string _modbusStatus = string.Empty;
        private string _Device;
        private int _Baud = 57600;
        private int _Slaveid = 1;

        #region Properties
        public string modbusStatus
        {
            get { return _modbusStatus; }
            set { SetProperty(ref _modbusStatus, value, "modbusStatus"); }
        }

        public int Baud
        {
            get { return _Baud; }
            set { SetProperty(ref _Baud, value, "Baud"); }
        }

        public int Slaveid
        {
            get { return _Slaveid; }
            set { SetProperty(ref _Slaveid, value, "Slaveid"); }
        }

        public string[] PortName
        {
            // Read from the system on each get, so the list follows ports that appear or vanish.
            get { return SerialPort.GetPortNames(); }
        }

        public string Device
        {
            get { return _Device; }
            set { SetProperty(ref _Device, value, "Device"); }
        }
        #endregion

        #region Open Close
        public bool Open(string portName, int baudRate, int databits, Parity parity, StopBits stopBits)
        {
            // An already open port returns true without applying the new settings, so Close must
            // come first to change them.
            if (port.IsOpen)
                return true;

            port.PortName = portName;
            port.BaudRate = baudRate;
            port.DataBits = databits;
            port.Parity = parity;
            port.StopBits = stopBits;
            port.ReadTimeout = ResponseTimeout;
            port.WriteTimeout = ResponseTimeout;
            try
            {
                port.Open();
            }
            catch (Exception ex)
            {
                modbusStatus = "Error opening " + portName + ": " + ex.Message;
                return false;
            }
            modbusStatus = portName + " opened successfully";
            return true;
        }

        public bool Close()
        {
            // Closing an already closed port counts as success and leaves modbusStatus unchanged.
            if (!port.IsOpen)
                return true;
            try
            {
                port.Close();
            }
            catch (Exception ex)
            {
                modbusStatus = "Error closing " + port.PortName + ": " + ex.Message;
                return false;
            }
            modbusStatus = port.PortName + " closed successfully";
            return true;
        }
        #endregion

        #region Function codes
        // Write multiple registers: the values are sent high byte first.
        public bool SendFc16(byte address, ushort start, ushort registers, ushort[] values)
        {
            // Address, function, start (2), count (2), byte count, 2 bytes per register, CRC (2):
            // registers = 2 gives 9 + 4 = 13 bytes and a byte count of 4; values must hold at
            // least registers items.
            byte[] message = new byte[9 + 2 * registers];
            message[0] = address;
            message[1] = 16;
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(registers >> 8);
            message[5] = (byte)registers;
            message[6] = (byte)(registers * 2);
            for (int i = 0; i < registers; i++)
            {
                message[7 + 2 * i] = (byte)(values[i] >> 8);
                message[8 + 2 * i] = (byte)values[i];
            }
            // The reply echoes address, function, start and count, plus the CRC: 8 bytes.
            return Transact(message, new byte[8], "Write successful");
        }

        // Report slave id: the answer stays readable through ReadBuffer.
        public bool SendFc17(byte address)
        {
            // Address, function and two CRC slots; the reply length is not known in advance, so
            // the length-prefixed Transact overload is used.
            byte[] message = new byte[4];
            message[0] = address;
            message[1] = 17;
            byte[] response = Transact(message);
            return response != null;
        }

        // Read holding registers into values.
        public bool SendFc3(byte address, ushort start, ushort registers, ushort[] values)
        {
            byte[] message = new byte[8];
            message[0] = address;
            message[1] = 3;
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(registers >> 8);
            message[5] = (byte)registers;
            // Reply: address, function, byte count, 2 bytes per register and the CRC, so 5 + 2 *
            // registers bytes.
            byte[] response = new byte[5 + 2 * registers];
            if (!Transact(message, response, "Read successful"))
                return false;
            for (int i = 0; i < registers; i++)
                values[i] = (ushort)((response[3 + 2 * i] << 8) | response[4 + 2 * i]);
            return true;
        }

        /// <summary>
        /// Gives the last frame that passed Check, from any function code, as dash-joined hex pairs
        /// such as 01-11-02; returns false only before the first accepted reply.
        /// </summary>
        public bool ReadBuffer(ref string data)
        {
            if (lastResponse == null)
                return false;
            data = BitConverter.ToString(lastResponse);
            return true;
        }
        #endregion

        #region Frames
        private byte[] lastResponse;

        // Sends a request and reads a response of known length.
        private bool Transact(byte[] message, byte[] response, string success)
        {
            if (!Send(message))
                return false;
            try
            {
                // port.Read may return fewer bytes than asked, so it is repeated until the buffer
                // is full; a stall past ReadTimeout throws and is caught below.
                for (int read = 0; read < response.Length;)
                    read += port.Read(response, read, response.Length - read);
            }
            catch (Exception ex)
            {
                modbusStatus = "Error in read event: " + ex.Message;
                return false;
            }
            return Check(response, message[1], success);
        }

        // Sends a request and reads a response that starts with a byte count (function 17).
        private byte[] Transact(byte[] message)
        {
            if (!Send(message))
                return null;
            byte[] response;
            try
            {
                byte[] head = new byte[3];
                for (int read = 0; read < 3;)
                    read += port.Read(head, read, 3 - read);
                // head[2] is the slave's byte count: 4 data bytes give a frame of 3 + 4 + 2 = 9
                // bytes.
                response = new byte[5 + head[2]];
                Array.Copy(head, response, 3);
                for (int read = 3; read < response.Length;)
                    read += port.Read(response, read, response.Length - read);
            }
            catch (Exception ex)
            {
                modbusStatus = "Error in read event: " + ex.Message;
                return null;
            }
            return Check(response, message[1], "Slave id read") ? response : null;
        }

        private bool Send(byte[] message)
        {
            if (!port.IsOpen)
            {
                modbusStatus = "Serial port not open";
                return false;
            }
            // The CRC covers every byte before the last two and overwrites those two slots.
            byte[] crc = GetCRC(message, message.Length - 2);
            message[message.Length - 2] = crc[0];
            message[message.Length - 1] = crc[1];
            try
            {
                // Dropping leftover bytes keeps a late or partial earlier reply from being read as
                // the start of this one.
                port.DiscardInBuffer();
                port.DiscardOutBuffer();
                port.Write(message, 0, message.Length);
            }
            catch (Exception ex)
            {
                modbusStatus = "Error in write event: " + ex.Message;
                return false;
            }
            return true;
        }

        private bool Check(byte[] response, byte function, string success)
        {
            byte[] crc = GetCRC(response, response.Length - 2);
            // The CRC is tested first, so a corrupted frame is reported as a CRC error, whatever
            // its function byte says.
            if (crc[0] != response[response.Length - 2] || crc[1] != response[response.Length - 1])
            {
                modbusStatus = "CRC error";
                return false;
            }
            // A Modbus exception reply carries the function code with its high bit set and the
            // exception code in byte 2, which is the number shown.
            if (response[1] != function)
            {
                modbusStatus = "Exception response " + response[2];
                return false;
            }
            // Only a frame that passed both tests becomes lastResponse.
            lastResponse = response;
            modbusStatus = success;
            return true;
        }

        // CRC-16/Modbus of the first length bytes, low byte first.
        private static byte[] GetCRC(byte[] message, int length)
        {
            // Starts at 0xFFFF, shifts right and XORs the reflected polynomial 0xA001 whenever the
            // dropped bit is 1; the ASCII bytes of 123456789 give 0x4B37, returned as {0x37,
            // 0x4B}.
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= message[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return new byte[] { (byte)crc, (byte)(crc >> 8) };
        }
        #endregion
    }
}
