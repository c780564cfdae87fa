/*
 * Runs ImportService.ProcessFile end to end. Each import writes a CSV to a fresh temp folder and
 * uploads it to an OrderApiServer on a free loopback port. The test then reads the one JSON log
 * file that the upload leaves. The static constructor points Settings.Default.ApiUrl at that
 * server before any test runs. Every test shares the server, so its ReceivedBatches grows across
 * tests: checks use the last batch or a count taken beforehand. The remaining tests call
 * IsFileInUse, IsTimedOut and the settings round trip directly.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using OrderApi;
using TrackPilotOrderUpload.Helper;
using TrackPilotOrderUpload.Models;
using TrackPilotOrderUpload.Properties;
using TrackPilotOrderUpload.Services;
using Xunit;

namespace TrackPilotOrderUpload.Tests;

public class ImportServiceTests
{
    /// <summary>
    /// This is the only Authorization value the server accepts, and Import saves it as the user's
    /// ApiToken unless a test passes another.
    /// </summary>
    private const string Token = "secret";

    private static readonly OrderApiServer Server;

    /// <summary>
    /// The log folder is "log", one level above the folder of the assembly that holds ImportModel.
    /// </summary>
    private static readonly string LogDirectory = Path.Combine(Path.GetDirectoryName(typeof(ImportModel).Assembly.Location) + "\\..\\", "log");

    // ImportService reads ApiUrl once, so the stand-in is started before any test touches it.
    static ImportServiceTests()
    {
        // Binding to port 0 lets the system pick a free port, which is read back and released. The
        // same port is then used for both the upload URL and the server prefix.
        var portFinder = new TcpListener(IPAddress.Loopback, 0);
        portFinder.Start();
        var port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
        portFinder.Stop();

        // The prefix path "/" plus the server's "v1/orders/bulk" gives "/v1/orders/bulk", which
        // matches this URL.
        Settings.Default.ApiUrl = $"http://127.0.0.1:{port}/v1/orders/bulk";
        Server = new OrderApiServer($"http://127.0.0.1:{port}/", Token);
    }

    private static async Task<(HttpResponseMessage Response, JsonNode Log)> Import(string csv, string token = Token)
    {
        // Under de-DE, "52,5" reads as 52.5 and "08:00" as a culture time.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        SettingsHelper.UpdateSettings(new UserSettings { ApiToken = token });
        // Each call gets its own temp folder, so the file can always be named orders.csv.
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "orders.csv");
        File.WriteAllText(path, csv);
        Directory.CreateDirectory(LogDirectory);
        // The files present before the upload are recorded. Single then demands exactly one new
        // log: it throws on none or on two.
        var logsBefore = Directory.GetFiles(LogDirectory);

        var response = await ImportService.ProcessFile(new OrderFile { Path = path, Name = "orders.csv" });

        var log = Directory.GetFiles(LogDirectory).Except(logsBefore).Single();
        return (response, JsonNode.Parse(File.ReadAllText(log))!);
    }

    [Fact]
    public async Task ImportPostsEveryRowAsAnOrderAndLogsTheSuccess()
    {
        // The first row traces to barcodes ["111","222"], weight 52.5 and a stay of "00:15:00".
        // The second row ends after four cells and must still be accepted, with only its customer
        // number set.
        var (response, log) = await Import(
            "ordernumber;NOIMPORT;;customernumber;name;street;zip;city;NOIMPORT;windowfrom1;windowto1;idletimeorder;barcodes;weight\n" +
            "A-1;x;z;K-1;Muster GmbH;Hauptstr. 1;12345;Berlin;y;08:00;12:00;0:15:00;111, 222;52,5\n" +
            "A-2;x;;K-2\n");

        Assert.True(response.IsSuccessStatusCode);
        Assert.True((bool)log["isSuccess"]!);
        var orders = Server.ReceivedBatches.Last();
        Assert.Equal(2, orders.Count);
        Assert.Equal("A-1", (string?)orders[0]!["externalId"]);
        Assert.Equal("Muster GmbH", (string?)orders[0]!["address"]!["name"]);
        Assert.Equal("K-1", (string?)orders[0]!["address"]!["externalId"]);
        Assert.Equal("08:00:00", (string?)orders[0]!["timeWindow1From"]);
        Assert.Equal("12:00:00", (string?)orders[0]!["timeWindow1To"]);
        Assert.Equal("00:15:00", (string?)orders[0]!["durationOfStay"]);
        Assert.Equal(new[] { "111", "222" }, orders[0]!["barcodes"]!.AsArray().Select(b => (string?)b));
        Assert.Equal(52.5, (double?)orders[0]!["weight"]);
        // With no address fields, row two carries its customer number as externalAddressId
        // instead. The server accepts that in place of an address.
        Assert.Null(orders[1]!["address"]);
        Assert.Equal("K-2", (string?)orders[1]!["externalAddressId"]);
    }

    [Fact]
    public async Task RejectedOrdersAreLoggedWithTheirRowErrors()
    {
        // A-4 has an empty customer number, so it has neither an address nor an externalAddressId.
        // The server rejects the whole batch and reports the zero-based dataIndex 1.
        var (response, log) = await Import("OrderNumber;Customernumber\nA-3;K-3\nA-4;\n");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.False((bool)log["isSuccess"]!);
        var error = Assert.Single(log["errors"]!.AsArray());
        Assert.Equal(1, (int)error!["dataIndex"]!);
        Assert.Equal("A-4", (string?)error["externalId"]);
    }

    [Fact]
    public async Task ACellThatDoesNotConvertStopsTheUploadAndNamesTheField()
    {
        // The batch count is taken first so the test can show that a conversion failure posts
        // nothing.
        var batchesBefore = Server.ReceivedBatches.Count;

        // "8 Uhr" fails TimeConverter, and the log message must name the WindowFrom1 field.
        var (response, log) = await Import("OrderNumber;Customernumber;WindowFrom1\nA-5;K-5;8 Uhr\n");

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal(batchesBefore, Server.ReceivedBatches.Count);
        Assert.False((bool)log["isSuccess"]!);
        Assert.Contains("WindowFrom1", (string?)log["message"]);
    }

    [Fact]
    public async Task ATokenTheHeaderCannotCarryFailsTheUploadWithALog()
    {
        // The token contains a space. The test expects a 500 and the log message to quote the
        // token.
        var (response, log) = await Import("OrderNumber;Customernumber\nA-6;K-6\n", "abc def");

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.False((bool)log["isSuccess"]!);
        Assert.Contains("abc def", (string?)log["message"]);
    }

    [Fact]
    public void AFileOpenElsewhereIsInUse()
    {
        // GetTempFileName creates the file. Holding it open with FileShare.None makes it in use
        // until the stream is disposed.
        var path = Path.GetTempFileName();
        using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            Assert.True(ImportService.IsFileInUse(path));
        }

        Assert.False(ImportService.IsFileInUse(path));
    }

    [Fact]
    public void AGatewayTimeoutCountsAsTimedOut()
    {
        // A 504 GatewayTimeout page counts as timed out; a JSON validation error body does not.
        Assert.True(ImportService.IsTimedOut("<h1>HTTP Error 504.0 GatewayTimeout</h1>"));
        Assert.False(ImportService.IsTimedOut("{\"code\":\"ValidationFailed\"}"));
    }

    [Fact]
    public void SavedSettingsAreReadBack()
    {
        SettingsHelper.UpdateSettings(new UserSettings { OrderPath = "/orders", ApiToken = "token" });

        var settings = SettingsHelper.UseSettings();

        Assert.Equal("/orders", settings.OrderPath);
        Assert.Equal("token", settings.ApiToken);
    }
}
