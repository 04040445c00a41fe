/*
 * Turns a double into text for display and parses text back into a double. Values within 0.000001
 * of zero show as "0". Text that is empty, blank or not a number converts back to null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelbeRio.Utility.Converters
{
    public class DoubleStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double dbValue)
            {             
                // Rounds tiny values, including negative zero, to plain zero before formatting.
                // For example, -1E-07 would otherwise show as "-1E-07" and now shows as "0".
                if (System.Math.Abs(dbValue - 0.0) < 0.000001)
                {
                    dbValue = 0.0;
                }
                return dbValue.ToString();
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            if (null != str && !string.IsNullOrWhiteSpace(str))
            {
                var result = double.TryParse(str, out var v);
                if (result)
                {
                    return v;
                }
            }

            // Null, blank and unparsable strings all end here, so the binding gets null rather
            // than an exception.
            return null;
        }
    }
}
