/*
 * Looks up fault texts in this assembly's FaultStrings resource set, building keys from SPN and
 * FMI numbers. GetString returns null when no entry matches a key.
 */
#region Using Directives

using System.Resources;

#endregion Using Directives

namespace AlmeTro.Modules.Ecuxxxx.Resources.Strings
{
	// ReSharper disable once InconsistentNaming
	public class FaultStrings
	{
		#region Static Variables
		private static ResourceManager resourceMan;

		private static ResourceManager ResourceManager
		{
			
			get 
			{
				// Created on first use and then kept for all later lookups.
				if (object.ReferenceEquals(resourceMan, null)) 
				{
					resourceMan = new ResourceManager("AlmeTro.Modules.Ecuxxxx.Resources.Strings.FaultStrings", typeof(FaultStrings).Assembly);
					
				}
				return resourceMan;
			}
		}
		#endregion Static Variables
		
		public static string GetSpnString(int spn)
		{
            var spnName = string.Format("FaultSPN{0}", spn);
			return ResourceManager.GetString(spnName);
		}


        public static string GetFmiString(int fmi)
        {
            // D2 pads single digits: FMI 5 gives key FaultFMI05, while SPN 100 gives FaultSPN100.
            var fmiName = string.Format("FaultFMI{0:D2}", fmi);

            return ResourceManager.GetString(fmiName);
        }
	}
}
