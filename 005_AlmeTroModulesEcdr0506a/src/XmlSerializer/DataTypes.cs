namespace AlmeTro.Modules.Ecdr0506a.XmlSerializer
{
    /// <summary>
    /// Data type codes of a Parm, as the DataConverter reads them.
    /// </summary>
    public static class DataTypes
    {
        public const byte UInt16 = (byte)Infrastructure.Enums.DataType.type_WORD;
    }
}
