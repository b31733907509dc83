/*
 * Options for how V2 limits are expressed and for which go-around method applies to Airbus QFU
 * settings.
 */
namespace IxbeRio.AirportManagement.Airbus;

public enum V2Type
{
    Speed,
    SpeedRatio
}

public enum GoAroundMethod
{
    Standard,
    Gradient,
    Height
}
