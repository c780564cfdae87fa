/*
 * Defines the address record sent to or received from the API. A flag set at construction decides
 * whether IdleTime and CustomerType are written when Newtonsoft.Json or XmlSerializer serializes
 * the object, since both libraries honour ShouldSerialize methods.
 */
namespace TrackPilotOrderUpload.Models;
public class AddressApiModel
{
    /// <summary>
    /// Set only by the constructors. When it is false, the ShouldSerialize methods below leave
    /// their members out of the output.
    /// </summary>
    private readonly bool hasAdvancedOrderCreationModule;

    public AddressApiModel()
    {
        hasAdvancedOrderCreationModule = true;
    }
    public AddressApiModel(bool hasAdvancedOrderCreationModule)
    {
        this.hasAdvancedOrderCreationModule = hasAdvancedOrderCreationModule;
    }
    public int? Id { get; set; }
    public string ExternalId { get; set; }
    public string Name { get; set; }
    public string Street { get; set; }
    public string City { get; set; }
    public string PostalCode { get; set; }
    public string Country { get; set; }
    public double? Longitude { get; set; }
    public double? Latitude { get; set; }
    public string LocationQuality { get; set; }
    public bool? IsActive { get; set; }
    public bool? IsDepot { get; set; }
    public string Color { get; set; }
    public string Contact { get; set; }
    public string Phone { get; set; }
    public string CostCenter { get; set; }
    public string Info1 { get; set; }
    public string Info2 { get; set; }
    public string Info3 { get; set; }
    public TimeSpan? IdleTime { get; set; }
    /// <summary>
    /// Returns the construction flag, so an instance built with false omits IdleTime even when it
    /// has a value.
    /// </summary>
    public bool ShouldSerializeIdleTime()
    {
        return hasAdvancedOrderCreationModule;
    }
    public bool ShouldSerializeBlockedPeriods()
    {
        return hasAdvancedOrderCreationModule;
    }
    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public IEnumerable<string> AddressGroups { get; set; }
    public string CustomerType { get; set; }
    /// <summary>
    /// Uses the same flag as IdleTime, so the two members are always written or omitted together.
    /// </summary>
    public bool ShouldSerializeCustomerType()
    {
        return hasAdvancedOrderCreationModule;
    }
    public IEnumerable<string> Emails { get; set; }
}
