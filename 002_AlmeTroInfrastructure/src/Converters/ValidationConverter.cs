using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AlmeTro.Infrastructure.Converters
{
    /// <summary>
    /// Refuses the text that its Converter cannot convert back; IsRange reports the refusal as out of range.
    /// </summary>
    public class ValidationConverter : ValidationRule
    {
        public IValueConverter Converter { get; set; }

        public bool IsRange { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (Converter == null || Converter.ConvertBack(value, typeof(int), null, cultureInfo) != DependencyProperty.UnsetValue)
                return ValidationResult.ValidResult;
            return new ValidationResult(false, IsRange ? "Value out of range" : "Invalid value");
        }
    }
}
