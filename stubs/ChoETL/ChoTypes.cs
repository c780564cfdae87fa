// Replacement for the ChoETL types the app names (ChoETL is not served by NuGet here): the field
// and converter attributes, the converter interface, the reader's modes and the encoding check.
using System.Globalization;
using System.Text;

namespace ChoETL
{
    public interface IChoValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// Reads the property through the converter, which gets the cell as an object[] holding its
    /// text, or null for an empty cell, and this attribute's Parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ChoTypeConverterAttribute : Attribute
    {
        public ChoTypeConverterAttribute(Type converterType)
        {
            ConverterType = converterType;
        }

        public Type ConverterType { get; }
        public string Parameters { get; set; }
    }

    /// <summary>
    /// Marks a property as a CSV field, read from the column whose header is FieldName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ChoCSVRecordFieldAttribute : Attribute
    {
        public ChoCSVRecordFieldAttribute(int fieldPosition)
        {
            FieldPosition = fieldPosition;
        }

        public int FieldPosition { get; }
        public string FieldName { get; set; }
    }

    public enum ChoErrorMode
    {
        ThrowAndStop,
        ReportAndContinue
    }

    public enum ChoObjectValidationMode
    {
        MemberLevel
    }

    public static class ChoFile
    {
        /// <summary>
        /// A byte-order mark decides; else UTF-8 when the bytes are valid UTF-8, else Windows-1252,
        /// as Excel writes CSV on a German Windows.
        /// </summary>
        public static Encoding GetEncodingFromFile(string path)
        {
            using var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), new UTF8Encoding(false, true), true);
            try
            {
                reader.ReadToEnd();
                return reader.CurrentEncoding;
            }
            catch (DecoderFallbackException)
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                return Encoding.GetEncoding(1252);
            }
        }
    }
}
