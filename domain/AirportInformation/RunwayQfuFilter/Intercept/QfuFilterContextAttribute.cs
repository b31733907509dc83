namespace IxbeRio.AirportManagement.AirportInformation.RunwayQfuFilter.Intercept;

/// <summary>Gives each call of the method a fresh QfuFilterContext.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class QfuFilterContextAttribute : Attribute;
