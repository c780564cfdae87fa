/*
 * Defines the order payload sent to the API plus two small records for order files and per-entry
 * upload results. The order keeps a construction-time flag that decides, through the
 * ShouldSerializeAddress pattern, whether its nested address is written out.
 */
using System.Text.Json.Serialization;

namespace TrackPilotOrderUpload.Models
{
    public class OrderApiModel
    {

        /// <summary>
        /// Fixed at construction; the parameterless constructor, which ImportModelMapper's object
        /// initializer uses, leaves it false.
        /// </summary>
        private readonly bool hasCreatedAddressWithOrder;

        public OrderApiModel()
        {
            hasCreatedAddressWithOrder = false;
        }

        public OrderApiModel(bool hasCreatedAddressWithOrder)
        {
            this.hasCreatedAddressWithOrder = hasCreatedAddressWithOrder;
        }

        public int? Id { get; set; }
        /// <summary>
        /// Set by the mapper only when no Address object was built, linking the order by customer
        /// number instead of an embedded address.
        /// </summary>
        public string? ExternalAddressId { get; set; }
        public string? ExternalId { get; set; }
        public int? AddressId { get; set; }

        public DateTime? Date { get; set; }
        public TimeSpan? TimeWindow1From { get; set; }
        public TimeSpan? TimeWindow1To { get; set; }
        public TimeSpan? TimeWindow2From { get; set; }
        public TimeSpan? TimeWindow2To { get; set; }
        public TimeSpan? DurationOfStay { get; set; }
        public string? ExternalTourId { get; set; }
        public int? ExternalTourSequence { get; set; }
        public double? Weight { get; set; }
        public double? Quantity { get; set; }
        public double? Volume { get; set; }
        public string? Priority { get; set; }
        public string? Info1 { get; set; }
        public string? Info2 { get; set; }
        public string? Info3 { get; set; }
        public List<string>? Barcodes { get; set; }
        /// <summary>
        /// Plain bools, unlike the import row, so a missing flag is sent as false.
        /// </summary>
        public bool SignatureRequired { get; set; }
        public bool PhotoRequired { get; set; }
        public bool BarcodeRequired { get; set; }
        public bool CommentRequired { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public IEnumerable<string>? OrderAddressGroups { get; set; }
        public DeliveryAddressModel? DeliveryAddress { get; set; }

        /// <summary>
        /// Serializers that honour the ShouldSerialize naming pattern, such as Json.NET, call this
        /// to decide whether to write Address; other properties are unaffected.
        /// </summary>
        public bool ShouldSerializeAddress()
        {
            return hasCreatedAddressWithOrder;
        }

        public AddressApiModel? Address {get;set;}

        public bool? ArrivalPredictionAllowed { get; set; }
        public bool? IsActiveOrder { get; set; }
    }

    public class OrderFile
    {
        public string Path { get; set; }
        public string Name { get; set; }
    }

    public class UploadRequestModel
    {
        /// <summary>
        /// All result fields are strings except IsLastEntry, so values such as dates and indexes
        /// are stored already formatted.
        /// </summary>
        public string Date { get; set; }
        public string FileName{ get; set; }
        public string Success { get; set; }
        public string ErrorField { get; set; }
        public string ErrorFileIndex { get; set; }
        public string ErrorReason { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorExternalId { get; set; }
        public bool IsLastEntry { get; set; }
    }
}
