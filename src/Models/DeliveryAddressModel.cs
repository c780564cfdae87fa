/*
 * Holds a delivery address. Longitude and Latitude are nullable, so a delivery address can have no
 * coordinates.
 */
namespace TrackPilotOrderUpload.Models;
public class DeliveryAddressModel
{
    public string Street { get; set; }
    public string PostalCode { get; set; }
    public string City { get; set; }
    public string Country { get; set; }
    public double? Longitude { get; set; }
    public double? Latitude { get; set; }
}
