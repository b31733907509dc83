namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Context;

/// <summary>Name-to-value bag that the available-direction filters read during a call marked with QfuFilterContextAttribute.</summary>
public class QfuFilterContext
{
    private readonly Dictionary<string, object?> _values = new();

    public object? this[string name]
    {
        get => _values.GetValueOrDefault(name);
        set => _values[name] = value;
    }

    public T? GetValue<T>(string name) => this[name] is T value ? value : default;

    /// <summary>Stores the value only where none, or the default of its type, is stored.</summary>
    public void SetValueIfDefault(string name, object? value)
    {
        var current = this[name];
        if (current == null || current.GetType().IsValueType && current.Equals(Activator.CreateInstance(current.GetType())))
            _values[name] = value;
    }
}
