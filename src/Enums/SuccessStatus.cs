namespace TrackPilotOrderUpload.Enums
{
    /// <summary>
    /// State of one status row; Default marks the placeholder row shown before the first upload.
    /// </summary>
    public enum SuccessStatus
    {
        Default,
        Success,
        Error,
        InProgress,
        InUse
    }
}
