/*
 * Reads and writes controller parameters over SDO through the communication object and turns the
 * raw bytes into display strings or decimals. Each Parm gives a hex index, a decimal sub-index and
 * a numeric data type code. TypeToValue decodes a received buffer by that code, and ValueToType
 * encodes a string value before a write. The read overloads differ in where the result goes: into
 * the Parm's ECUValue, with IsFlashed set or not, or into a decimal passed by ref.
 */
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
using System;
using System.Collections.ObjectModel;
using System.Text;

namespace AlmeTro.Modules.Ecuxxxx.Device
{
	public class OnlineData
	{
		/// <summary>
		/// Writes a fixed 4-byte constant to index 0x1010 (4112), sub-index 3, using the overload
		/// without a node id. It returns the write's result code.
		/// </summary>
		public static int FlashParameters(IModuleCommunicationInfo moduleCommunicationInfo)
		{
			int Index = int.Parse("1010", System.Globalization.NumberStyles.AllowHexSpecifier);
			int SubIndex = int.Parse("3", System.Globalization.NumberStyles.AllowHexSpecifier);
			int DataSize = 4;
			byte[] bytes = new byte[255];

			// BitConverter uses the machine's byte order, so on little-endian hardware the
			// constant's low byte goes first.
			Array.Copy(BitConverter.GetBytes(0x65766173u), bytes, 4);

			int result = moduleCommunicationInfo.WriteSDO(Index, SubIndex, bytes, DataSize);
			return result;
		}

		/// <summary>
		/// Writes the parameter's DefaultValue, and only while the device is connected. On a
		/// positive result the ECU value shows the default, and IsFlashed is cleared to mark it as
		/// not yet stored.
		/// </summary>
		public static void UpdateControlParameter(Parm parm, IModuleCommunicationInfo moduleCommunicationInfo)
		{
			if (moduleCommunicationInfo.IsConnected())
			{
				int ret = 0;
				byte[] lbuf = new byte[255];
				Array.Clear(lbuf, 0, 255);
				int size = 0;
				// For type 9, ValueToType replaces lbuf with a new 80-byte array through the ref
				// argument, so the write sends that array and not the 255-byte one.
				ValueToType(parm.DefaultValue, parm.DataType, ref lbuf, ref size);

				// The index is parsed as hex and the sub-index as decimal, so Index "2000" with
				// SubIndex "10" becomes 8192 and 10.
				ret = moduleCommunicationInfo.WriteSDO(moduleCommunicationInfo.CanNodeId, Convert.ToInt32(parm.Index, 16),
					Convert.ToInt32(parm.SubIndex, 10), lbuf, size);
				if (ret > 0)
				{
					parm.ECUValue = Convert.ToString(parm.DefaultValue);
					parm.IsFlashed = false;
				}
			}
		}

		/// <summary>
		/// Reads every parameter in turn and reuses one buffer, clearing it before each read so
		/// shorter replies leave no old bytes. Parameters whose read fails keep their previous
		/// ECUValue.
		/// </summary>
		public static void Read(ObservableCollection<Parm> parms, IModuleCommunicationInfo moduleCommunicationInfo)
		{
			byte id = 0;

			id = moduleCommunicationInfo.CanNodeId;

			int ret = 0;
			byte[] lbuf = new byte[255];
			int size = 0;
			foreach (Parm parm in parms)
			{
				Array.Clear(lbuf, 0, 255);
				ret = moduleCommunicationInfo.ReadSDO(id, Convert.ToInt32(parm.Index, 16), Convert.ToInt32(parm.SubIndex, 10),
					ref lbuf, ref size);
				if (ret > 0)
				{
					if (parm.DataType == 9)
					{
						// Type 9 is read as a UTF-8 string over the whole buffer, and the trailing
						// zero padding is trimmed off.
						parm.ECUValue = Encoding.UTF8.GetString(lbuf).TrimEnd('\0');
						parm.IsFlashed = true;
					}
					else if (parm.DataType == 8)
					{
						Double temp = BitConverter.ToSingle(lbuf, 0);
						// Type 8 is a 4-byte float shown in exponent form with five decimals, for
						// example 1234.5 gives "1.23450e+003".
						parm.ECUValue = temp.ToString("e5");
						parm.IsFlashed = true;
					}
					else
					{
						parm.ECUValue = Convert.ToString(TypeToValue(lbuf, Convert.ToInt32(parm.DataType)));
						parm.IsFlashed = true;
					}
				}
			}
		}

		/// <summary>
		/// Returns 1 without touching the bus for a null or hidden parameter, with MonitorData set
		/// to 0. Otherwise it returns the ReadSDO result, and MonitorData changes only when that
		/// result is positive.
		/// </summary>
		public static int Read(Parm parm, ref decimal MonitorData, IModuleCommunicationInfo moduleCommunicationInfo)
		{
			if (parm == null || parm.Hidden == "True")
			{
				MonitorData = (decimal) (0.0);
				return 1;
			}
			byte id = 0;

			id = moduleCommunicationInfo.CanNodeId;
			byte[] lbuf = new byte[255];
			int size = 0;
			int ret = moduleCommunicationInfo.ReadSDO(id, Convert.ToInt32(parm.Index, 16),
				Convert.ToInt32(parm.SubIndex, 10), ref lbuf, ref size);
			if (ret > 0)
			{
				MonitorData = TypeToValue(lbuf, Convert.ToInt32(parm.DataType));
				if ((Convert.ToString(parm.BitMonitor).Equals("True",
					StringComparison.CurrentCultureIgnoreCase) == true) ||
				    (Convert.ToString(parm.DataType).Equals("1", StringComparison.CurrentCultureIgnoreCase) == true))
				{
					// Bit mode reduces the value to one bit: BitIndex 3 gives mask 8, so a value
					// of 12 gives 1 and a value of 4 gives 0.
					if ((Convert.ToInt64(MonitorData) & (long) Math.Pow(2, parm.BitIndex)) > 0)
					{
						MonitorData = (decimal) 1.0;
					}
					else
					{
						MonitorData = (decimal) 0.0;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Like the collection read for a single parameter, but bit-mode values become
		/// "True"/"False" strings and IsFlashed is not changed.
		/// </summary>
		public static void Read(Parm parm, IModuleCommunicationInfo moduleCommunicationInfo)
		{
			byte id = 0;

			id = moduleCommunicationInfo.CanNodeId;
			byte[] lbuf = new byte[255];
			int size = 0;
			int ret = moduleCommunicationInfo.ReadSDO(id, Convert.ToInt32(parm.Index, 16), Convert.ToInt32(parm.SubIndex, 10),
				ref lbuf, ref size);
			if (ret > 0)
			{
				if (parm.DataType == 9)
				{
					parm.ECUValue = Encoding.UTF8.GetString(lbuf).TrimEnd('\0');
				}
				else if (parm.DataType == 8)
				{
					Double temp = BitConverter.ToSingle(lbuf, 0);
					parm.ECUValue = temp.ToString("e5");
				}
				else
				{
					decimal MonitorData = TypeToValue(lbuf, Convert.ToInt32(parm.DataType));
					if ((Convert.ToString(parm.BitMonitor).Equals("True",
						StringComparison.CurrentCultureIgnoreCase) == true) ||
					    (Convert.ToString(parm.DataType).Equals("1", StringComparison.CurrentCultureIgnoreCase) == true))
					{
						if ((Convert.ToInt32(MonitorData) & (int) Math.Pow(2, parm.BitIndex)) > 0)
						{
							parm.ECUValue = "True";
						}
						else
						{
							parm.ECUValue = "False";
						}
					}
					else
					{
						parm.ECUValue = Convert.ToString(MonitorData);
					}
				}
			}
		}

		public static void ClearECUValues(ObservableCollection<Parm> parms)
		{
			if (parms != null)
			{
				foreach (Parm parm in parms)
				{
					parm.ECUValue = null; //ECU Value
				}
			}
		}

		/// <summary>
		/// Decodes the start of the buffer by type code. Codes 5 and 10 are one unsigned byte, 6
		/// and 11 are a UInt16, and 7 and 12 are a UInt32. Code 2 is a signed byte, 1 and 3 are an
		/// Int16, 4 is an Int32 and 8 is a float. Any other code gives 0.
		/// </summary>
		private static decimal TypeToValue(byte[] data, int type)
		{
			decimal value = (decimal) 0.0;
			switch (type)
			{
				case 5:
					value = Convert.ToDecimal(data[0]);
					break;
				case 10:
					value = Convert.ToDecimal(data[0]);
					break;
				case 6:
					value = Convert.ToDecimal(BitConverter.ToUInt16(data, 0));
					break;
				case 11:
					value = Convert.ToDecimal(BitConverter.ToUInt16(data, 0));
					break;
				case 7:
					value = Convert.ToDecimal(BitConverter.ToUInt32(data, 0));
					break;
				case 12:
					value = Convert.ToDecimal(BitConverter.ToUInt32(data, 0));
					break;
				case 2:
					value = Convert.ToDecimal((SByte) data[0]);
					break;
				case 1:
				case 3:
					value = Convert.ToDecimal(BitConverter.ToInt16(data, 0));
					break;
				case 4:
					value = Convert.ToDecimal(BitConverter.ToInt32(data, 0));
					break;
				case 8:
					value = Convert.ToDecimal(BitConverter.ToSingle(data, 0));
					break;
				default:
					value = 0;
					break;
			}
			return value;
		}

		/// <summary>
		/// Mirrors TypeToValue's code table and sets datasize to the number of bytes to send.
		/// Convert throws when the string is not a number or does not fit the target type.
		/// </summary>
		private static void ValueToType(String value, int type, ref byte[] data, ref int datasize)
		{
			switch (type)
			{
				case 5:
					{
						data[0] = Convert.ToByte(value);
						datasize = 1;
						break;
					}
				case 10:
					{
						data[0] = Convert.ToByte(value);
						datasize = 1;
						break;
					}
				case 6:
					{
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(value)), data, 2);
						datasize = 2;
						break;
					}
				case 11:
					{
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(value)), data, 2);
						datasize = 2;
						break;
					}
				case 7:
					{
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(value)), data, 4);
						datasize = 4;
						break;
					}
				case 12:
					{
						Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(value)), data, 4);
						datasize = 4;
						break;
					}
				case 2:
					{
						Array.Copy(BitConverter.GetBytes(Convert.ToSByte(value)), data, 1);
						datasize = 1;
						break;
					}
				case 1:
				case 3:
					{
						Array.Copy(BitConverter.GetBytes(Convert.ToInt16(value)), data, 2);
						datasize = 2;
						break;
					}
				case 4:
					{
						Array.Copy(BitConverter.GetBytes(Convert.ToInt32(value)), data, 4);
						datasize = 4;
						break;
					}
				case 8:
					{
						Array.Copy(BitConverter.GetBytes(Convert.ToSingle(value)), data, 4);
						datasize = 4;
						break;
					}
				// The string is ASCII-encoded and resized to exactly 80 bytes, which pads it with
				// zeros or cuts it short. Because data is passed by ref, the caller's buffer is
				// replaced.
				case 9:
					{
						data = Encoding.ASCII.GetBytes(value);
						Array.Resize(ref data, 80);
						datasize = 80;
						break;
					}
				// Unknown codes send a single zero byte.
				default:
					{
						data[0] = 0;
						datasize = 1;
						break;
					}
			}
		}
	}
}
