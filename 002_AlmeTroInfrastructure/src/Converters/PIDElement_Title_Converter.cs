using System;
using System.Globalization;
using System.Windows.Data;

namespace AlmeTro.Infrastructure.Converters
{
    /// <summary>
    /// The title of a PID settings view from its element index (0 is PID 1); no title while no element is chosen.
    /// </summary>
    public class PIDElement_Title_Converter : IValueConverter
    {
        public static readonly PIDElement_Title_Converter Instance = new PIDElement_Title_Converter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int element = System.Convert.ToInt32(value, culture);
            return element >= 0 && element < 255 ? "PID " + (element + 1) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
