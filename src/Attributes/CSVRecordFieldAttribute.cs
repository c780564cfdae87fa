using ChoETL;

namespace TrackPilotOrderUpload.Attributes
{
    /// <summary>
    /// Reads the property from the CSV column whose header is the given name.
    /// </summary>
    public class CSVRecordFieldAttribute : ChoCSVRecordFieldAttribute
    {
        public CSVRecordFieldAttribute(int position, string fieldName) : base(position)
        {
            FieldName = fieldName;
        }
    }
}
