/*
 * Turns an SPN value into text: the Description attribute on its enum member if present, otherwise
 * the member name. A value with no named member makes GetField return null, and the call throws.
 */
#region Using Directives
using System.ComponentModel;

#endregion

namespace AlmeTro.Modules.Evdr0201a.Enums
{
    public static class SPNExtensions
    {
        public static string ToDescriptionString(this SPN value)
        {
            var member = value.GetType().GetField(value.ToString());
            var att = (DescriptionAttribute[])member.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return att.Length > 0 ? att[0].Description : value.ToString();
        }
    }
}
