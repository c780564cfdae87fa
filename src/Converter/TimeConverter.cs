using ChoETL;
using System;
using System.Globalization;
using TrackPilotN.Business.Import.Exceptions;

namespace TrackPilotOrderUpload.Converter
{
    /// <summary>
    /// Turns a time cell into a TimeSpan, read in the format given as parameter or, without one,
    /// as the culture writes times, so 08:00 is eight o'clock.
    /// </summary>
    public class TimeConverter : IChoValueConverter
    {
        public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty cell gives no time.
            if (value == null)
                return null;

            if (value is object[] arr && arr.Length != 0)
            {
                var text = (string) arr[0];
                TimeSpan time;
                var isTime = parameter is string format
                    ? TimeSpan.TryParseExact(text, format, culture, out time)
                    : TimeSpan.TryParse(text, culture, out time);

                if (!isTime)
                    throw new CustomConverterException($"\"{text}\" ist keine gültige Zeitangabe.");

                return time;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan time)
                return time.ToString(parameter as string, culture);

            return value;
        }
    }
}
