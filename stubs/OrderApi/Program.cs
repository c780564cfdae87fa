// Stand-in for the order service's bulk endpoint, so that an upload can be tried on this machine.
// Start: dotnet run --project stubs/OrderApi -- http://127.0.0.1:5080/ secret
using OrderApi;

if (args.Length != 2)
{
    Console.Error.WriteLine("Usage: OrderApi <url prefix> <token>");
    return 1;
}

using var server = new OrderApiServer(args[0], args[1]);
Console.WriteLine($"Listening on {args[0]}v1/orders/bulk");
await Task.Delay(Timeout.Infinite);
return 0;
