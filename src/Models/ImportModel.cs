/*
 * Describes one row of the order import file: each property carries a CSVRecordField attribute
 * with a number and its own name, and nullable types let empty cells stay null. Comma-separated
 * cells for groups and barcodes become trimmed string lists through ListConverter, and time cells
 * go through TimeConverter. ImportModelMapper reads these properties to build the order, its
 * address and its delivery address.
 */
using ChoETL;
using System;
using System.Collections.Generic;
using TrackPilotOrderUpload.Attributes;
using TrackPilotOrderUpload.Mapper;

namespace TrackPilotOrderUpload.Models
{
    public class ImportModel
    {
        #region CSV

        /// <summary>
        /// Becomes the order's ExternalId in the API model.
        /// </summary>
        [CSVRecordField(9, nameof(OrderNumber))]
        public string OrderNumber { get; set; }
        /// <summary>
        /// Feeds two places in the mapper: the address's ExternalId, or the order's
        /// ExternalAddressId when the row has no address text.
        /// </summary>
        [CSVRecordField(12, nameof(Customernumber))]
        public string Customernumber { get; set; }
        /// <summary>
        /// Name, Street, City, Zip and Country are string cells, so any one of them being filled is
        /// enough for the mapper to build an address.
        /// </summary>
        [CSVRecordField(15, nameof(Name))]
        public string Name { get; set; }
        [CSVRecordField(18, nameof(Street))]
        public string Street { get; set; }
        [CSVRecordField(21, nameof(City))]
        public string City { get; set; }
        [CSVRecordField(24, nameof(Zip))]
        public string Zip { get; set; }
        [CSVRecordField(27, nameof(Country))]
        public string Country { get; set; }
        /// <summary>
        /// Coordinates are carried onto the address but never decide on their own whether it
        /// exists.
        /// </summary>
        [CSVRecordField(30, nameof(Longitude))]
        public double? Longitude { get; set; }
        [CSVRecordField(33, nameof(Latitude))]
        public double? Latitude { get; set; }
        /// <summary>
        /// A cell such as "north, south" is parsed into ["north", "south"], and a null value
        /// becomes an empty list.
        /// </summary>
        [CSVRecordField(36, nameof(AddressGroups))]
        [ChoTypeConverter(typeof(Converter.ListConverter))]
        public List<string>? AddressGroups { get; set; }
        /// <summary>
        /// Same list parsing as AddressGroups, but these groups go to the order rather than the
        /// address.
        /// </summary>
        [CSVRecordField(40, nameof(AddressGroupsOrder))]
        [ChoTypeConverter(typeof(Converter.ListConverter))]
        public List<string>? AddressGroupsOrder { get; set; }
        /// <summary>
        /// IsActiveOrder goes to the order, while IsActive below goes to the address.
        /// </summary>
        [CSVRecordField(44, nameof(IsActiveOrder))]
        public bool? IsActiveOrder { get; set; }
        [CSVRecordField(47, nameof(IsActive))]
        public bool? IsActive { get; set; }
        [CSVRecordField(50, nameof(Contact))]
        public string? Contact { get; set; }
        [CSVRecordField(53, nameof(Contactphone))]
        public string? Contactphone { get; set; }
        /// <summary>
        /// Kept as a single string here; the mapper splits it on commas when building the address.
        /// </summary>
        [CSVRecordField(56, nameof(Emails))]
        public string? Emails { get; set; }
        [CSVRecordField(59, nameof(CostCenter))]
        public string? CostCenter { get; set; }
        [CSVRecordField(62, nameof(TourIdOrder))]
        public string? TourIdOrder { get; set; }
        /// <summary>
        /// Maps to ExternalTourSequence, alongside TourIdOrder mapping to ExternalTourId.
        /// </summary>
        [CSVRecordField(65, nameof(SequenceOrder))]
        public int? SequenceOrder { get; set; }
        [CSVRecordField(68, nameof(OrderDate))]
        public DateTime? OrderDate { get; set; }
        [CSVRecordField(71, nameof(AddressInfo1))]
        public string? AddressInfo1 { get; set; }
        [CSVRecordField(74, nameof(AddressInfo2))]
        public string? AddressInfo2 { get; set; }
        [CSVRecordField(77, nameof(AddressInfo3))]
        public string? AddressInfo3 { get;set; }

        [CSVRecordField(80, nameof(OrderInfo1))]
        public string? OrderInfo1 { get; set; }
        [CSVRecordField(83, nameof(OrderInfo2))]
        public string? OrderInfo2 { get; set; }
        [CSVRecordField(86, nameof(OrderInfo3))]
        public string? OrderInfo3 { get; set; }
        /// <summary>
        /// The converter parameter is a TimeSpan custom format in which the backslashes escape the
        /// colons, describing values like 0:45:00; the four window properties below pass no
        /// parameter.
        /// </summary>
        [CSVRecordField(89, nameof(IdleTimeOrder))]
        [ChoTypeConverter(typeof(Converter.TimeConverter), Parameters = @"h\:mm\:ss")]
        public TimeSpan? IdleTimeOrder { get; set; }
        /// <summary>
        /// The first and second windows map to TimeWindow1From/To and TimeWindow2From/To on the
        /// order.
        /// </summary>
        [CSVRecordField(93, nameof(WindowFrom1))]
        [ChoTypeConverter(typeof(Converter.TimeConverter))]
        public TimeSpan? WindowFrom1 { get; set; }
        [CSVRecordField(97, nameof(WindowTo1))]
        [ChoTypeConverter(typeof(Converter.TimeConverter))]
        public TimeSpan? WindowTo1 { get; set; }
        [CSVRecordField(101, nameof(WindowFrom2))]
        [ChoTypeConverter(typeof(Converter.TimeConverter))]
        public TimeSpan? WindowFrom2 { get; set; }
        [CSVRecordField(105, nameof(WindowTo2))]
        [ChoTypeConverter(typeof(Converter.TimeConverter))]
        public TimeSpan? WindowTo2 { get; set; }
        [CSVRecordField(109, nameof(OrderSendForecasts))]
        public bool? OrderSendForecasts { get; set; }
        [CSVRecordField(112, nameof(Quantity))]
        public double? Quantity { get; set; }
        [CSVRecordField(115, nameof(Weight))]
        public double? Weight { get; set; }
        [CSVRecordField(118, nameof(Volume))]
        public double? Volume { get; set; }
        /// <summary>
        /// Parsed with the same comma-splitting converter and copied to the order's Barcodes list.
        /// </summary>
        [CSVRecordField(121, nameof(Barcodes))]
        [ChoTypeConverter(typeof(Converter.ListConverter))]
        public List<string>? Barcodes { get; set; }
        [CSVRecordField(125, nameof(Priority))]
        public string? Priority { get; set; }
        /// <summary>
        /// Any filled delivery text cell makes the mapper build a delivery address; the coordinates
        /// below do not count.
        /// </summary>
        [CSVRecordField(128, nameof(DeliveryStreet))]
        public string? DeliveryStreet { get; set; }
        [CSVRecordField(131, nameof(DeliveryZip))]
        public string? DeliveryZip { get; set; }
        [CSVRecordField(134, nameof(DeliveryCity))]
        public string? DeliveryCity { get; set; }
        [CSVRecordField(137, nameof(DeliveryCountry))]
        public string? DeliveryCountry { get; set; }
        [CSVRecordField(140, nameof(DeliveryAddressLongitude))]
        public double? DeliveryAddressLongitude { get; set; }
        [CSVRecordField(143, nameof(DeliveryAddressLatitude))]
        public double? DeliveryAddressLatitude { get; set; }
        [CSVRecordField(146, nameof(Color))]
        public string? Color { get; set; }
        /// <summary>
        /// The four required-flags stay null when empty and are turned into false by the mapper.
        /// </summary>
        [CSVRecordField(149, nameof(SignatureRequired))]
        public bool? SignatureRequired { get; set; }
        [CSVRecordField(152, nameof(PhotoRequired))]
        public bool? PhotoRequired { get; set; }
        [CSVRecordField(155, nameof(BarcodeRequired))]
        public bool? BarcodeRequired { get; set; }
        [CSVRecordField(158, nameof(CommentRequired))]
        public bool? CommentRequired { get; set; }
        [CSVRecordField(161, nameof(TourUniqueUserValues))]
        public string[] TourUniqueUserValues { get; set; }
        [CSVRecordField(164, nameof(TourSequences))]
        public string[] TourSequences { get; set; }
        [CSVRecordField(167, nameof(IsDepot))]
        public bool? IsDepot { get; set; }
        [CSVRecordField(170, nameof(CustomerType))]
        public string? CustomerType { get; set; }
        [CSVRecordField(173, nameof(AutomaticOrderCreationDays))]
        public int[] AutomaticOrderCreationDays { get; set; }
        [CSVRecordField(175, nameof(WindowsFrom))]
        public TimeSpan?[] WindowsFrom { get; set; }
        [CSVRecordField(178, nameof(WindowsTo))]
        public TimeSpan?[] WindowsTo { get; set; }
        [CSVRecordField(181, nameof(BlockedPeriodFrom))]
        public DateTime? BlockedPeriodFrom { get; set; }
        [CSVRecordField(184, nameof(BlockedPeriodTo))]
        public DateTime? BlockedPeriodTo { get; set; }
        [CSVRecordField(187, nameof(BlockedPeriodComment))]
        public string? BlockedPeriodComment { get; set; }
        /// <summary>
        /// Maps to the address's IdleTime, separate from IdleTimeOrder, which becomes the order's
        /// DurationOfStay.
        /// </summary>
        [CSVRecordField(190, nameof(IdleTime))]
        public TimeSpan? IdleTime { get; set; }

        #endregion

    }
}
