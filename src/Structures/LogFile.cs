/*
 * Groups a result's success flag, code, message, resource, date and file name with its
 * record-level field errors.
 */
using System.Collections.Generic;

namespace TrackPilotOrderUpload.Structures
{
    public class LogFile
    {
        public IEnumerable<FieldError> Errors { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
        public string Resource { get; set; }
        public string Date { get; set; }
        public string FileName { get; set; }
        public bool IsSuccess { get; set; }
    }
}
