/*
 * Holds one timestamped sample of four integer values. The class gives the values no meaning of
 * its own and raises no change notifications.
 */
namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    using System;

    /// <summary>
    /// MonitorProgressData
    /// </summary>
    public class MonitorProgressData
    {
        public DateTime TimeStamp { get; set; }
        public int Data1 { get; set; }
        public int Data2 { get; set; }
        public int Data3 { get; set; }
        public int Data4 { get; set; }        
    }
}
