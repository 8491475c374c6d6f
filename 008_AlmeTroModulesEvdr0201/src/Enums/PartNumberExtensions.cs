/*
 * Reads the Description attribute of an ExDR0201Type member for display.
 */
using System.ComponentModel;

namespace AlmeTro.Modules.Evdr0201.Enums
{
    /// <summary>
    /// Missing extensions method for ExDR0201Type
    /// </summary>
    public static class PartNumberExtensions
    {
        public static string ToDescriptionString(this ExDR0201Type value)
        {
            // value.ToString() names the enum field to look up; if it carries a
            // DescriptionAttribute the first one's text is returned, otherwise the member name
            // itself.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }
}
