/*
 * Uploads an Intel HEX firmware image to a connected module over the module communication
 * interface. ReadFromFile parses the image into data records with full 32-bit addresses.
 * PrepareDownload runs a request/response handshake. Repeated DoDownloadStep calls send the
 * records in contiguous blocks until one returns OK. FinishDownload then sends a checksum and a
 * restart command. The calls must come in that order. They share the record list, the index of the
 * next record to send and a running byte checksum. Every reply wait polls one incoming identifier
 * until a frame arrives or the timeout passes.
 */
using DmcLib.Logging;
using AlmeTro.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
namespace AlmeTro.Modules.Evdr0201a.Firmware
{
    public class FirmwareData : DmcObject
    {
        /// <summary>
        /// Milliseconds each reply poll keeps retrying, with 10 ms sleeps between attempts, before
        /// the step returns TimeoutError.
        /// </summary>
        private const int TIMEOUT = 1000;
        private IModuleCommunicationInfo _ModuleCommunication;
        /// <summary>
        /// Running sum of every data byte placed into a block; it wraps as a uint, and only its low
        /// byte is used in FinishDownload.
        /// </summary>
        private uint _Checksum;
        /// <summary>
        /// Index into _FirmwareData of the next record to send; reset to 0 by PrepareDownload and
        /// advanced by DoDownloadStep.
        /// </summary>
        private int _CurrentPtr;
        /// <summary>
        /// Data records in file order; reading a second file appends to this list rather than
        /// replacing it.
        /// </summary>
        private List<DataRecord> _FirmwareData = new List<DataRecord>(); 
        /// <summary>
        /// Upper two address bytes from the most recent extended linear address record, OR-ed into
        /// each later data record's 16-bit address.
        /// </summary>
        private byte[] _FullAddress = new byte[3];
        private bool _FileLoaded = false;
        private bool _DownloadPrepared = false;
        public FirmwareData(IModuleCommunicationInfo moduleCommunication)
        {
            _ModuleCommunication = moduleCommunication;
        }
        /// <summary>
        /// Returns true whenever it returns at all; a malformed record throws ArgumentException
        /// from ParseDataRecordHex instead. Record types other than 0 and 4, such as the
        /// end-of-file record, are read and discarded.
        /// </summary>
        public bool ReadFromFile(string fileName)
        {
            Log.Trace("Reading firmware file {0}", fileName);
            using (StreamReader sr = new StreamReader(fileName))
            {
                var content = sr.ReadToEnd();
                var data = content.Split(':');
                foreach (string item in data)
                {
                    // Splitting on ':' leaves an empty piece before the first record's start code,
                    // which is skipped here.
                    if(string.IsNullOrEmpty(item)) continue;
                    DataRecord record = ParseDataRecordHex(item);
                    // data record
                    if(record.Type == 0)
                    {
                        // Example: after a type 4 record with data 00 01, a record at 0x2000 is
                        // stored at 0x00012000.
                        record.Address |= _FullAddress[0] << 24 | _FullAddress[1] << 16;
                        _FirmwareData.Add(record);
                    }
                    // extended linear address record
                    else if (record.Type == 4)
                    {
                        _FullAddress[0] = record.Data[0];
                        _FullAddress[1] = record.Data[1];
                    }

                }
            }

            _FileLoaded = true;
            return true;
        }
        /// <summary>
        /// Each step writes an 8-byte frame, waits for a reply and maps a reported error to a
        /// FirmwareResult. Only full success sets _DownloadPrepared and resets the pointer and
        /// checksum, so a new download always starts from the first record.
        /// </summary>
        public FirmwareResult PrepareDownload()
        {
            Log.Trace("Preparing firmware download");
            // Without a loaded file there is nothing to send, so no frame goes out.
            if(!_FileLoaded) return FirmwareResult.Unknown_Error;
            // Checked before any frame is sent, so a disconnected module reports CANError instead
            // of a timeout.
            if (_ModuleCommunication.IsConnected() == false) return FirmwareResult.CANError;
            Log.Trace("Sending reprogramming request");
            //Start reprogramming request
            byte[] dataOut = new byte[] { 0, 0x1D, 0, 0, 0, 0, 0x46, 2 };
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref dataOut, 8);
            Thread.Sleep(10);
            Log.Trace("Receiving security query");
            // receive challenge 1
            byte[] dataIn = new byte[8];
            int length = 8;
            DateTime startTime = DateTime.Now;
            int result;
            while (1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref dataIn, ref length, 0xFFFFFF)) && DateTime.Now < startTime.AddMilliseconds(TIMEOUT)) Thread.Sleep(10);
            if (1 != result) return FirmwareResult.TimeoutError;
            // Bits 1 to 3 of the second reply byte carry the status. The value 0x0A means the
            // module reported an error, and any other value lets the handshake continue.
            int code = dataIn[1] & 0x0E;
            if (code == 0x0A)
            {
                // The 24-bit error code is assembled little-endian from bytes 2 to 4. For example,
                // bytes 01 01 00 give 0x101, which maps to Address_Error.
                UInt32 errorcode = ((UInt32)dataIn[4] << 16 | (UInt32)dataIn[3] << 8 | (UInt32)dataIn[2]); 
                FirmwareResult error = FirmwareResult.Unknown_Error;
                switch (errorcode)
                {
                    case 0x101: error = FirmwareResult.Address_Error; break;
                    case 0x022: error = FirmwareResult.Flash_Error; break;
                    case 0x100: error = FirmwareResult.CheckSum_Error; break;
                    case 0x10000: error = FirmwareResult.Hardware_ID_Error; break;
                    case 0x10002: error = FirmwareResult.EVDR_Timeout_Reported; break;
                    case 0x1000: error = FirmwareResult.Security_Error; break;
                    default: error = FirmwareResult.Unknown_Error; break;
                }
                return error;
            }
            // send Response 1
            Thread.Sleep(10);
            Log.Trace("Sending security response");
            dataOut = new byte[] { 0, 0x1D, 0, 0, 0, 0, 0x4A, 0x6A };
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref dataOut, 8);
            Log.Trace("Receiving security assessment");
            // receive result 1
            dataIn = new byte[8];
            length = 8;
            startTime = DateTime.Now;
            while (1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref dataIn, ref length, 0xFFFFFF)) && DateTime.Now < startTime.AddMilliseconds(TIMEOUT)) Thread.Sleep(10);
            if (1 != result) return FirmwareResult.TimeoutError;

            code = dataIn[1] & 0xE;
            if (code == 0xA)
            {
                UInt32 errorcode = ((UInt32)dataIn[4] << 16 | (UInt32)dataIn[3] << 8 | (UInt32)dataIn[2]);
                FirmwareResult error = FirmwareResult.Unknown_Error;
                switch (errorcode)
                {
                    case 0x101: error = FirmwareResult.Address_Error; break;
                    case 0x022: error = FirmwareResult.Flash_Error; break;
                    case 0x100: error = FirmwareResult.CheckSum_Error; break;
                    case 0x10000: error = FirmwareResult.Hardware_ID_Error; break;
                    case 0x10002: error = FirmwareResult.EVDR_Timeout_Reported; break;
                    case 0x1000: error = FirmwareResult.Security_Error; break;
                    default: error = FirmwareResult.Unknown_Error; break;
                }
                return error;
            }
            // This is the only place _DownloadPrepared becomes true, so DoDownloadStep refuses to
            // run until the handshake has succeeded.
            _DownloadPrepared = true;
            _CurrentPtr = 0;
            _Checksum = 0;
            return FirmwareResult.OK;
        }
        /// <summary>
        /// One call announces a block's start address, waits for a reply, transfers up to 1024
        /// contiguous bytes with J1939Send and waits for confirmation. It returns InProcess while
        /// records remain, OK after the last one, or an error. The pointer and checksum advance
        /// while the block is built, before anything is sent.
        /// </summary>
        public FirmwareResult DoDownloadStep(out int percentComplete)
        {
            percentComplete = 0;
            // Reports 0 percent and sends nothing when PrepareDownload has not succeeded.
            if(!_DownloadPrepared) return FirmwareResult.Unknown_Error;
            //First record of the download to establish address
            int baseAddress = _FirmwareData[_CurrentPtr].Address;
            //send address and size
            byte[] dataOut = new byte[4];
            // The low three address bytes go into request bytes 2 to 4, lowest first. The top byte
            // is added separately as byte 5.
            dataOut[0] = (byte)(_FirmwareData[_CurrentPtr].Address & 0xff);
            dataOut[1] = (byte)((_FirmwareData[_CurrentPtr].Address >> 8) & 0xff);
            dataOut[2] = (byte)((_FirmwareData[_CurrentPtr].Address >> 16) & 0xff);

            // The buffer size assumes every remaining record except the last is as long as the
            // first record, capped at one 1024-byte block. It is trimmed to the bytes actually
            // copied after the loop.
            int length = (_FirmwareData.Count - 1 - _CurrentPtr) * _FirmwareData[0].Data.Length + _FirmwareData[_FirmwareData.Count - 1].Data.Length;
            if(length > 1024) length = 1024;
            byte[] buffer = new byte[length];
            int index = 0;
            int curAddress;
            do
            {
                Array.ConstrainedCopy(_FirmwareData[_CurrentPtr].Data, 0, buffer, index, _FirmwareData[_CurrentPtr].Data.Length);
                index += _FirmwareData[_CurrentPtr].Data.Length;
                curAddress = _FirmwareData[_CurrentPtr].Address;
                foreach (byte item in _FirmwareData[_CurrentPtr].Data)
                {
                    _Checksum += item;
                }

                _CurrentPtr++;
            } while (index < 1024 && _CurrentPtr < _FirmwareData.Count && _FirmwareData[_CurrentPtr].Address == curAddress + _FirmwareData[_CurrentPtr - 1].Data.Length);
            // Trims the buffer so the transfer carries only the bytes copied.
            Array.Resize(ref buffer, index);

            byte[] request = new byte[] { 0, 0x85, 0, 0, 0, 0, 0xFF, 0xFF };
            request[2] = dataOut[0];
            request[3] = dataOut[1];
            request[4] = dataOut[2];
            request[5] = (byte)((baseAddress >> 24) & 0xff);
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref request, 8);

            //completion
            byte[] dataIn = new byte[8];
            int length2 = 8;
            DateTime startTime = DateTime.Now;
            int result;
            while (1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref dataIn, ref length2, 0xFFFFFF)) && DateTime.Now < startTime.AddMilliseconds(TIMEOUT)) Thread.Sleep(10);
            if (1 != result) return FirmwareResult.TimeoutError;
            int code = dataIn[1] & 0xE;
            if (code == 0xA)
            {
                UInt32 errorcode = ((UInt32)dataIn[4] << 16 | (UInt32)dataIn[3] << 8 | (UInt32)dataIn[2]);
                FirmwareResult error = FirmwareResult.Unknown_Error;
                switch (errorcode)
                {
                    case 0x101: error = FirmwareResult.Address_Error; break;
                    case 0x022: error = FirmwareResult.Flash_Error; break;
                    case 0x100: error = FirmwareResult.CheckSum_Error; break;
                    case 0x10000: error = FirmwareResult.Hardware_ID_Error; break;
                    case 0x10002: error = FirmwareResult.EVDR_Timeout_Reported; break;
                    case 0x1000: error = FirmwareResult.Security_Error; break;
                    default: error = FirmwareResult.Unknown_Error; break;
                }
                return error;
            }

            //Data transfer
            int txSize = _ModuleCommunication.J1939Send(0xD700, buffer);
            // A negative size from J1939Send means the bulk transfer failed.
            if (txSize < 0) return FirmwareResult.DataTransferError;

            //receive confirmation
            dataIn = new byte[8];
            length2 = 8;
            startTime = DateTime.Now;
            while (1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref dataIn, ref length2, 0xFFFFFF)) && DateTime.Now < startTime.AddMilliseconds(TIMEOUT)) Thread.Sleep(10);
            if (1 != result) return FirmwareResult.TimeoutError;
            code = dataIn[1] & 0xE;
            if (code == 0xA)
            {
                UInt32 errorcode = ((UInt32)dataIn[4] << 16 | (UInt32)dataIn[3] << 8 | (UInt32)dataIn[2]);
                FirmwareResult error = FirmwareResult.Unknown_Error;
                switch (errorcode)
                {
                    case 0x101: error = FirmwareResult.Address_Error; break;
                    case 0x022: error = FirmwareResult.Flash_Error; break;
                    case 0x100: error = FirmwareResult.CheckSum_Error; break;
                    case 0x10000: error = FirmwareResult.Hardware_ID_Error; break;
                    case 0x10002: error = FirmwareResult.EVDR_Timeout_Reported; break;
                    case 0x1000: error = FirmwareResult.Security_Error; break;
                    default: error = FirmwareResult.Unknown_Error; break;
                }
                return error;
            }

            if(_CurrentPtr >= _FirmwareData.Count)
            {
                percentComplete = 100;
                return FirmwareResult.OK;
            }
            else
            {
                // Progress counts records, not bytes, using integer division. For example, 30 of
                // 120 records gives 25; 100 appears only when all records are sent.
                percentComplete = (100 * _CurrentPtr) / _FirmwareData.Count;
                return FirmwareResult.InProcess;
            }
        }
        /// <summary>
        /// Sends the checksum as the two's complement of the running sum's low byte, waits for
        /// acceptance, then sends a restart command and waits for any frame on a different incoming
        /// identifier.
        /// </summary>
        public FirmwareResult FinishDownload()
        {
            // checksum update
            byte[] dataOut;
            dataOut = new byte[] { 0, 0x0E, 0, 0, 0, 0, 0xFF, 0xFF };
            // Example: a checksum low byte of 0x34 gives 0x34 ^ 0xFF = 0xCB, plus 1 = 0xCC, so
            // 0x34 + 0xCC wraps to zero.
            dataOut[2] = (byte)(((_Checksum & 0xff) ^ 0xff) + 1 & 0xff);
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref dataOut, 8);
            // receive result
            byte[] dataIn = new byte[8];
            int length = 8;
            DateTime startTime = DateTime.Now;
            int result;
            while (1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref dataIn, ref length, 0xFFFFFF)) && DateTime.Now < startTime.AddMilliseconds(TIMEOUT)) Thread.Sleep(10);
            if (1 != result) return FirmwareResult.TimeoutError;
            int code = dataIn[1] & 0xE;
            if (code == 0xA)
            {
                UInt32 errorcode = ((UInt32)dataIn[4] << 16 | (UInt32)dataIn[3] << 8 | (UInt32)dataIn[2]);
                FirmwareResult error = FirmwareResult.Unknown_Error;
                switch (errorcode)
                {
                    case 0x101: error = FirmwareResult.Address_Error; break;
                    case 0x022: error = FirmwareResult.Flash_Error; break;
                    case 0x100: error = FirmwareResult.CheckSum_Error; break;
                    case 0x10000: error = FirmwareResult.Hardware_ID_Error; break;
                    case 0x10002: error = FirmwareResult.EVDR_Timeout_Reported; break;
                    case 0x1000: error = FirmwareResult.Security_Error; break;
                    default: error = FirmwareResult.Unknown_Error; break;
                }
                return error;
            }
            // Restart
            dataOut = new byte[] { 0, 0x08, 0, 0, 0, 0, 0xFF, 0xFF };
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref dataOut, 8);
            // receive response
            startTime = DateTime.Now;
            while (1 != (result = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xEE00, 0xFF), ref dataIn, ref length, 0xFFFFFF)) && DateTime.Now < startTime.AddMilliseconds(TIMEOUT)) Thread.Sleep(10);
            // Only the arrival of a frame matters here; the restart reply's content is not
            // inspected.
            if (1 != result) return FirmwareResult.TimeoutError;

            return FirmwareResult.OK;

        }
        /// <summary>
        /// A record without its ':' is 2 hex digits of byte count, 4 of address, 2 of type, two per
        /// data byte and 2 of checksum. Characters after the checksum, such as line breaks, are
        /// never read. Any failure surfaces as ArgumentException.
        /// </summary>
        private DataRecord ParseDataRecordHex(string item)
        {
            Log.Trace("Parsing data record {0}", item);
            DataRecord result = new DataRecord();
            int read = 8;
            try
            {
                result.Type = Byte.Parse(item.Substring(6, 2));
                result.Bytes = int.Parse(item.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                result.Address = int.Parse(item.Substring(2, 4), System.Globalization.NumberStyles.HexNumber);
                result.Data = new byte[result.Bytes];
                for (int i = 0; i < result.Bytes; i++)
                {
                    result.Data[i] = Byte.Parse(item.Substring(read, 2), System.Globalization.NumberStyles.HexNumber);
                    read += 2;
                }
                int checksum = int.Parse(item.Substring(read, 2), System.Globalization.NumberStyles.HexNumber);
                int checksum2 = 0;
                // Sums the data bytes; the header fields are added on the next line.
                for (int i = 0; i < result.Bytes; checksum2 += result.Data[i++]) ;
                checksum2 += result.Type + result.Bytes + (result.Address & 0xff) + ((result.Address >> 8) & 0xff);
                // The checksum is the two's complement of the low byte of the summed fields. For
                // example, "0100000055" sums to 0x56, so a valid checksum is 0xAA.
                if (checksum != ((((checksum2 & 0xff) ^ 0xff) + 1) & 0xff))
                {
                    Log.Error("Invalid checksum");
                    throw new ArgumentException("Invalid checksum");
                }
                return result;
            }
            catch (Exception e)
            {
                // Also catches the checksum exception above, so callers always get the same
                // wrapped ArgumentException with the bad record in the log.
                Log.ErrorException("Failed to parse datarecord " + item, e);
                throw new ArgumentException("Invalid data record in firmware file", e);
            }
        }

    }
}
