using Volo.Abp;

namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;

public static class QfuFilterContextInfo
{
    private static readonly AsyncLocal<QfuFilterContext?> Current = new();

    /// <summary>The context of the marked call in progress; null outside one.</summary>
    public static QfuFilterContext? GetContext() => Current.Value;

    /// <summary>Makes the context current until the result is disposed, which restores the previous one.</summary>
    public static IDisposable Use(QfuFilterContext? context)
    {
        var previous = Current.Value;
        Current.Value = context;
        return new DisposeAction(() => Current.Value = previous);
    }
}
