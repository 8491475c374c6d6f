namespace AlmeTro.Modules.Evdr0201a.Resources.Strings {
    public class FaultStrings {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("AlmeTro.Modules.Evdr0201a.Resources.Strings.FaultStrings", typeof(FaultStrings).Assembly);
                }
                return resourceMan;
            }
        }
        public static string GetSpnString(int spn)
        {
            string str = string.Format("FaultSPN{0}", spn);
            return ResourceManager.GetString(str);
        }
        public static string GetFmiString(int fmi)
        {
            string str = string.Format("FaultFMI{0:D2}", fmi);
            return ResourceManager.GetString(str);
        }

    }
}
