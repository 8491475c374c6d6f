/*
 * Turns a bound value into true when it implements IOpenViewModel and into false otherwise,
 * including for null. Bound to ShellFileManager.OpenViewModel, it gives true exactly while an
 * active module is set. ConvertBack only returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using AlmeTro.Infrastructure.ModuleRequirements;


namespace AlmeTro.MainShell
{
    [ValueConversion(typeof(IOpenViewModel), typeof(Boolean))]
    public class OpenModuleToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is IOpenViewModel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
