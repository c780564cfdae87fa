/*
 * Uploads a semicolon-separated order file. ReadHeaders gets the header names through ChoETL.
 * GetStreamWithReplacedHeader then uses CsvHelper to rewrite the file into memory, dropping
 * columns with an empty header and numbering NOIMPORT columns. ProcessFile parses that stream into
 * ImportModel rows and maps them to orders. SendOrdersToApi posts the orders as JSON through one
 * shared HttpClient, and each attempt, whether it succeeds or fails, ends in LogResponse writing a
 * JSON log file.
 */
using ChoETL;
using CsvHelper;
using CsvHelper.Configuration;
using Newtonsoft.Json;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.Http.Json;
using System.Reflection;
using TrackPilotOrderUpload.Helper;
using TrackPilotOrderUpload.Mapper;
using TrackPilotOrderUpload.Models;
using TrackPilotOrderUpload.Structures;
namespace TrackPilotOrderUpload.Services;
static class ImportService
{
    /// <summary>
    /// The client is shared by every upload and has no client-side timeout, so a slow request waits
    /// until the server or gateway answers.
    /// </summary>
    private static readonly HttpClient client = new()
    {
        Timeout = Timeout.InfiniteTimeSpan,
    };
    /// <summary>
    /// Read once when the class is first used, so a later change to the URL setting takes effect
    /// only after a restart.
    /// </summary>
    private static readonly string apiUrl = SettingsHelper.GetAppUrls().ApiUrl;
    private static readonly JsonSerializerSettings serializerSettings = new()
    {
        ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
        },
        Formatting = Newtonsoft.Json.Formatting.Indented
    };
    public static async Task<HttpResponseMessage> ProcessFile(OrderFile file)
    {
        var headerList = ReadHeaders(file.Path);
        // The rewritten stream is owned here and disposed when ProcessFile returns.
        await using var importStream = GetStreamWithReplacedHeader(file.Path, headerList);
        using var reader = new ChoCSVReader<ImportModel>(importStream, null);
        reader.Configure(configuration =>
        {
            configuration.Delimiter = ";";
            configuration.ThrowAndStopOnMissingField = false;
            configuration.FileHeaderConfiguration.HasHeaderRecord = true;
            configuration.IgnoreEmptyLine = true;
        });
        try
        {
            // ToList makes every row be read and mapped before anything is sent. An
            // ApplicationException raised while doing so becomes a logged 500 response, and other
            // exception types reach the caller.
            var orders = reader.Select(ImportModelMapper.ToOrderApiModel).ToList();
            var requestResult = await SendOrdersToApi(orders, file);
            return requestResult;
        }
        catch (ApplicationException ex)
        {
            var response = new HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError);
            await LogResponse(response, file, ex);
            return response;
        }
    }
    public static async Task<HttpResponseMessage> SendOrdersToApi(List<OrderApiModel> orders, OrderFile file)
    {
        var userSettings = SettingsHelper.UseSettings();
        var token = userSettings.ApiToken;
        try
        {
            // Sets the token on the shared client on every call so a changed setting takes effect
            // on the next upload; an empty token or one with a space fails here and is logged.
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(token);
            var response = await client.PostAsJsonAsync(apiUrl, orders);
            await LogResponse(response, file);
            return response;
        }
        catch (Exception ex)
        {
            // Any failure while posting, including a network error or an invalid token, becomes a
            // logged 500 response, so callers receive a response instead of an exception.
            var response = new HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError);
            await LogResponse(response, file, ex);
            return response;
        }
    }
    private static async Task LogResponse(HttpResponseMessage response, OrderFile file, Exception? exception = null)
    {
        // The log folder is named "log" and sits one level above the folder that holds the
        // executing assembly.
        var directory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\..\\", "log");
        Directory.CreateDirectory(directory);
        // Two uploads within the same second get Log_...(1).json and so on, so no log is replaced.
        var fileName = UniqueFilePath.GetUniquePath(Path.Combine(directory, $"Log_{DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss")}.json"));
        var logFile = new LogFile();
        var responseString = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode)
        {
            try
            {
                // On failure the response body is read as a LogFile so the server's error details
                // reach the log. A body that is not JSON leaves the empty LogFile, and a literal
                // null body yields a new one.
                logFile = JsonConvert.DeserializeObject<LogFile>(responseString) ?? new();
            }
            catch
            {
            }
        }
        logFile.FileName = file.Name;
        logFile.Date = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
        // A body containing one of the gateway timeout texts is logged as a success, as is any 2xx
        // status.
        logFile.IsSuccess = IsTimedOut(responseString) || response.IsSuccessStatusCode;
        if (exception != null)
        {
            // The exception message replaces any message taken from the response body.
            logFile.Message = exception.Message;
        }
        await File.WriteAllTextAsync(fileName, JsonConvert.SerializeObject(logFile, serializerSettings));
    }
    private static Stream GetStreamWithReplacedHeader(string filePath, IEnumerable<string> newHeader)
    {
        // The file is read in its detected encoding. The StreamWriter below writes UTF-8, its
        // default, whatever the source encoding was.
        var encoding = ChoFile.GetEncodingFromFile(filePath);
        var configuration = new CsvConfiguration(CultureInfo.CurrentCulture)
        {
            Encoding = encoding,
            LineBreakInQuotedFieldIsBadData = false,
            BadDataFound = null,
            Delimiter = ";"
        };
        var records = new List<List<string>>();
        // FileShare.ReadWrite lets the file be read while another process still has it open for
        // writing.
        using (var reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), encoding))
        using (var csv = new CsvReader(reader, configuration))
        {
            while (csv.Read())
            {
                records.Add(csv.Context.Record.ToList());
            }
        }
        // The caller owns and disposes the returned stream. An empty file yields an empty stream.
        var stream = new MemoryStream();
        var writer = new StreamWriter(stream);
        if (records.Any())
        {
            // The header pass skips columns with an empty header, so their cells leave every row
            // too and the values stay under their own headers.
            var emptyHeaderColumns = records[0].Select((h, i) => string.IsNullOrWhiteSpace(h) ? i : -1).ToHashSet();
            // For a header "Id;;Name" the set is {-1, 1}, so cell 1 is removed from every row. The
            // -1 entries never match a real index.
            records = records.Select(r => r.Where((c, i) => !emptyHeaderColumns.Contains(i)).ToList()).ToList();
            var fileHeader = records[0];
            records.RemoveAt(0);
            // Every column marked NOIMPORT gets its index appended, e.g. NOIMPORT at positions 2
            // and 5 becomes NOIMPORT2 and NOIMPORT5, so the headers stay unique. Without a read
            // header, the file's own header row is kept.
            records.Insert(0, (newHeader ?? fileHeader).Select((h, i) => h == "NOIMPORT" ? $"{h}{i}" : h).ToList());
            // The same configuration is used for writing, so the output is again separated by
            // semicolons.
            var csvWriter = new CsvWriter(writer, configuration);
            foreach (var record in records)
            {
                foreach (var cell in record)
                {
                    csvWriter.WriteField(cell);
                }
                csvWriter.NextRecord();
            }
        }
        // Flushing pushes the buffered text into the MemoryStream, and rewinding puts the reader
        // at the start. Without both steps the parser would see missing or no data.
        writer.Flush();
        stream.Seek(0, SeekOrigin.Begin);
        return stream;
    }
    /// <summary>
    /// Returns null when no header could be read; the caller then keeps the file's own header.
    /// </summary>
    private static IEnumerable<string> ReadHeaders(string filePath)
    {
        using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        var reader = new ChoCSVReader<ImportModel>(stream);
        reader.Configure(configuration =>
        {
            configuration.Delimiter = ";";
            configuration.FileHeaderConfiguration.HasHeaderRecord = true;
            configuration.FileHeaderConfiguration.IgnoreCase = true;
            //Skips empty headers
            configuration.FileHeaderConfiguration.IgnoreHeader = false;
            configuration.FileHeaderConfiguration.IgnoreColumnsWithEmptyHeader = true;
            //Continue on badly formatted and no parsable lines
            configuration.ErrorMode = ChoErrorMode.ReportAndContinue;
            configuration.ObjectValidationMode = ChoObjectValidationMode.MemberLevel;
            configuration.Culture = CultureInfo.CurrentCulture;
            configuration.ThrowAndStopOnMissingField = false;
            configuration.MayContainEOLInData = true;
            configuration.IgnoreIfNoRecordTypeFound = true;
            configuration.IgnoreDuplicateFields = true;
            configuration.IgnoreEmptyLine = true;
        });
        try
        {
            // Errors from the first row are swallowed because only the headers are needed, and
            // they may already be set when the row fails.
            reader.Read();
        }
        catch (Exception)
        {
        }
        if (stream.CanSeek)
        {
            stream.Seek(0, SeekOrigin.Begin);
        }
        return reader.Context.Headers is IEnumerable<string> headers ? headers.ToList() : null;
    }
    public static bool IsFileInUse(string filePath)
    {
        try
        {
            // Opening for write fails when another process locks the file, but also when the file
            // is missing or read-only. Every such case returns true.
            using var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Write);
            return false;
        }
        catch (Exception)
        {
            return true;
        }
    }
    public static bool IsTimedOut(string responseString)
    {
        // The check is a case-sensitive search for two fixed texts, so a timeout reported in other
        // words is not recognised.
        return responseString.Contains("504.0 GatewayTimeout") || responseString.Contains("The web server failed to respond within the specified time");
    }
}
