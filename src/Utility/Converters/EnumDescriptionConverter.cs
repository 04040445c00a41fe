using System;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Windows.Data;

namespace BelbeRio.Utility.Converters
{
    /// <summary>
    /// Shows an enum value by its Description attribute, falling back to the member name; this
    /// converter works one way only.
    /// </summary>
    public class EnumDescriptionConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
                        
            if (value is Enum enumValue)
            {
                return GetEnumDescription(enumValue);
            }
            else
            {
                return null;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        private string GetEnumDescription(Enum enumObj)
        {
            // For a flags combination or an undefined value, the ToString name has no field, so
            // field is null and the next line throws.
            FieldInfo field = enumObj.GetType().GetField(enumObj.ToString());//获取FieldInfo对象
            object[] attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            //返回所有的Attribute，有可能会有多个。
            if (attributes.Length == 0)　　//不存在的情况下
            {
                return enumObj.ToString();
            }
            // Only DescriptionAttribute is asked for, so the first one found is taken.
            DescriptionAttribute attribute = attributes[0] as DescriptionAttribute;
            return attribute.Description;//如果存在，返回
        }
    }
}
