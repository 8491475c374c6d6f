/*
 * Value converter that makes an element visible only while the bound value is null and collapses
 * it for any other value; ConvertBack only returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace AlmeTro.MainShell
{
    [ValueConversion(typeof(object), typeof(Boolean))]
    public class IsObjectNullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value == null) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
