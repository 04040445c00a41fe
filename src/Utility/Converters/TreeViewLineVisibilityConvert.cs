/*
 * Hides the connector line for items directly inside a TreeView and for containers with no owning
 * ItemsControl. All other nested items show it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelbeRio.Utility.Converters
{
    public class TreeViewLineVisibilityConvert : IValueConverter
    {
        public object Convert(object values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TreeViewItem item = values as TreeViewItem;
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(item);

            // A child of another TreeViewItem has that item as its ItemsControl, so it falls
            // through to Visible.
            if (itemsControl is TreeView || itemsControl == null)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();

        }
    }
}
