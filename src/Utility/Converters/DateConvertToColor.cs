/*
 * Picks the text brush for a calendar day button: idle weekend days get red, and every other day
 * gets dark grey.
 */
using System;
using System.Windows.Data;

namespace BelbeRio.Utility.Converters
{
    public class DateConvertToColor : IValueConverter
    {
        public object Convert(object values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be the CalendarDayButton itself, with a DateTime DataContext.
            // Any other type makes these casts throw.
            System.Windows.Controls.Primitives.CalendarDayButton dayButton = (System.Windows.Controls.Primitives.CalendarDayButton)values;
            DateTime dateTime = (DateTime)dayButton.DataContext;

            // Hover, selection and blackout take precedence. For example, a Saturday under the
            // mouse gets the grey brush.
            if (!dayButton.IsMouseOver && !dayButton.IsSelected && !dayButton.IsBlackedOut && (dateTime.DayOfWeek == DayOfWeek.Saturday || dateTime.DayOfWeek == DayOfWeek.Sunday))
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 47, 47));
            else
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 51, 51, 51));
        }

        /// <summary>
        /// One-way converter; converting back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
