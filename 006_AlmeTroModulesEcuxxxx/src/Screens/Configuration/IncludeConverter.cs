/*
 * Converts between text and booleans for WPF bindings. Convert yields true only for "true" in any
 * letter case, and ConvertBack writes True or False.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
	public class IncludeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// A null value throws here through ToString; any unrecognised text becomes false.
			switch (value.ToString().ToLower())
			{
				case "true":
					return true;
				case "false":
					return false;
				default:
					return false;
			}
		}

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                if (((bool) value))
                {
                    return "True";
                }
                else
                {
                    return "False";
                }
            }
			return "False";
        }
    }
}
