// Stand-in for the order service's bulk endpoint: POST {prefix}v1/orders/bulk takes a JSON array
// of orders, answers 401 unless the Authorization header is the token it was started with, 400
// with one entry a rejected order, else 200 with the orders written back with new ids.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace OrderApi;

public class OrderApiServer : IDisposable
{
    private readonly HttpListener listener = new();
    private readonly string path;
    private readonly string token;
    private int nextId = 1;

    public OrderApiServer(string prefix, string token)
    {
        this.token = token;
        path = new Uri(prefix).AbsolutePath + "v1/orders/bulk";
        listener.Prefixes.Add(prefix);
        listener.Start();
        _ = Task.Run(ServeAsync);
    }

    /// <summary>
    /// Every order array posted with the right token, in the order received.
    /// </summary>
    public List<JsonArray> ReceivedBatches { get; } = new();

    private async Task ServeAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }

            using var response = context.Response;
            var (status, body) = Answer(context.Request);
            response.StatusCode = status;
            response.ContentType = "application/json";
            var bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
            await response.OutputStream.WriteAsync(bytes);
        }
    }

    private (int Status, JsonNode Body) Answer(HttpListenerRequest request)
    {
        if (request.HttpMethod != "POST" || request.Url?.AbsolutePath != path)
        {
            return (404, Error("NotFound", "Unknown resource."));
        }

        if (request.Headers["Authorization"] != token)
        {
            Console.WriteLine("Rejected a request with a wrong token.");
            return (401, Error("Unauthorized", "The API token is not valid."));
        }

        using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
        var orders = JsonNode.Parse(reader.ReadToEnd())!.AsArray();
        ReceivedBatches.Add(orders);

        var errors = new JsonArray();
        for (var i = 0; i < orders.Count; i++)
        {
            var externalId = (string?)orders[i]?["externalId"];
            var hasAddress = orders[i]?["address"] is JsonObject || !string.IsNullOrEmpty((string?)orders[i]?["externalAddressId"]);
            if (string.IsNullOrEmpty(externalId) || !hasAddress)
            {
                errors.Add(new JsonObject
                {
                    ["dataIndex"] = i,
                    ["externalId"] = externalId,
                    ["reason"] = string.IsNullOrEmpty(externalId) ? "MissingExternalId" : "MissingAddress",
                    ["message"] = "An order needs an externalId, and an address or an externalAddressId."
                });
            }
        }

        if (errors.Count > 0)
        {
            Console.WriteLine($"Rejected {errors.Count} of {orders.Count} orders.");
            var error = Error("ValidationFailed", "Some orders are not valid.");
            error["resource"] = "orders";
            error["errors"] = errors;
            return (400, error);
        }

        foreach (var order in orders)
        {
            order!["id"] = nextId++;
        }

        Console.WriteLine($"Accepted {orders.Count} orders.");
        return (200, orders);
    }

    private static JsonObject Error(string code, string message) => new() { ["code"] = code, ["message"] = message };

    public void Dispose() => listener.Close();
}
