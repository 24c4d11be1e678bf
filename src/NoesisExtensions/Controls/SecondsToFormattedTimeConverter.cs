/*
 * Turns a playback time in seconds into an m:ss label for binding, and shows NaN as an empty
 * string. Only the minutes and seconds components of the TimeSpan are used, so 3725 seconds
 * (1:02:05) is shown as 2:05.
 */
using System;
using System.Globalization;
using Noesis;

namespace NoesisExtensions.Controls
{
    public class SecondsToFormattedTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double seconds = (double)value;

            if (double.IsNaN(seconds))
            {
                return "";
            }

            TimeSpan time = TimeSpan.FromSeconds(seconds);
            return string.Format("{0:D1}:{1:D2}", time.Minutes, time.Seconds);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
