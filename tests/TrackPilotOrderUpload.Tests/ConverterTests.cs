/*
 * Runs TimeConverter and ListConverter directly under German culture. Each cell is passed as an
 * object[] holding its text, and an empty cell is passed as null.
 */
using System.Globalization;
using TrackPilotN.Business.Import.Exceptions;
using TrackPilotOrderUpload.Converter;
using Xunit;

namespace TrackPilotOrderUpload.Tests;

public class ConverterTests
{
    private static readonly CultureInfo German = new("de-DE");

    [Fact]
    public void TimeConverterReadsTheGivenFormat()
    {
        // The colons are escaped because a custom TimeSpan format takes unescaped literals as
        // errors; "0:15:00" then reads as 0 h 15 min.
        var time = new TimeConverter().Convert(new object[] { "0:15:00" }, typeof(TimeSpan?), @"h\:mm\:ss", German);

        Assert.Equal(TimeSpan.FromMinutes(15), time);
    }

    [Fact]
    public void TimeConverterWithoutFormatReadsTheCultureTime()
    {
        // With no format, TryParse falls back to the culture's time pattern, so "08:00" gives 8
        // hours.
        var time = new TimeConverter().Convert(new object[] { "08:00" }, typeof(TimeSpan?), null!, German);

        Assert.Equal(TimeSpan.FromHours(8), time);
        Assert.Null(new TimeConverter().Convert(null!, typeof(TimeSpan?), null!, German));
    }

    [Fact]
    public void TimeConverterRejectsTextThatIsNoTime()
    {
        // "8 Uhr" fails to parse, and the converter throws with the text quoted in its message.
        var error = Assert.Throws<CustomConverterException>(() => new TimeConverter().Convert(new object[] { "8 Uhr" }, typeof(TimeSpan?), null!, German));

        Assert.Contains("8 Uhr", error.Message);
    }

    [Fact]
    public void ListConverterTrimsEachEntryAndGivesAnEmptyListForAnEmptyCell()
    {
        var converter = new ListConverter();

        // Each entry is trimmed, and an empty cell gives an empty list rather than null.
        Assert.Equal(new List<string> { "A", "B" }, converter.Convert(new object[] { " A , B" }, typeof(List<string>), null!, German));
        Assert.Equal(new List<string>(), converter.Convert(null!, typeof(List<string>), null!, German));
    }
}
