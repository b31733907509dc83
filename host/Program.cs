/*
 * Starts the host, then answers each non-blank console line with the handler's output until input
 * ends.
 */
using IxbeRio.AirportManagement;

using var application = await AirportManagementHost.StartAsync();

while (Console.ReadLine() is { } line)
{
    if (!line.IsNullOrWhiteSpace())
    {
        Console.WriteLine(await AirportManagementHost.HandleAsync(application.ServiceProvider, line));
    }
}
