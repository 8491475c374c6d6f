/*
 * Converts numbers between decimal and their raw network bytes, chosen by a DataType. Multi-byte
 * types go through BitConverter, so byte order follows the machine's endianness.
 * ConvertToNetworkData always returns four bytes and leaves unused high bytes zero, while
 * ConvertFromNetworkData reads only as many bytes as the type needs. A type not listed throws
 * ArgumentException in both directions.
 */
using System;
using AlmeTro.Infrastructure.Resources.Strings;

using Enums = AlmeTro.Infrastructure.Enums;

namespace AlmeTro.Infrastructure.Utilities
{
    public class DataConverter
    {
        ///<summary>
        /// Converts a byte array into a decimal
        ///</summary>
        ///<param name="dataType"></param>
        ///<param name="data"></param>
        public static decimal ConvertFromNetworkData(Enums.DataType dataType, byte[] data)
        {
            switch (dataType)
            {
                case Enums.DataType.type_BYTE:
                case Enums.DataType.type_USINT:
                    // One-byte unsigned types take the first byte unchanged; the array must hold
                    // at least as many bytes as the type needs, or the read throws.
                    return data[0];
                case Enums.DataType.type_WORD:
                case Enums.DataType.type_UINT:
                    return BitConverter.ToUInt16(data, 0);
                case Enums.DataType.type_DWORD:
                case Enums.DataType.type_UDINT:
                    return BitConverter.ToUInt32(data, 0);
                case Enums.DataType.type_SINT:
                    // SINT is carried with an offset of 127, so byte 0 reads as -127 and byte 127
                    // as 0, matching the +127 in ConvertToNetworkData.
                    return data[0] - 127;
                case Enums.DataType.type_INT:
                    return BitConverter.ToInt16(data, 0);
                case Enums.DataType.type_DINT:
                    return BitConverter.ToInt32(data, 0);
                case Enums.DataType.type_REAL:
                    // Converting a NaN or infinite float to decimal throws OverflowException.
                    return (decimal)BitConverter.ToSingle(data, 0);
                default:
                    throw new ArgumentException(Text.ConvertFromNetworkData_NumericTypeError, "dataType");
            }
        }

        ///<summary>
        /// Converts a decimal into an array of 4 bytes
        ///</summary>
        ///<param name="dataType"></param>
        ///<param name="value"></param>
        public static byte[] ConvertToNetworkData(Enums.DataType dataType, decimal value)
        {
            //4 bytes is the largest data type size
            byte[] data = new byte[4];
            switch (dataType)
            {
                case Enums.DataType.type_SINT:
                    // Casting a decimal to an integer drops the fraction and throws
                    // OverflowException when out of range, so -5 becomes byte 122 while -128
                    // throws.
                    data[0] = (byte)(value + 127);
                    break;
                case Enums.DataType.type_INT:
                    Array.Copy(BitConverter.GetBytes((Int16)value), data, 2);
                    break;
                case Enums.DataType.type_DINT:
                    Array.Copy(BitConverter.GetBytes((Int32)value), data, 4);
                    break;
                case Enums.DataType.type_BYTE:
                    data[0] = (byte)value;
                    break;
                case Enums.DataType.type_WORD:
                    Array.Copy(BitConverter.GetBytes((UInt16)value), data, 2);
                    break;
                case Enums.DataType.type_DWORD:
                    Array.Copy(BitConverter.GetBytes((UInt32)value), data, 4);
                    break;
                case Enums.DataType.type_REAL:
                    Array.Copy(BitConverter.GetBytes((Single)value), data, 4);
                    break;
                case Enums.DataType.type_USINT:
                    // Unsigned types pass through a signed integer first, so in an unchecked
                    // context a negative value wraps instead of throwing: -1 gives 255 here and
                    // 65535 for UINT.
                    data[0] = (byte)(Int32)value;
                    break;
                case Enums.DataType.type_UINT:
                    Array.Copy(BitConverter.GetBytes((UInt16)(Int32)value), data, 2);
                    break;
                case Enums.DataType.type_UDINT:
                    Array.Copy(BitConverter.GetBytes((UInt32)(Int64)value), data, 4);
                    break;
                default:
                    throw new ArgumentException(Text.ConvertToNetworkData_NumericTypeError, "dataType");
            }

            return data;
        }
    }
}
