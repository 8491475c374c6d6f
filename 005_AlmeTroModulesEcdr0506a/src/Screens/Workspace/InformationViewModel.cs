/*
 * View model for the information screen that shows and edits the device security key and
 * description. The key getter shows "None" for the stored value 0xFFFF and masks any other value.
 * The setter turns typed text into a 16-bit key, writes it to the SecurityKey parameter and keeps
 * the text in the project.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.Device;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
	/// <summary>
	/// Class InformationViewModel.
	/// </summary>
	[Export]
	public class InformationViewModel : Ecdr0506aWorkspaceBaseViewModel
	{
		/// <summary>
		/// The _module communication
		/// </summary>
		private IModuleCommunicationInfo _ModuleCommunication;

		/// <summary>
		/// Gets or sets the module communication.
		/// </summary>
		/// <value>The module communication.</value>
		[Import]
		public IModuleCommunicationInfo ModuleCommunication
		{
			get
			{
				return _ModuleCommunication;
			}
			set
			{
				SetProperty(ref _ModuleCommunication, value);
			}
		}

		/// <summary>
		/// Gets or sets the security key.
		/// </summary>
		/// <value>The security key.</value>
		public string SecurityKey
		{
			get
			{
				// The caller name "SecurityKey" is registered, so later changes to this parameter
				// raise PropertyChanged for this property.
				Parm parm = GetAndMonitorParameter(SPN.SecurityKey);
				if (parm != null)
				{
					if (parm.DefaultValue == 0xffff)
						return "None";
				}
				return "******";
			}
			set
			{
				Parm parm = GetAndMonitorParameter(SPN.SecurityKey);
				if (parm != null)
				{
					int sKey = 0;
					if (value.ToLower() == "none")
					{
						sKey = 0xFFFF;
						ProjectData.Security = string.Empty;
					}
					else
					{
						
						// Text made only of asterisks, which is the masked display, leaves alt
						// true, and so does empty text. In that case the stored key is kept, with
						// 0 turned into 0xFFFF.
						bool alt = true;
						for (var idx = 0; idx < value.Length; idx++)
						{
							if (value[idx] != '*')
							{
								alt = false;
								break;
							}
						}
						if (alt || value == "" || value == string.Empty)
						{
							sKey = parm.DefaultValue == 0x0000 ? 0xFFFF : (int) parm.DefaultValue;
						}
						else
						{
							ProjectData.Security = value;

							int chkSum = 0, wordval = 0;
							int idx = 0, len = value.Length;
							// Characters are paired into little-endian words, and an odd last
							// character is added alone. Carries are folded back into 16 bits. For
							// example, "AB" gives 0x41 + (0x42 << 8) = 0x4241, so the key is
							// ~0x4241 & 0xFFFF = 0xBDBE.
							while (idx < len)
							{
								if ((len - idx) == 1)
								{
									chkSum += (int) value[idx];
									idx++;
								}
                
								if ((len - idx) >= 2)
								{
									wordval = (int)value[idx] + ((int) value[idx + 1] << 8);
									chkSum += wordval;  /* accumulate checksum */
									idx += 2;
								}

								/* compute word checksum carries */
								while (chkSum > 0xFFFF)
									chkSum = (chkSum & 0xFFFF) + ((chkSum >> 16) & 0xFFFF);

							}
							// Complementing 0 would give 0xFFFF, the "None" value, so both edge
							// sums use the fixed key 0xAB55 instead.
							if (chkSum == 0 || chkSum == 0xFFFF)
								sKey = 0xAB55;
							else sKey = ~chkSum & 0xFFFF;

							ProjectData.Security = value;
						
						}

					}
					parm.DefaultValue = sKey;
				}
				// Raised even when the parameter is missing.
				FirePropertyChanged("SecurityKey");
			}
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get
			{
				return ProjectData.Description.Info;
			}
			set
			{
				ProjectData.Description.Info = value;
				// The same text goes to both the project and the service tool data.
				ServiceToolData.Description.Info = value;
			}
		}
	}
}
