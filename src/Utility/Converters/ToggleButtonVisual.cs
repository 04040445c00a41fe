/*
 * Decides whether a tree item's expand toggle is shown. Items directly inside a TreeView always
 * show it, and nested items show it only when they have children.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelbeRio.Utility.Converters
{
    public class ToggleButtonVisual : IValueConverter
    {
        public object Convert(object values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TreeViewItem item = values as TreeViewItem;
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(item);

            // A root item keeps its toggle even when it has no children.
            if (itemsControl is TreeView) return System.Windows.Visibility.Visible;

            if (item.HasItems) return System.Windows.Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();

        }
    }
}
