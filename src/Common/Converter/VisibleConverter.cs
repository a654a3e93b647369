/*
 * Turns a bound value into a WPF Visibility for one-way bindings: null or false gives Collapsed,
 * true gives Visible.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace NORROLIO.Common.Converter
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class VisibleConverter : IValueConverter
    {
        
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                    if (value == null)
                    {
                        return Visibility.Collapsed;
                    }
                    // A string such as "abc" makes ToBoolean throw FormatException, which is
                    // logged below and also gives Collapsed; only that exception type is handled
                    // here.
                    bool boolValue = System.Convert.ToBoolean(value );
                    return boolValue ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (FormatException ex)
            {
                LogHelper.WriteException(ex);
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
