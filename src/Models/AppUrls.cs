/*
 * Holds the application URLs. ImportService posts orders to ApiUrl.
 */
namespace TrackPilotOrderUpload.Models;
public class AppUrls
{
    public string ApiUrl { get; set; }
    public string RepoUrl { get; set; }
}
