using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;

namespace IxbeRio.AirportManagement;

/// <summary>
/// Each test starts its own application as the host does, so each has an empty store of its own.
/// </summary>
public abstract class AirportManagementTestBase : IAsyncLifetime
{
    protected IAbpApplicationWithInternalServiceProvider Application { get; private set; } = null!;

    protected T Get<T>() where T : notnull => Application.ServiceProvider.GetRequiredService<T>();

    public async Task InitializeAsync() => Application = await AirportManagementHost.StartAsync();

    public Task DisposeAsync()
    {
        Application.Dispose();
        return Task.CompletedTask;
    }
}
