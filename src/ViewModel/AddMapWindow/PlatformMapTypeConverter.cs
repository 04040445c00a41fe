/*
 * Turns a bound PlatformMapType into its Name for display, and any other value into null.
 */
using System;
using BelbeRio.Model;

namespace BelbeRio.ViewModel.AddMapWindow
{
    /// <summary>
    /// 服务来源转换为对应汉化名称
    /// </summary>
    public class PlatformMapTypeConverter : System.Windows.Data.IValueConverter
    {
        object System.Windows.Data.IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PlatformMapType mapType = value as PlatformMapType;
            if (mapType != null)
                return mapType.Name;

            return null;
        }

        /// <summary>
        /// Converting back always returns null, so a binding cannot write a type back from the
        /// displayed text.
        /// </summary>
        object System.Windows.Data.IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
