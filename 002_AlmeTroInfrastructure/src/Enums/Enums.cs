/*
 * Baud rate choices with display text in Description attributes, and numeric data type codes.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace AlmeTro.Infrastructure.Enums
{
    public enum ModbusBaudRate
    {
        [Description("57600")]
        Baud57600 = 57600
    }

    public enum BaudRate
    {
        /// <summary>
        /// These values count kilobits, as the Description text shows, whereas the Modbus value
        /// counts bits per second.
        /// </summary>
        [Description("250k")]
        Baud250 = 250,
        [Description("500k")]
        Baud500 = 500
    }

    public enum DataType
    {
        type_null = 0,
        type_LONG = 1,
        type_SINT = 2,
        type_INT = 3,
        type_DINT = 4,
        type_BYTE = 5,
        type_WORD = 6,
        type_DWORD = 7,
        type_REAL = 8,
        type_STRING = 9,
        type_USINT = 10,
        type_UINT = 11,
        type_UDINT = 12
    }
}
