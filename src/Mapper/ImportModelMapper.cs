/*
 * Flattens one imported CSV row into the order object sent to the API, building nested address and
 * delivery-address objects only when the row carries text for them. Each nested builder fills its
 * object, then uses reflection to check whether every string property is null or empty and returns
 * null in that case. When no address is built, the customer number is attached to the order as an
 * external address reference instead.
 */
using System.Linq;
using System.Reflection;
using TrackPilotOrderUpload.Models;

namespace TrackPilotOrderUpload.Mapper
{
    public class ImportModelMapper
    {
        public static OrderApiModel ToOrderApiModel(ImportModel model)
        {
            // Missing required-flags default to false, and CreatedOn is stamped with today's local
            // date at midnight, not with the order date.
            var apiModel = new OrderApiModel
            {
                ExternalId = model.OrderNumber,
                Date = model.OrderDate,
                TimeWindow1From = model.WindowFrom1,
                TimeWindow1To = model.WindowTo1,
                TimeWindow2From = model.WindowFrom2,
                TimeWindow2To = model.WindowTo2,
                DurationOfStay = model.IdleTimeOrder,
                ExternalTourId = model.TourIdOrder,
                ExternalTourSequence = model.SequenceOrder,
                Weight = model.Weight,
                Quantity = model.Quantity,
                Volume = model.Volume,
                Priority = model.Priority,
                Info1 = model.OrderInfo1,
                Info2 = model.OrderInfo2,
                Info3 = model.OrderInfo3,
                Barcodes = model.Barcodes,
                SignatureRequired = model.SignatureRequired?? false,
                PhotoRequired = model.PhotoRequired ?? false,
                BarcodeRequired = model.BarcodeRequired ?? false,
                CommentRequired = model.CommentRequired ?? false,
                CreatedOn = DateTime.Today,
                OrderAddressGroups = model.AddressGroupsOrder,
                Address = ToAddressApiModel(model),
                ArrivalPredictionAllowed = model.OrderSendForecasts,
                IsActiveOrder = model.IsActiveOrder,
                DeliveryAddress = ToDeliveryAddressModel(model),
            };

            // An order without address text is linked by customer number; with an address, the
            // number travels as Address.ExternalId instead.
            if (apiModel.Address == null)
            {
                apiModel.ExternalAddressId = model.Customernumber;
            }
            return apiModel;
        }

        private static DeliveryAddressModel? ToDeliveryAddressModel(ImportModel model)
        {
            var address = new DeliveryAddressModel
            {
                Street = model.DeliveryStreet,
                PostalCode = model.DeliveryZip,
                City = model.DeliveryCity,
                Country = model.DeliveryCountry,
                Longitude = model.DeliveryAddressLongitude,
                Latitude = model.DeliveryAddressLatitude,
            };

            // Only string-typed properties are tested, so a row holding just delivery coordinates,
            // with no street, zip, city or country, yields no delivery address.
            return address.GetType().GetProperties()
                      .Where(pi => pi.PropertyType == typeof(string))
                      .Select(pi => (string) pi.GetValue(address))
                      .All(string.IsNullOrEmpty)
                ? null
                : address;
        }

        private static AddressApiModel? ToAddressApiModel(ImportModel model)
        {
            // Emails is split on commas without trimming, so "x, y" gives "x" and " y"; lists,
            // arrays, numbers and flags do not count toward the emptiness test.
            var address = new AddressApiModel
            {
                Name = model.Name,
                Street = model.Street,
                City = model.City,
                PostalCode = model.Zip,
                Country = model.Country,
                Longitude = model.Longitude,
                Latitude = model.Latitude,
                IsActive = model.IsActive,
                IsDepot = model.IsDepot,
                Color = model.Color,
                Contact = model.Contact,
                Phone = model.Contactphone,
                CostCenter = model.CostCenter,
                Info1 = model.AddressInfo1,
                Info2 = model.AddressInfo2,
                Info3 = model.AddressInfo3,
                AddressGroups = model.AddressGroups,
                CustomerType = model.CustomerType,
                IdleTime = model.IdleTime,

                Emails = model.Emails?.Split(',')
            };
            
            var isEmpty = address.GetType().GetProperties()
                .Where(pi => pi.PropertyType == typeof(string))
                .Select(pi => (string)pi.GetValue(address))
                .All(string.IsNullOrEmpty);

            if (isEmpty) return null;
            
            address.Name = model.Name;
            // ExternalId is set only after the test, so a customer number by itself never keeps an
            // otherwise empty address.
            address.ExternalId = model.Customernumber;
            return address;
        }

    }
}
