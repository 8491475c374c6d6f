using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AlmeTro.Infrastructure.Converters
{
    /// <summary>
    /// A 16-bit word shown signed (-32768..32767); text that is no such number converts back to UnsetValue.
    /// </summary>
    public class NegativeWord_Converter : IValueConverter
    {
        public static readonly NegativeWord_Converter Instance = new NegativeWord_Converter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return unchecked((short)System.Convert.ToInt32(value, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            short word;
            return short.TryParse(value as string, NumberStyles.Integer, culture, out word) ? (object)(int)word : DependencyProperty.UnsetValue;
        }
    }
}
