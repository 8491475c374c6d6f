/*
 * Declares an empty public class with no members or behaviour.
 */
#region Using Directives



#endregion Using Directives

namespace AlmeTro.Modules.Ecuxxxx.Firmware
{
	public class FirmwareVersion
	{
	}
}
