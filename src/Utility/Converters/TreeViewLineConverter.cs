/*
 * Sizes the vertical connector line of a tree item. The last item in its parent gets a 13-unit
 * line anchored at the top, and other items return NaN so the line stretches to full height.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace BelbeRio.Utility.Converters
{
    public class TreeViewLineConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be a boxed double, values[2] the item container and values[3] the
            // Rectangle that draws the line. values[1] is not read.
            var length = (double)values[0];
            TreeViewItem item = values[2] as TreeViewItem;
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(item);

            // A container with no owning ItemsControl gets NaN, leaving the height automatic.
            if (itemsControl == null)
            {
                return double.NaN;
            }

            // For example, with 3 items the container at index 2 is the last one.
            var lastItem = (itemsControl.ItemContainerGenerator.IndexFromContainer(item) == itemsControl.Items.Count - 1);

            Rectangle myRectangle = values[3] as Rectangle;

            // Besides returning a height, this sets the Rectangle's alignment as a side effect.
            // The top-anchored short line ends partway down the last item.
            if (lastItem)
            {
                myRectangle.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                return 13.0;
            }
            else
            {
                myRectangle.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                return double.NaN;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
