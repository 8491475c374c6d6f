using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using AlmeTro.Modules.Ecdr0506a.Resources.Strings;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// The active faults of the unit, decoded from the last DM1 message the status bar's poll copied in.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ActiveFaultsViewModel : Ecdr0506aWorkspaceBaseViewModel
    {
        public byte[] DM1_inData = new byte[1785];
        public int DM1_Response;

        public ObservableCollection<ActiveFaultsInfo> ActiveFaults { get; } = new ObservableCollection<ActiveFaultsInfo>();

        public void RefreshActiveFaults()
        {
            ActiveFaults.Clear();
            foreach (ActiveFaultsInfo fault in DecodeDtcs(DM1_inData, DM1_Response))
                ActiveFaults.Add(fault);
        }

        /// <summary>
        /// Decodes the DTCs of a DM1/DM2 message: two lamp bytes, then 4 bytes per DTC up to the
        /// first empty one. A failed receive gives "Communication Fault", an empty list "No Faults".
        /// </summary>
        public List<ActiveFaultsInfo> DecodeDtcs(byte[] data, int response)
        {
            var faults = new List<ActiveFaultsInfo>();
            if (response < 0)
                faults.Add(new ActiveFaultsInfo { SpnDescription = "Communication Fault", FmiDescription = "" });
            for (int i = 2; response > 0 && i + 3 < data.Length; i += 4)
            {
                if (i > 2 && data.Skip(i).Take(4).All(b => b == 0x00 || b == 0xFF))
                    break;
                uint spn = (uint)(((data[i + 2] & 0xE0) >> 5) * 65536 + data[i + 1] * 256 + data[i]);
                byte fmi = (byte)(data[i + 2] & 0x1F), occ = (byte)(data[i + 3] & 0x7F);
                if (occ == 0 && i == 2)
                {
                    faults.Add(new ActiveFaultsInfo { SpnDescription = "No Faults", FmiDescription = "" });
                    continue;
                }
                var proprietary = ProjectData?.ProprietaryFaults?.FirstOrDefault(p => p.Code == spn);
                faults.Add(new ActiveFaultsInfo
                {
                    SPN = spn,
                    SpnDescription = proprietary != null ? proprietary.Description : FaultStrings.GetSpnString((int)spn),
                    FMI = fmi,
                    FmiDescription = FaultStrings.GetFmiString(fmi),
                    Occ = occ
                });
            }
            return faults;
        }
    }
}
