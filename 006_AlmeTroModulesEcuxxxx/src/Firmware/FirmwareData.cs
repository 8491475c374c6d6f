/*
 * Loads an Intel HEX firmware image and sends it to a module through IModuleCommunicationInfo.
 * ReadFromFile parses each record, keeping data records and the upper address bytes.
 * PrepareDownload then runs a two-message handshake, DoDownloadStep sends one block of up to 1024
 * contiguous bytes per call, and FinishDownload sends the checksum and a closing command. Calls
 * must follow that order: _FileLoaded gates PrepareDownload and _DownloadPrepared gates
 * DoDownloadStep. Each request waits up to TIMEOUT for a reply, and a reply whose masked second
 * byte equals 0x0A is read as an error code and mapped to a FirmwareResult.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using AlmeTro.Infrastructure;
using DmcLib.Logging;
using System.Threading;
#endregion Using Directives

namespace AlmeTro.Modules.Ecuxxxx.Firmware
{
    // ReSharper disable once InconsistentNaming
    public class FirmwareData : DmcObject
    {
        #region Member Variables

		/// <summary>
		/// Milliseconds each reply-wait loop keeps polling before the step returns TimeoutError.
		/// </summary>
		private const int TIMEOUT = 1000;
		
        /// <summary>
        /// Supplies the frame write, read and J1939Send calls, and the outgoing and incoming ID
        /// builders that every protocol step uses.
        /// </summary>
        private readonly IModuleCommunicationInfo _ModuleCommunication;

        /// <summary>
        /// Running unsigned sum of every data byte sent by DoDownloadStep across all calls.
        /// PrepareDownload resets it to zero, and FinishDownload sends the two's complement of its
        /// low byte.
        /// </summary>
        private uint _Checksum;
        /// <summary>
        /// Index into _FirmwareData of the next record to send. PrepareDownload zeroes it, and it
        /// moves past each record DoDownloadStep copies.
        /// </summary>
        private int _CurrentPtr;

        /// <summary>
        /// Holds only type 00 data records, in file order; DoDownloadStep relies on that order to
        /// find address-contiguous runs.
        /// </summary>
        private List<DataRecord> _FirmwareData;

        /// <summary>
        /// Bytes 0 and 1 take the first two data bytes of the latest type 04 record. DoDownloadStep
        /// puts only byte 0 into each address frame, and byte 2 is never assigned here.
        /// </summary>
        private readonly byte[] _FullAddress = new byte[3];

        /// <summary>
        /// Set by ReadFromFile; PrepareDownload returns Unknown_Error until it is true.
        /// </summary>
        private bool _FileLoaded;

        /// <summary>
        /// Set only when both handshake replies succeed; DoDownloadStep returns Unknown_Error until
        /// then.
        /// </summary>
        private bool _DownloadPrepared;

        #endregion Member Variables

        #region Constructors
        public FirmwareData(IModuleCommunicationInfo moduleCommunication)
        {
            _FileLoaded = false;
            _DownloadPrepared = false;

            _ModuleCommunication = moduleCommunication;
            _FirmwareData = new List<DataRecord>();
        }
        #endregion Constructors

        #region Methods
		/// <summary>
		/// Reads the whole file and parses every ':'-separated record, appending data records to
		/// those already held, so a second call adds to the list rather than replacing it. A
		/// malformed record or bad checksum surfaces as the ArgumentException thrown by
		/// ParseDataRecordHex, and file errors come from StreamReader; otherwise the result is
		/// always true.
		/// </summary>
		public bool ReadFromFile(string fileName)
		{
            Log.Trace("Reading firmware file {0}", fileName);
			
			using (var reader = new StreamReader(fileName))
			{
				var fileText = reader.ReadToEnd();

                // Splitting on ':' leaves each record's hex digits followed by its line break.
                // Parsing reads by fixed offsets, so anything after the checksum digits is
                // ignored.
                var dataRecordList = fileText.Split(':');

                foreach (var item in dataRecordList)
				{
					// The text before the first ':' is an empty item, as is anything between
					// adjacent colons.
					if(string.IsNullOrEmpty(item))
					{
						continue;
					}

					var dataRecord = ParseDataRecordHex(item);

					switch(dataRecord.Type)
					{
						// Type 00 carries payload bytes at a 16-bit address.
						case 0x00:
							_FirmwareData.Add(dataRecord);
							break;
						// Type 04 sets the upper address bytes. A later 04 record overwrites an
						// earlier one, so only the last one read applies to every block sent.
						case 0x04:
							_FullAddress[0] = dataRecord.Data[0];
							_FullAddress[1] = dataRecord.Data[1];
							break;
					}
				}
			}
			
			// Only reached when every record parsed; an exception above leaves the flag unchanged.
			_FileLoaded = true;
			return true;
		}

        /// <summary>
        /// Sends a fixed request frame and waits for a reply, then sends a second fixed frame and
        /// waits again. If either reply is flagged as an error, the method ends with the mapped
        /// code. Only when both pass does it reset the send position and checksum, so
        /// DoDownloadStep starts from the first record.
        /// </summary>
        public FirmwareResult PrepareDownload()
        {
            Log.Trace("Preparing firmware download");

            if (!_FileLoaded)
            {
                return FirmwareResult.Unknown_Error;
            }

            if (!_ModuleCommunication.IsConnected())
            {
                return FirmwareResult.CANError;
            }

            Log.Trace("Sending reprogramming request");

            var txData = new byte[] { 0x00, 0x1D, 0x00, 0x00, 0x00, 0x00, 0x46, 0x02 };
            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref txData, 8);

            Thread.Sleep(10);

            Log.Trace("Receiving security query");

            var rxData = new byte[8];
            var length = 8;
            var startTime = DateTime.Now;
            int status;

            // Polls readExt every 10 ms until it returns 1 or TIMEOUT elapses. status keeps the
            // last return value, so anything but 1 after the loop means no frame arrived in time.
            while ((1 != (status = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref rxData, ref length, 0xFFFFFF)))
                && (DateTime.Now < startTime.AddMilliseconds(TIMEOUT)))
            {
                Thread.Sleep(10);
            }

	        if (status != 1)
	        {
		        return FirmwareResult.TimeoutError;
	        }

	        // Bits 1 to 3 of byte 1 select how the reply is handled, and 0x0A is treated as an
	        // error reply. For byte 1 = 0x1B, 0x1B & 0x0E = 0x0A, so that reply is an error. Any
	        // other value is taken as acceptance without further checks.
	        var pgn = rxData[1] & 0x0E;

	        if (pgn == 0x0A)
	        {
		        // Bytes 2 to 4 form a little-endian 24-bit code. Bytes 00 10 00 give 0x001000,
		        // which maps to Security_Error; unlisted codes give Unknown_Error.
		        var code = rxData[4] << 16 | rxData[3] << 8 | rxData[2];

		        switch (code)
		        {
			        case 0x00010000:
				        return FirmwareResult.Hardware_ID_Error;
			        case 0x00010002:
				        return FirmwareResult.EVDR_Timeout_Reported;
			        case 0x00001000:
				        return FirmwareResult.Security_Error;
			        case 0x00000022:
				        return FirmwareResult.Flash_Error;
			        case 0x00000100:
				        return FirmwareResult.CheckSum_Error;
			        case 0x00000101:
				        return FirmwareResult.Address_Error;
			        default:
				        return FirmwareResult.Unknown_Error;
		        }
	        }


	        Thread.Sleep(10);

	        Log.Trace("Sending security response");

	        txData = new byte[] { 0x00, 0x1D, 0x00, 0x00, 0x00, 0x00, 0x4A, 0x6A };
	        _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref txData, 8);

	        Log.Trace("Receiving security assessment");

	        rxData = new byte[8];
	        length = 8;
	        startTime = DateTime.Now;

	        while ((1 != (status = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref rxData, ref length, 0xFFFFFF)))
	               && (DateTime.Now < startTime.AddMilliseconds(TIMEOUT)))
	        {
		        Thread.Sleep(10);
	        }


	        if (status != 1)
	        {
		        return FirmwareResult.TimeoutError;
	        }

	        pgn = rxData[1] & 0x0E;

	        if (pgn == 0x0A)
	        {
		        var code = rxData[4] << 16 | rxData[3] << 8 | rxData[2];

		        switch (code)
		        {
			        case 0x00010000:
				        return FirmwareResult.Hardware_ID_Error;
			        case 0x00010002:
				        return FirmwareResult.EVDR_Timeout_Reported;
			        case 0x00001000:
				        return FirmwareResult.Security_Error;
			        case 0x00000022:
				        return FirmwareResult.Flash_Error;
			        case 0x00000100:
				        return FirmwareResult.CheckSum_Error;
			        case 0x00000101:
				        return FirmwareResult.Address_Error;
			        default:
				        return FirmwareResult.Unknown_Error;
		        }
	        }

	        // Reached only when neither reply was an error. Resetting here lets a repeated
	        // PrepareDownload restart the transfer from the first record with a fresh checksum.
	        _DownloadPrepared = true;
	        _CurrentPtr = 0;
	        _Checksum = 0;

	        return FirmwareResult.OK;
        }

        /// <summary>
        /// Groups address-contiguous records from _CurrentPtr up to 1024 bytes and announces the
        /// block's start address in one frame, then waits for a reply. It then sends the bytes with
        /// J1939Send and waits for a second reply. The caller repeats the call while it returns
        /// InProcess; OK with 100 percent means the last record went out. _CurrentPtr and _Checksum
        /// advance before the address frame is sent, so a failed step does not resend those records
        /// on the next call.
        /// </summary>
        public FirmwareResult DoDownloadStep(out int percentComplete)
        {
            percentComplete = 0;

            if (!_DownloadPrepared)
            {
                return FirmwareResult.Unknown_Error;
            }

            // Expects an unsent record at _CurrentPtr. With no data records, or after OK has been
            // returned, this indexing throws ArgumentOutOfRangeException.
            var baseAddress = _FirmwareData[_CurrentPtr].Address;

            // Holds the low three bytes of the first record's address, least significant first;
            // only three of the four slots are filled and used.
            var addressBytes = new byte[4];
            addressBytes[0] = (byte)(_FirmwareData[_CurrentPtr].Address & 0xFF);
            addressBytes[1] = (byte)((_FirmwareData[_CurrentPtr].Address >> 8) & 0xFF);
            addressBytes[2] = (byte)((_FirmwareData[_CurrentPtr].Address >> 16) & 0xFF);
                
            var bytesToSend = _FirmwareData[_CurrentPtr].Data.Length;
            // Extends the block while the next record starts where the previous one ended and the
            // total stays within 1024. Take records at 0x0000 (16 bytes), 0x0010 (16) and 0x0030
            // (16): the gap at 0x0020 stops the run at 32 bytes, and the third record begins the
            // next call's block.
            for (var ii = _CurrentPtr + 1; ii < _FirmwareData.Count &&
                 _FirmwareData[ii].Address == _FirmwareData[ii - 1].Address + _FirmwareData[ii - 1].Data.Length &&
                 bytesToSend + _FirmwareData[ii].Data.Length <= 1024; ii++)
            {
                bytesToSend += _FirmwareData[ii].Data.Length;
            }

            // Only the first record's length can push the count past 1024, because later records
            // are added only within the limit.
            if (bytesToSend > 1024)
            {
                bytesToSend = 1024;
            }

            var txData = new byte[bytesToSend];
            var dataPtr = 0;
            int recordAddress;
            // Copies the counted records into txData, adds each byte to the running checksum and
            // advances _CurrentPtr. The loop ends once dataPtr reaches bytesToSend or the list
            // runs out.
            do
            {
// ReSharper disable once AssignNullToNotNullAttribute
                Array.ConstrainedCopy(_FirmwareData[_CurrentPtr].Data, 0, txData, dataPtr, _FirmwareData[_CurrentPtr].Data.Length);
                dataPtr += _FirmwareData[_CurrentPtr].Data.Length;
                recordAddress = _FirmwareData[_CurrentPtr].Address;
                foreach (var b in _FirmwareData[_CurrentPtr].Data)
                {
                    _Checksum = _Checksum + b;
                }
                _CurrentPtr++;
            } while (dataPtr < bytesToSend && baseAddress <= recordAddress && _CurrentPtr < _FirmwareData.Count);

            // In the address frame, bytes 2 to 4 carry the block start address least significant
            // first, and byte 5 carries _FullAddress[0]. For record address 0x1234 and
            // _FullAddress[0] = 0x01, bytes 2 to 5 are 34 12 00 01.
            var txAddressMessage = new byte[]{ 0x00, 0x85, 0x00, 0x00, 0x00, 0x00, 0xFF, 0xFF };
            txAddressMessage[2] = addressBytes[0];
            txAddressMessage[3] = addressBytes[1];
            txAddressMessage[4] = addressBytes[2];
            txAddressMessage[5] = _FullAddress[0];

            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref txAddressMessage, 8);

            var rxData = new byte[8];
            var length = 8;
            var startTime = DateTime.Now;
            int readStatus;

            while ((1 != (readStatus = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref rxData, ref length, 0xFFFFFF)))
                   && (DateTime.Now < startTime.AddMilliseconds(TIMEOUT)))
            {
                Thread.Sleep(10);
            }

            if (1 != readStatus)
            {
                return FirmwareResult.TimeoutError;
            }

            var pgn = rxData[1] & 0x0E;

            if (pgn == 0x0A)
            {
                var code = rxData[4] << 16 | rxData[3] << 8 | rxData[2];

                switch (code)
                {
                    case 0x00010000:
                        return FirmwareResult.Hardware_ID_Error;
                    case 0x00010002:
                        return FirmwareResult.EVDR_Timeout_Reported;
                    case 0x00001000:
                        return FirmwareResult.Security_Error;
                    case 0x00000022:
                        return FirmwareResult.Flash_Error;
                    case 0x00000100:
                        return FirmwareResult.CheckSum_Error;
                    case 0x00000101:
                        return FirmwareResult.Address_Error;
                    default:
                        return FirmwareResult.Unknown_Error;
                }
            }

            // The payload goes to ID value 0xD700 rather than the 0xD900 used for command frames;
            // a negative status ends the step with DataTransferError.
            var status = _ModuleCommunication.J1939Send(0xD700, txData);
            

            if (status < 0)
            {
                return FirmwareResult.DataTransferError;
            }

            rxData = new byte[8];
            length = 8;
            startTime = DateTime.Now;

            while ((1 != (readStatus = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref rxData, ref length, 0xFFFFFF)))
                   && (DateTime.Now < startTime.AddMilliseconds(TIMEOUT)))
            {
                Thread.Sleep(10);
            }

            if (1 != readStatus)
            {
                return FirmwareResult.TimeoutError;
            }

            pgn = rxData[1] & 0x0E;

            if (pgn == 0x0A)
            {
                var code = rxData[4] << 16 | rxData[3] << 8 | rxData[2];

                switch (code)
                {
                    case 0x00010000:
                        return FirmwareResult.Hardware_ID_Error;
                    case 0x00010002:
                        return FirmwareResult.EVDR_Timeout_Reported;
                    case 0x00001000:
                        return FirmwareResult.Security_Error;
                    case 0x00000022:
                        return FirmwareResult.Flash_Error;
                    case 0x00000100:
                        return FirmwareResult.CheckSum_Error;
                    case 0x00000101:
                        return FirmwareResult.Address_Error;
                    default:
                        return FirmwareResult.Unknown_Error;
                }
            }

            // Reaching the end of the list is reported as OK, after which FinishDownload is the
            // next call.
            if (_CurrentPtr >= _FirmwareData.Count)
            {
                percentComplete = 100;
                return FirmwareResult.OK;
            }

            // Progress counts records, not bytes. With 30 of 120 records sent, 100 * 30 / 120
            // gives 25 percent, and integer division rounds down.
            percentComplete = 100 * _CurrentPtr / _FirmwareData.Count;
            return FirmwareResult.InProcess;
        }

        /// <summary>
        /// Sends the checksum frame and waits for an error-checked reply. It then sends a closing
        /// command and waits for any frame on a different incoming ID, built from 0xEE00 and 0xFF;
        /// the content of that last frame is not examined. It does not check _DownloadPrepared, so
        /// it relies on the caller having run every download step first.
        /// </summary>
        public FirmwareResult FinishDownload()
        {
            var txData = new byte[] { 0x00, 0x0E, 0x00, 0x00, 0x00, 0x00, 0xFF, 0xFF };
            // Byte 2 is the two's complement of the checksum's low byte, the same rule
            // ParseDataRecordHex checks. A sum of 0x1234 has low byte 0x34; 0x34 ^ 0xFF = 0xCB,
            // plus 1 gives 0xCC.
            txData[2] = (byte) ((((_Checksum & 0xFF) ^ 0xFF) + 0x01) & 0xFF);

            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref txData, 8);

            var rxData = new byte[8];
            var length = 8;
            var startTime = DateTime.Now;
            int readStatus;

            while ((1 != (readStatus = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xD800), ref rxData, ref length, 0xFFFFFF)))
                   && (DateTime.Now < startTime.AddMilliseconds(TIMEOUT)))
            {
                Thread.Sleep(10);
            }


            if (1 != readStatus)
            {
                return FirmwareResult.TimeoutError;
            }

            var pgn = rxData[1] & 0x0E;

            if (pgn == 0x0A)
            {
                var code = rxData[4] << 16 | rxData[3] << 8 | rxData[2];

                switch (code)
                {
                    case 0x00010000:
                        return FirmwareResult.Hardware_ID_Error;
                    case 0x00010002:
                        return FirmwareResult.EVDR_Timeout_Reported;
                    case 0x00001000:
                        return FirmwareResult.Security_Error;
                    case 0x00000022:
                        return FirmwareResult.Flash_Error;
                    case 0x00000100:
                        return FirmwareResult.CheckSum_Error;
                    case 0x00000101:
                        return FirmwareResult.Address_Error;
                    default:
                        return FirmwareResult.Unknown_Error;
                }
            }

            txData = new byte[] { 0x00, 0x08, 0x00, 0x00, 0x00, 0x00, 0xFF, 0xFF };

            _ModuleCommunication.writeExt(_ModuleCommunication.CreateIdOutgoing(0xD900), ref txData, 8);

            startTime = DateTime.Now;

            // Only the arrival of a frame decides success here; rxData and length are reused from
            // the previous read.
            while ((1 != (readStatus = _ModuleCommunication.readExt(_ModuleCommunication.CreateIdIncoming(0xEE00, 0xFF), ref rxData, ref length, 0xFFFFFF)))
                   && (DateTime.Now < startTime.AddMilliseconds(TIMEOUT)))
            {
                Thread.Sleep(10);
            }

            if (1 != readStatus)
            {
                return FirmwareResult.TimeoutError;
            }
            return FirmwareResult.OK;
        }

        /// <summary>
        /// Parses one Intel HEX record, without its leading ':', using fixed offsets. Characters 0
        /// and 1 are the byte count, 2 to 5 the 16-bit address and 6 and 7 the type, followed by
        /// two hex digits per data byte and two for the checksum. Any parse error, short string or
        /// checksum mismatch is logged and rethrown as ArgumentException, which ends ReadFromFile.
        /// </summary>
        private DataRecord ParseDataRecordHex(string item)
        {
            Log.Trace("Parsing data record {0}", item);
            var dataRecord = new DataRecord();
            var dataPtr = 8;

            try
            {
                dataRecord.Type = byte.Parse(item.Substring(6, 2));
                dataRecord.Bytes = Int32.Parse(item.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                dataRecord.Address = Int32.Parse(item.Substring(2, 4), System.Globalization.NumberStyles.HexNumber);
                // Data length follows the count field. A record declaring 0x10 bytes reads 32 hex
                // digits starting at offset 8, and its checksum at offset 40.
                dataRecord.Data = new byte[dataRecord.Bytes];
                for (var ii = 0; ii < dataRecord.Bytes; ii++)
                {
                    dataRecord.Data[ii] = byte.Parse(item.Substring(dataPtr, 2), System.Globalization.NumberStyles.HexNumber);
                    dataPtr += 2;
                }

                var checksum = Int32.Parse(item.Substring(dataPtr, 2), System.Globalization.NumberStyles.HexNumber);

                var checkCheckSum = 0;
                for (var ii = 0; ii < dataRecord.Bytes; ii++)
                {
                    checkCheckSum += dataRecord.Data[ii];
                }
                // The checksum covers the count, both address bytes, the type and the data. For
                // count 0x02, address 0x0100, type 0x00 and data 0x12 0x34, the sum is 0x49, so
                // the expected checksum is (0x49 ^ 0xFF) + 1 = 0xB7.
                checkCheckSum += dataRecord.Type + dataRecord.Bytes + (dataRecord.Address & 0xFF) + ((dataRecord.Address >> 8) & 0xFF);
                if (checksum != ((((checkCheckSum & 0xFF) ^ 0xFF) + 0x01) & 0xFF))
                {
                    Log.Error("Invalid checksum");
                    throw new ArgumentException("Invalid checksum");
                }

                return dataRecord;

            }
            catch (Exception e)
            {
                // The checksum ArgumentException is caught here too. Every failure therefore
                // reaches the caller with the same message, with the original as the inner
                // exception.
                Log.ErrorException("Failed to parse datarecord " + item, e);
                throw new ArgumentException("Invalid data record in firmware file", e);
            }
        }
        #endregion Methods
    }
}
