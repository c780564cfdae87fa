/*
 * Exception type that adds nothing beyond the three standard Exception constructors, message and
 * inner exception included.
 */
namespace TrackPilotN.Business.Import.Exceptions
{
    class CustomConverterException : Exception
    {
        public CustomConverterException() { }

        public CustomConverterException(string message) : base(message) { }

        public CustomConverterException(string message, Exception innerException) : base(message, innerException) { }
    }
}
