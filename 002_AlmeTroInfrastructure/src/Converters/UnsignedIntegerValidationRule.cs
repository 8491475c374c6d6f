/*
 * Validates input by turning it into text with the given culture and parsing that text as a uint.
 */
using System.Globalization;
using System.Windows.Controls;

namespace AlmeTro.Infrastructure.Converters
{
    /// <summary>
    /// Accepts only a whole number that is not negative.
    /// </summary>
    public class UnsignedIntegerValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            uint number;
            // NumberStyles.None refuses signs, spaces and group separators, so "-0", " 5" and
            // "1,000" fail, as does any value above 4294967295.
            return uint.TryParse(System.Convert.ToString(value, cultureInfo), NumberStyles.None, cultureInfo, out number)
                ? ValidationResult.ValidResult
                : new ValidationResult(false, "Enter a whole number of 0 or more");
        }
    }
}
