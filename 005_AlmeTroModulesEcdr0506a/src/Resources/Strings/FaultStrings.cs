/*
 * Maps numeric fault codes to localized text by building resource keys and reading them from the
 * assembly's FaultStrings resources.
 */
using System;
using System.Text;
using System.Resources;

namespace AlmeTro.Modules.Ecdr0506a.Resources.Strings
{
    public class FaultStrings
    {
        private static ResourceManager resourceMan;


        private static ResourceManager ResourceManager
        {
            get
            {
                // Built on first access, then cached for every later lookup.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("AlmeTro.Modules.Ecdr0506a.Resources.Strings.FaultStrings", typeof(FaultStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }


        public static string GetSpnString(int spn)
        {
            String spnString = String.Format("FaultSPN{0}", spn);
            return ResourceManager.GetString(spnString);
        }

        public static string GetFmiString(int fmi)
        {
            // FMI is zero-padded to two digits, so 3 gives FaultFMI03, while SPN keys are
            // unpadded.
            String fmiString = String.Format("FaultFMI{0:D2}", fmi);
            return ResourceManager.GetString(fmiString);
        }
    }
}
