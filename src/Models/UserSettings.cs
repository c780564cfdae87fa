/*
 * Holds the two per-user values that SettingsHelper saves to JSON.
 */
namespace TrackPilotOrderUpload.Models
{
    public class UserSettings
    {
        public string? OrderPath { get; set; }
        public string? ApiToken { get; set; }
    }
}
