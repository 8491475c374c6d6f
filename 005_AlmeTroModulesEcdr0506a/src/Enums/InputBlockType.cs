namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    /// <summary>
    /// Block types by the high byte of a block ID; the memory bar counts the types from
    /// InputBlockType_First up to InputBlockType_Last.
    /// </summary>
    public enum InputBlockType
    {
        InputBlockType_First = 0x0200,
        Macro = 0x1300,
        InputBlockType_Last = 0x1600
    }
}
