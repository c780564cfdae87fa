/*
 * Holds one record-level error: the record index, external id, reason and message.
 */
namespace TrackPilotOrderUpload.Structures
{
    public class FieldError
    {
        public int DataIndex { get; set; }
        public string ExternalId { get; set; }
        public string Reason { get; set; }
        public string Message { get; set; }
    }
}
