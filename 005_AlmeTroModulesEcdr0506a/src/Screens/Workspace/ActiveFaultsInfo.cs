namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// One diagnostic trouble code of a DM1 or DM2 message, with its descriptions.
    /// </summary>
    public class ActiveFaultsInfo
    {
        public uint SPN { get; set; }
        public string SpnDescription { get; set; }
        public byte FMI { get; set; }
        public string FmiDescription { get; set; }
        public byte Occ { get; set; }
    }
}
