/*
 * Checks two rules through their public helpers. ImportModelMapper builds a delivery address only
 * when there is more than coordinates. UniqueFilePath moves a taken file name to the next free
 * number.
 */
using TrackPilotOrderUpload.Helper;
using TrackPilotOrderUpload.Mapper;
using TrackPilotOrderUpload.Models;
using Xunit;

namespace TrackPilotOrderUpload.Tests;

public class RuleTests
{
    [Fact]
    public void ADeliveryAddressNeedsMoreThanCoordinates()
    {
        // Latitude and longitude alone give a null DeliveryAddress, while a street alone is enough
        // to build one.
        var onlyCoordinates = new ImportModel { OrderNumber = "A-1", DeliveryAddressLatitude = 50.9, DeliveryAddressLongitude = 6.9 };
        var withStreet = new ImportModel { OrderNumber = "A-2", DeliveryStreet = "Ringstr. 5" };

        Assert.Null(ImportModelMapper.ToOrderApiModel(onlyCoordinates).DeliveryAddress);
        Assert.Equal("Ringstr. 5", ImportModelMapper.ToOrderApiModel(withStreet).DeliveryAddress?.Street);
    }

    [Fact]
    public void ATakenFileNameGetsTheNextFreeNumber()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        // orders.csv and orders(1).csv are taken, so the number goes before the extension and the
        // next free one is 2.
        File.WriteAllText(Path.Combine(directory, "orders.csv"), "");
        File.WriteAllText(Path.Combine(directory, "orders(1).csv"), "");

        Assert.Equal(Path.Combine(directory, "orders(2).csv"), UniqueFilePath.GetUniquePath(Path.Combine(directory, "orders.csv")));
    }
}
