// Replacement for the ChoETL CSV reader (ChoETL is not served by NuGet here). It holds only what
// the app calls and hands the CSV parsing to CsvHelper. The first record is always the header, and
// a column is read into the field whose FieldName equals its header.
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using CsvHelper;
using CsvHelper.Configuration;

namespace ChoETL
{
    public class ChoCSVReader<T> : IEnumerable<T>, IDisposable where T : class, new()
    {
        private readonly StreamReader streamReader;
        private CsvParser parser;
        private PropertyInfo[] columnFields;
        private int row;

        public ChoCSVReader(Stream stream, ChoCSVRecordConfiguration configuration = null)
        {
            streamReader = new StreamReader(stream);
            Configuration = configuration ?? new ChoCSVRecordConfiguration();
        }

        public ChoCSVRecordConfiguration Configuration { get; }

        public ChoCSVReaderContext Context { get; } = new ChoCSVReaderContext();

        public ChoCSVReader<T> Configure(Action<ChoCSVRecordConfiguration> action)
        {
            action(Configuration);
            return this;
        }

        /// <summary>
        /// Returns the next record, or null at the end of the data.
        /// </summary>
        public T Read()
        {
            if (parser == null)
            {
                ReadHeader();
            }

            var cells = parser.Read();
            if (cells == null)
            {
                return null;
            }

            row++;
            if (cells.Length < columnFields.Length && Configuration.ThrowAndStopOnMissingField)
            {
                throw new ChoReaderException($"Row {row}: {columnFields.Length} fields expected, {cells.Length} found.");
            }

            var record = new T();
            for (var i = 0; i < cells.Length && i < columnFields.Length; i++)
            {
                if (columnFields[i] != null)
                {
                    SetField(record, columnFields[i], cells[i]);
                }
            }

            return record;
        }

        private void ReadHeader()
        {
            var csvConfiguration = new CsvConfiguration(Configuration.Culture)
            {
                Delimiter = Configuration.Delimiter,
                IgnoreBlankLines = Configuration.IgnoreEmptyLine,
                BadDataFound = null
            };
            parser = new CsvParser(streamReader, csvConfiguration);
            row = 1;

            var comparison = Configuration.FileHeaderConfiguration.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var fields = typeof(T).GetProperties()
                .Select(p => (Property: p, Attribute: p.GetCustomAttribute<ChoCSVRecordFieldAttribute>()))
                .Where(f => f.Attribute != null)
                .Select(f => (f.Property, Name: f.Attribute.FieldName ?? f.Property.Name))
                .ToList();

            var header = parser.Read() ?? Array.Empty<string>();
            columnFields = new PropertyInfo[header.Length];
            var headers = new List<string>();
            for (var i = 0; i < header.Length; i++)
            {
                var name = header[i].Trim();
                var field = fields.FirstOrDefault(f => string.Equals(f.Name, name, comparison));
                columnFields[i] = field.Property;
                if (name.Length != 0 || !Configuration.FileHeaderConfiguration.IgnoreColumnsWithEmptyHeader)
                {
                    headers.Add(field.Property != null ? field.Name : name);
                }
            }

            Context.Headers = headers.ToArray();
        }

        private void SetField(T record, PropertyInfo property, string text)
        {
            try
            {
                var converter = property.GetCustomAttribute<ChoTypeConverterAttribute>();
                if (converter != null)
                {
                    var valueConverter = (IChoValueConverter)Activator.CreateInstance(converter.ConverterType);
                    var value = text.Length == 0 ? null : new object[] { text };
                    property.SetValue(record, valueConverter.Convert(value, property.PropertyType, converter.Parameters, Configuration.Culture));
                }
                else if (text.Length != 0)
                {
                    property.SetValue(record, ConvertText(text, property.PropertyType));
                }
            }
            catch (Exception ex)
            {
                var error = new ChoReaderException($"Row {row}: '{text}' could not be converted for field '{property.Name}'. {ex.Message}", ex);
                if (Configuration.ErrorMode == ChoErrorMode.ThrowAndStop)
                {
                    throw error;
                }

                Trace.TraceWarning(error.Message);
            }
        }

        private object ConvertText(string text, Type type)
        {
            if (type.IsArray)
            {
                var parts = text.Split(',');
                var array = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (var i = 0; i < parts.Length; i++)
                {
                    array.SetValue(ConvertText(parts[i].Trim(), type.GetElementType()), i);
                }

                return array;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            if (text.Length == 0)
            {
                return null;
            }

            if (type == typeof(string))
            {
                return text;
            }

            if (type == typeof(bool))
            {
                return text == "1" || (text != "0" && bool.Parse(text));
            }

            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, Configuration.Culture);
            }

            return Convert.ChangeType(text, type, Configuration.Culture);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var record = Read(); record != null; record = Read())
            {
                yield return record;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
            parser?.Dispose();
            streamReader.Dispose();
        }
    }

    public class ChoCSVReaderContext
    {
        /// <summary>
        /// The header cells in their columns' order once the header is read, else null; with
        /// IgnoreColumnsWithEmptyHeader, empty ones are left out.
        /// </summary>
        public string[] Headers { get; set; }
    }

    public class ChoCSVRecordConfiguration
    {
        public string Delimiter { get; set; } = ",";
        public bool ThrowAndStopOnMissingField { get; set; } = true;
        public ChoCSVFileHeaderConfiguration FileHeaderConfiguration { get; } = new ChoCSVFileHeaderConfiguration();
        public bool IgnoreEmptyLine { get; set; }
        public ChoErrorMode ErrorMode { get; set; } = ChoErrorMode.ThrowAndStop;
        /// <summary>
        /// ObjectValidationMode is never read in this stub, so records come back unchecked. ChoETL,
        /// unlike this stub, checks each member's validation attributes under MemberLevel.
        /// </summary>
        public ChoObjectValidationMode ObjectValidationMode { get; set; }
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        // CsvHelper reads line breaks inside quoted cells and skips nothing for the rest, so
        // these settings are taken as they are set.
        public bool MayContainEOLInData { get; set; }
        public bool IgnoreIfNoRecordTypeFound { get; set; }
        public bool IgnoreDuplicateFields { get; set; }
    }

    public class ChoCSVFileHeaderConfiguration
    {
        /// <summary>
        /// HasHeaderRecord is never read in this stub: ReadHeader takes the first record as the
        /// header even when it is false. ChoETL, unlike this stub, then reads that line as data.
        /// </summary>
        public bool HasHeaderRecord { get; set; } = true;
        public bool IgnoreCase { get; set; }
        // Empty headers never match a field, so their columns are never read; with
        // IgnoreColumnsWithEmptyHeader they are also left out of Context.Headers.
        public bool IgnoreHeader { get; set; }
        public bool IgnoreColumnsWithEmptyHeader { get; set; }
    }

    public class ChoReaderException : ApplicationException
    {
        public ChoReaderException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
