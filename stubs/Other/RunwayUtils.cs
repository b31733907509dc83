// Stand-in for IxbeRio.RunwayUtils (in-house package): degrees-minutes-seconds and runway designators.
using System.Globalization;

namespace IxbeRio.RunwayUtils;

public class Dms
{
    public Dms(int sign, int degrees, int minutes, double seconds)
    {
        Sign = sign;
        Degrees = degrees;
        Minutes = minutes;
        Seconds = seconds;
    }

    public int Sign { get; }
    public int Degrees { get; }
    public int Minutes { get; }
    public double Seconds { get; }
    public double DecimalDegrees => Sign * (Degrees + Minutes / 60d + Seconds / 3600d);

    public static Dms FromDecimalDegrees(double value)
    {
        var abs = Math.Abs(value);
        var degrees = (int)Math.Floor(abs);
        var minutes = (int)Math.Floor((abs - degrees) * 60);
        var seconds = Math.Max(0, (abs - degrees) * 3600 - minutes * 60);
        return new Dms(Math.Sign(value), degrees, minutes, seconds);
    }

    public override string ToString() =>
        string.Format(CultureInfo.InvariantCulture, "{0}{1}°{2:00}'{3:00.##}\"", Sign < 0 ? "-" : "", Degrees, Minutes, Seconds);
}

public static class RunwayIdentifierExtensions
{
    public static int ToMagneticBearing(this string runwayIdentifier) => Split(runwayIdentifier).Number * 10;

    public static string GetOppositeRunwayIdentifier(this string runwayIdentifier)
    {
        var (number, suffix) = Split(runwayIdentifier);
        var side = suffix.Length == 0 ? "" : suffix[0] switch { 'L' => "R", 'R' => "L", _ => suffix[..1] };
        return (number > 18 ? number - 18 : number + 18).ToString("00") + side + suffix[Math.Min(1, suffix.Length)..];
    }

    private static (int Number, string Suffix) Split(string runwayIdentifier)
    {
        var ident = runwayIdentifier?.Trim().ToUpperInvariant() ?? "";
        var digits = ident.TakeWhile(char.IsDigit).Count();
        if (digits is 0 or > 2 || int.Parse(ident[..digits]) is < 1 or > 36)
        {
            throw new FormatException($"'{runwayIdentifier}' is not a runway designator (01 to 36, then L, C or R).");
        }

        return (int.Parse(ident[..digits]), ident[digits..]);
    }
}
