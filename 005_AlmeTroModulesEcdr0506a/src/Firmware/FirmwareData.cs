/*
 * Loads an Intel HEX firmware image and downloads it to the module in a fixed order: ReadFromFile
 * parses and checksum-checks the records, PrepareDownload runs a two-stage handshake,
 * DoDownloadStep is called repeatedly to send packets of contiguous data, and FinishDownload sends
 * a checksum byte and a closing command. PrepareDownload and DoDownloadStep return Unknown_Error
 * until the previous step has set its flag. Every module reply is polled with a timeout and
 * decoded the same way, mapping reported error codes to FirmwareResult values. The record list,
 * read position and running byte sum are shared across these calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DmcLib.Logging;
using AlmeTro.Infrastructure;

namespace AlmeTro.Modules.Ecdr0506a.Firmware
{
    public class FirmwareData : DmcObject
    {
        /// <summary>
        /// Each wait for a module reply polls readExt every 10 ms and gives up once this many
        /// milliseconds have passed since that wait began.
        /// </summary>
        private const int TIMEOUT = 1000; // ms

        /// <summary>
        /// Upper 16 address bits from the latest extended linear address record; ParseDataRecordHex
        /// adds it to every record parsed after that, so record order in the file decides each
        /// address.
        /// </summary>
        private uint addressHi;
        private IModuleCommunicationInfo _ModuleCommunication;
        /// <summary>
        /// Data records only, in file order; DoDownloadStep walks it from _CurrentPtr.
        /// </summary>
        List<DataRecord> _FirmwareData = new List<DataRecord>();
        bool _FileLoaded = false;
        bool _DownloadPrepared = false;
        /// <summary>
        /// Running 32-bit sum of every data byte sent; only its low byte is used, in
        /// FinishDownload.
        /// </summary>
        uint _Checksum;
        /// <summary>
        /// Index of the next record to send; PrepareDownload resets it to 0.
        /// </summary>
        int _CurrentPtr;

        public FirmwareData(IModuleCommunicationInfo moduleCommunication)
        {
            _ModuleCommunication = moduleCommunication;
        }

        public bool ReadFromFile(string fileName)
        {
            Log.Trace("Reading firmware file {0}", fileName);
            using (StreamReader reader = new StreamReader(fileName))
            {
                string fileText = reader.ReadToEnd();
                // Splitting on ':' leaves an empty piece before the first record, which the check
                // below skips; any trailing line break on a piece is ignored because parsing reads
                // only fixed positions.
                string[] dataArray = fileText.Split(':');

                foreach (string item in dataArray)
                {
                    if (string.IsNullOrEmpty(item))
                        continue;

                    DataRecord rec = ParseDataRecordHex(item);

                    // Type 00 records are kept; other types, such as the end-of-file record, are
                    // parsed and checksum-checked but otherwise ignored.
                    if (rec.Type == 0x00)
                    {
                        _FirmwareData.Add(rec);
                    }
                    else if (rec.Type == 0x04) // Extended linear address
                    {
                        // The two data bytes form the upper address half, high byte first: 0x00
                        // 0x01 gives addressHi 0x00010000.
                        uint hi = rec.Data[0];
                        hi = (rec.Data[1] + (hi << 8));
                        addressHi = (hi << 16);
                    }
                }
            }

            // A bad record throws ArgumentException from ParseDataRecordHex before this point, so
            // the flag is set only after the whole file has parsed.
            _FileLoaded = true;

            return true;
        }

        public FirmwareResult PrepareDownload()
        {
            Log.Trace("Preparing firmware download");

            if (!_FileLoaded)
                return FirmwareResult.Unknown_Error;

            if (!_ModuleCommunication.IsConnected())
                return FirmwareResult.CANError;

            Log.Trace("Sending reprogramming request");
            // Two-stage handshake: this request and the reply logged as security query, then the
            // security response and its assessment; each reply is checked for an error report
            // before the next message goes out.
            byte[] txData = new byte[8] { 0x00, 0x1D, 0x00, 0x00, 0x00, 0x00, 0x57, 0x02 };
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0x00D900), ref txData, 8);
            Thread.Sleep(10);

            Log.Trace("Receiving security query");
            byte[] rxData = new byte[8];
            int rxLength = 8;

            DateTime timeoutTime = DateTime.Now;
            int result;
            // readExt is polled until it returns 1 or the timeout passes; result keeps the last
            // return code for the check below.
            while ((1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0x00D800), ref rxData, ref rxLength, 0xFFFFFF)))
                 && (DateTime.Now < timeoutTime.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

            if (result != 1)
                return FirmwareResult.TimeoutError;

            // Bits 3-1 of byte 1 carry a status; 5 means the module reports an error, and any
            // other value is taken as success.
            uint error = (uint)((rxData[1] >> 1) & 0x07);

            if (error == 0x05)
            {
                // Bytes 2-4 form a 24-bit code, low byte first: bytes 0x00, 0x10, 0x00 give
                // 0x001000, Security_Error; codes not listed map to Unknown_Error. The same
                // decoding follows every later reply.
                uint errorCode = (uint)(((rxData[4] << 16) | (rxData[3] << 8) | rxData[2]) & 0xFFFFFF);
                switch (errorCode)
                {
                    case 0x010000: return FirmwareResult.Hardware_ID_Error;
                    case 0x001000: return FirmwareResult.Security_Error;
                    case 0x000101: return FirmwareResult.Address_Error;
                    case 0x000022: return FirmwareResult.Flash_Error;
                    case 0x000100: return FirmwareResult.CheckSum_Error;
                    case 0x010002: return FirmwareResult.ECDR_Timeout_Reported;
                }
                return FirmwareResult.Unknown_Error;
            }

            Thread.Sleep(10);
            Log.Trace("Sending security response");
            txData = new byte[8] { 0x00, 0x1D, 0x00, 0x00, 0x00, 0x00, 0x4A, 0x6A };
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0x00D900), ref txData, 8);

            Log.Trace("Receiving security assessment");
            rxData = new byte[8];
            rxLength = 8;

            timeoutTime = DateTime.Now;
            while ((1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0x00D800), ref rxData, ref rxLength, 0xFFFFFF)))
                 && (DateTime.Now < timeoutTime.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

            if (result != 1)
                return FirmwareResult.TimeoutError;

            error = (uint)((rxData[1] >> 1) & 0x07);

            if (error == 0x05)
            {
                uint errorCode = (uint)(((rxData[4] << 16) | (rxData[3] << 8) | rxData[2]) & 0xFFFFFF);
                switch (errorCode)
                {
                    case 0x010000: return FirmwareResult.Hardware_ID_Error;
                    case 0x001000: return FirmwareResult.Security_Error;
                    case 0x000101: return FirmwareResult.Address_Error;
                    case 0x000022: return FirmwareResult.Flash_Error;
                    case 0x000100: return FirmwareResult.CheckSum_Error;
                    case 0x010002: return FirmwareResult.ECDR_Timeout_Reported;
                }
                return FirmwareResult.Unknown_Error;
            }

            // Only a fully passed handshake enables DoDownloadStep and restarts the record pointer
            // and checksum.
            _DownloadPrepared = true;
            _CurrentPtr = 0;
            _Checksum = 0;

            return FirmwareResult.OK;
        }

        /// <summary>
        /// Sends one packet per call: the start address, a wait for acknowledgment, up to 1024
        /// bytes of contiguous records through J1939Send, and another acknowledgment wait. Callers
        /// repeat it while it returns InProcess; each call expects an unsent record at _CurrentPtr.
        /// </summary>
        public FirmwareResult DoDownloadStep(out int percentComplete)
        {
            percentComplete = 0;

            if (!_DownloadPrepared)
                return FirmwareResult.Unknown_Error;

            uint address = _FirmwareData[_CurrentPtr].Address;
            byte[] addressBytes = new byte[4];
            addressBytes[0] = (byte)((_FirmwareData[_CurrentPtr].Address >> 0) & 0xFF);
            addressBytes[1] = (byte)((_FirmwareData[_CurrentPtr].Address >> 8) & 0xFF);
            addressBytes[2] = (byte)((_FirmwareData[_CurrentPtr].Address >> 16) & 0xFF);
            addressBytes[3] = (byte)((_FirmwareData[_CurrentPtr].Address >> 24) & 0xFF);

            int packSize = 0;
            // Record sizes are summed until the total reaches 1024, then capped: with 20-byte
            // records, 52 records give 1040, capped to 1024.
            for (int i = _CurrentPtr; (i < _FirmwareData.Count) && (packSize < 1024); i++)
                packSize += _FirmwareData[i].Data.Length;

            if (packSize > 1024)
                packSize = 1024;

            byte[] data = new byte[packSize];
            int ptr = 0;
            uint dataAddress;
            byte check;

            // The first record is always copied; more follow while they fit in packSize and start
            // where the packed data ends, so a 16-byte record at 0x1000 must be followed by one at
            // 0x1010. In the 20-byte case 51 records fit, since a 52nd would need 1040 bytes.
            do
            {
                Array.ConstrainedCopy(_FirmwareData[_CurrentPtr].Data, 0, data, ptr, _FirmwareData[_CurrentPtr].Data.Length);
                ptr = ptr + _FirmwareData[_CurrentPtr].Data.Length;

                // Calculate the initial checksum
                dataAddress = _FirmwareData[_CurrentPtr].Address;
                foreach (byte b in _FirmwareData[_CurrentPtr].Data)
                {
                    check = b;
                    _Checksum = _Checksum + check;
                }
                _CurrentPtr++;
            } while ((_CurrentPtr < _FirmwareData.Count) && (ptr + _FirmwareData[_CurrentPtr].Data.Length <= packSize) && (_FirmwareData[_CurrentPtr].Address == address + (uint)ptr));
            // Trims the buffer to the bytes actually packed, 1020 in that example, or fewer when
            // an address gap ended the packet early.
            Array.Resize(ref data, ptr);

            byte[] txData = new byte[8] { 0x00, 0x85, 0x00, 0x00, 0x00, 0x00, 0xFF, 0xFF };
            // The packet's start address goes in bytes 2-5, low byte first.
            txData[2] = addressBytes[0];
            txData[3] = addressBytes[1];
            txData[4] = addressBytes[2];
            txData[5] = addressBytes[3];

            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0x00D900), ref txData, 8);

            byte[] rxData = new byte[8];
            int rxLength = 8;

            DateTime timeoutTime = DateTime.Now;
            int result;
            while ((1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0x00D800), ref rxData, ref rxLength, 0xFFFFFF)))
                 && (DateTime.Now < timeoutTime.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

            if (result != 1)
                return FirmwareResult.TimeoutError;

            uint error = (uint)((rxData[1] >> 1) & 0x07);

            if (error == 0x05)
            {
                uint errorCode = (uint)(((rxData[4] << 16) | (rxData[3] << 8) | rxData[2]) & 0xFFFFFF);
                switch (errorCode)
                {
                    case 0x010000: return FirmwareResult.Hardware_ID_Error;
                    case 0x001000: return FirmwareResult.Security_Error;
                    case 0x000101: return FirmwareResult.Address_Error;
                    case 0x000022: return FirmwareResult.Flash_Error;
                    case 0x000100: return FirmwareResult.CheckSum_Error;
                    case 0x010002: return FirmwareResult.ECDR_Timeout_Reported;
                }
                return FirmwareResult.Unknown_Error;
            }

            // A negative return from J1939Send means the data transfer failed.
            result = _ModuleCommunication.J1939Send(0x00D700, data);
            if (result < 0)
                return FirmwareResult.DataTransferError;

            rxData = new byte[8];
            rxLength = 8;

            timeoutTime = DateTime.Now;
            while ((1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0x00D800), ref rxData, ref rxLength, 0xFFFFFF)))
                 && (DateTime.Now < timeoutTime.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

            if (result != 1)
                return FirmwareResult.TimeoutError;

            error = (uint)((rxData[1] >> 1) & 0x07);

            if (error == 0x05)
            {
                uint errorCode = (uint)(((rxData[4] << 16) | (rxData[3] << 8) | rxData[2]) & 0xFFFFFF);
                switch (errorCode)
                {
                    case 0x010000: return FirmwareResult.Hardware_ID_Error;
                    case 0x001000: return FirmwareResult.Security_Error;
                    case 0x000101: return FirmwareResult.Address_Error;
                    case 0x000022: return FirmwareResult.Flash_Error;
                    case 0x000100: return FirmwareResult.CheckSum_Error;
                    case 0x010002: return FirmwareResult.ECDR_Timeout_Reported;
                }
                return FirmwareResult.Unknown_Error;
            }

            if (_CurrentPtr >= _FirmwareData.Count)
            {
                percentComplete = 100;
                return FirmwareResult.OK;
            }
            else
            {
                // Progress counts records, not bytes: 150 of 400 records sent gives 37.
                percentComplete = (_CurrentPtr * 100) / _FirmwareData.Count;
                return FirmwareResult.InProcess;
            }
        }

        public FirmwareResult FinishDownload()
        {
            byte[] txData = new byte[8] { 0x00, 0x0E, 0x00, 0x00, 0x00, 0x00, 0xFF, 0xFF };
            // Sends the two's complement of the checksum's low byte, so that byte plus the sum is
            // 0 modulo 256: a sum of 0x1234 has low byte 0x34, and 0xCC is sent, since 0x34 + 0xCC
            // = 0x100.
            txData[2] = (byte)((((_Checksum & 0xFF) ^ 0xFF) + 1) & 0xFF);
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0x00D900), ref txData, 8);

            byte[] rxData = new byte[8];
            int rxLength = 8;

            DateTime timeoutTime = DateTime.Now;
            int result;
            while ((1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0x00D800), ref rxData, ref rxLength, 0xFFFFFF)))
                 && (DateTime.Now < timeoutTime.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

            if (result != 1)
                return FirmwareResult.TimeoutError;

            uint error = (uint)((rxData[1] >> 1) & 0x07);

            if (error == 0x05)
            {
                uint errorCode = (uint)(((rxData[4] << 16) | (rxData[3] << 8) | rxData[2]) & 0xFFFFFF);
                switch (errorCode)
                {
                    case 0x010000: return FirmwareResult.Hardware_ID_Error;
                    case 0x001000: return FirmwareResult.Security_Error;
                    case 0x000101: return FirmwareResult.Address_Error;
                    case 0x000022: return FirmwareResult.Flash_Error;
                    case 0x000100: return FirmwareResult.CheckSum_Error;
                    case 0x010002: return FirmwareResult.ECDR_Timeout_Reported;
                }
                return FirmwareResult.Unknown_Error;
            }

            // After the checksum is accepted this closing command is sent, and any message
            // matching the second incoming identifier counts as success; its content is not
            // checked.
            txData = new byte[8] { 0x00, 0x08, 0x00, 0x00, 0x00, 0x00, 0xFF, 0xFF };
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0x00D900), ref txData, 8);

            timeoutTime = DateTime.Now;
            while ((1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0x00EE00, 0x00FF), ref rxData, ref rxLength, 0xFFFFFF)))
                 && (DateTime.Now < timeoutTime.AddMilliseconds(TIMEOUT)))
                Thread.Sleep(10);

            if (result != 1)
                return FirmwareResult.TimeoutError;

            return FirmwareResult.OK;
        }

        private DataRecord ParseDataRecordHex(string item)
        {
            Log.Trace("Parsing data record {0}", item);
            DataRecord dr = new DataRecord();
            // Parsing follows the Intel HEX layout after the colon: byte count at 0, address at 2,
            // type at 6, data from 8, then the checksum byte.
            int ptr = 8;

            try
            {
                // Type is parsed as decimal, which matches hex for the digits 00 to 09.
                dr.Type = byte.Parse(item.Substring(6, 2));
                dr.Bytes = int.Parse(item.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                dr.Address = uint.Parse(item.Substring(2, 4), System.Globalization.NumberStyles.HexNumber);
                dr.Data = new byte[dr.Bytes];

                for (int i = 0; i < dr.Bytes; i++)
                {
                    dr.Data[i] = byte.Parse(item.Substring(ptr, 2), System.Globalization.NumberStyles.HexNumber);
                    ptr = ptr + 2;
                }
                uint cs = uint.Parse(item.Substring(ptr, 2), System.Globalization.NumberStyles.HexNumber);

                uint checksum = 0x00;
                for (int i = 0; i < dr.Bytes; i++)
                    checksum += dr.Data[i];

                // The record checksum covers count, both address bytes, type and data, and its
                // two's complement must equal the stored byte: 0100000041BE sums to 0x42, giving
                // 0xBE, which matches.
                checksum += (uint)(dr.Type + dr.Bytes + (dr.Address & 0xFF) + ((dr.Address >> 8) & 0xFF));

                byte checkValue = (byte)((((checksum & 0xFF) ^ 0xFF) + 1) & 0xFF);
                if (cs != checkValue)
                {
                    Log.Error("Invalid checksum");
                    throw new ArgumentException("Invalid checksum");
                }

                // addressHi is added only after the check, because the checksum covers the 16-bit
                // address as written in the file.
                dr.Address = dr.Address + addressHi;

                return dr;
            }
            catch (Exception ex)
            {
                Log.ErrorException("Failed to parse datarecord " + item, ex);
                throw new ArgumentException("Invalid data record in firmware file", ex);
            }
        }
    }
}
