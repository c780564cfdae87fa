/*
 * Converts between a comma-separated CSV cell and a List<string> for ChoETL, splitting and
 * trimming on read and joining with plain commas on write.
 */
using ChoETL;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
 
namespace TrackPilotOrderUpload.Converter
{
    public class ListConverter : IChoValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return new List<string>();

            // Only the first array element is read, so "a, b ,c" becomes ["a","b","c"]; an empty
            // array or any other value passes through untouched.
            if (value is object[] arr && arr.Length != 0)
            {
                var list = ((string) arr[0]).Split(',')
                    .Select(e => e.Trim())
                    .ToList();
                
                return list;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is List<string> list)
                return string.Join(",", list);

            return value;
        }
    }
}
