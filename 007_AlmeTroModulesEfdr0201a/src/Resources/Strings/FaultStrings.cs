/*
 * Turns numeric fault codes into text from the embedded FaultStrings resource; each lookup builds
 * a key from a prefix and the number and asks a ResourceManager created on first use.
 */
using System.Resources;
using System.Text;

namespace AlmeTro.Modules.Efdr0201a.Resources.Strings
{
    public class FaultStrings
    {
        private static ResourceManager resourceMan = null;

        private static ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("AlmeTro.Modules.Efdr0201a.Resources.Strings.FaultStrings",
                        typeof (FaultStrings).Assembly);
                }
                return resourceMan;
            }
        }

        public static string GetSpnString(int spn)
        {
            string name = string.Format("FaultSPN{0}", spn);
            // Gives null when the resource has no entry for that key.
            return ResourceManager.GetString(name);
        }

        public static string GetFmiString(int fmi)
        {
            // FMI keys are zero-padded to two digits, so 5 looks up FaultFMI05, while SPN keys use
            // the plain number, so 110 looks up FaultSPN110.
            string name = string.Format("FaultFMI{0:D2}", fmi);
            return ResourceManager.GetString(name);
        }
    }

}
