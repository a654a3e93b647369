/*
 * Masks a bound string for display as a one-way WPF converter. Each character of the input becomes
 * one asterisk, and a null, non-string or empty value becomes a fixed eight-asterisk mask.
 */
namespace NORROLIO.Common.Converter
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Windows.Data;

    [ValueConversion(typeof(string), typeof(string))]
    public class PassWordConverter : IValueConverter
    {
        private const string DefaultKey = "********";
        private const string DefaulKeyChar = "*";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string input = value as string;
                // A non-string value arrives here as null through the 'as' cast, so it is masked
                // the same way as a missing one.
                if (input == null)
                {
                    return DefaultKey;
                }
                else
                {
                    if (string.IsNullOrEmpty(input))
                    {
                        return DefaultKey;
                    }
                    else
                    {
                        StringBuilder returnValue = new StringBuilder();
                        // The mask length follows the input, so "abc" yields "***".
                        for (int i = 0; i < input.Length; i++)
                        {
                            returnValue.Append(DefaulKeyChar);
                        }

                        return returnValue.ToString();
                    }
                }
            }
            catch (FormatException exp)
            {
                LogHelper.WriteException(exp);
                return System.Windows.Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack always throws, so any binding that uses this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
