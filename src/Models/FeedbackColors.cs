/*
 * Holds three optional color strings, and any of them may be null.
 */
namespace TrackPilotOrderUpload.Models;
public class FeedbackColors
{
    public string? BackgroundColor { get; set; }
    public string? BorderColor { get; set; }
    public string? FontColor { get; set; }
}
