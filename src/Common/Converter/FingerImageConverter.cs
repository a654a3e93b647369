/*
 * Turns a bound value into a WPF Visibility: true shows the element, while null, false or text
 * that cannot be read as a boolean hides it. Converting back returns the incoming value unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using NORROLIO.Common.Helper;

namespace NORROLIO.Common.Converter
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class FingerImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {

                if (value == null)
                {
                    return Visibility.Hidden;
                }
                // Bools and the text "True" or "False" in any case convert; other text throws
                // FormatException, which is logged and hides the element.
                bool isReset = System.Convert.ToBoolean(value);
                return isReset ? Visibility.Visible : Visibility.Hidden;
            }
            catch (FormatException ex)
            {
                LogHelper.WriteException(ex);
                return Visibility.Hidden;
            }            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
