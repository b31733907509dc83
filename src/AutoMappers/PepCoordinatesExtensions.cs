/*
 * Converts Dms angles to and from the packed integers of the Access store: coordinates as DDDMMSS
 * followed by two digits of hundredths of a second, and magnetic variation as DDDMMSS. Encoding
 * rounds seconds to whole values and carries a rounded 60 into minutes and degrees. Decoding
 * splits the absolute value by division and remainder and restores the sign with Math.Sign, so 0
 * gives sign 0.
 */
using System;
using IxbeRio.RunwayUtils;

namespace IxbeRio.AirportManagement.AutoMappers;

internal static class PepCoordinatesExtensions
{
    /// <summary>
    /// 将 <see cref="Dms"/> 对象转换为整数值
    /// 单位是度分秒，并且以百分之一秒为单位；
    /// </summary>
    public static int ToLatLonInt(this Dms dms)
    {
        int degrees = dms.Degrees;
        int minutes = dms.Minutes;
        // Seconds are rounded to whole values, so 59.6 becomes 60, and Carrying then turns 30° 15'
        // 60" into 30° 16' 0".
        int seconds = (int)Math.Round(dms.Seconds);
        //进位
        Carrying(ref degrees, ref minutes, ref seconds);
        // The two hundredths digits are always 00 after rounding. For example, 30° 16' 0" gives
        // 30160000, negated when the sign is negative.
        return dms.Sign * (degrees * 1000000 + minutes * 10000 + seconds * 100);
    }

    /// <summary>
    /// 将整数值（<see cref="int"/>）转换为度分秒（<see cref="Dms"/>）对象
    /// </summary>
    public static Dms FromLatLonInt(this int value)
    {
        int absValue = Math.Abs(value);
        int latDegrees = absValue / 1000000;
        int remainder = absValue % 1000000;
        int latMinutes = remainder / 10000;
        // Decoding 121304550 gives 121 degrees and remainder 304550, then 30 minutes, then 4550
        // hundredths, which is 45.50 seconds.
        double remainderLat = remainder % 10000;
        double latSeconds = remainderLat * 0.01;
        return new Dms(Math.Sign(value), latDegrees, latMinutes, latSeconds);
    }

    /// <summary>
    /// 将 <see cref="Dms"/> 对象转换为磁差值（<see cref="int"/>）
    /// DDDMMSS，度分秒精确到1秒
    /// </summary>
    public static int ToMagVarInt(this Dms dms)
    {
        int degrees = dms.Degrees;
        int minutes = dms.Minutes;
        int seconds = (int)Math.Round(dms.Seconds);
        //进位
        Carrying(ref degrees, ref minutes, ref seconds);
        return dms.Sign * (degrees * 10000 + minutes * 100 + seconds);
    }

    /// <summary>
    /// 将磁差值（<see cref="int"/>）转换为度分秒（<see cref="Dms"/>）对象
    /// </summary>
    public static Dms FromMagVarInt(this int value)
    {
        int absValue = Math.Abs(value);
        int degrees = absValue / 10000;
        int remainder = absValue % 10000;
        int minutes = remainder / 100;
        int seconds = remainder % 100;
        return new Dms(Math.Sign(value), degrees, minutes, seconds);
    }

    /// <summary>
    /// 处理进位问题
    /// </summary>
    private static void Carrying(ref int degrees, ref int minutes, ref int seconds)
    {
        // Rounding keeps seconds at or below 60, so only an exact 60 needs a carry, and minutes
        // can reach 60 only through that increment.
        if (seconds == 60)
        {
            seconds = seconds % 60;
            minutes = minutes + 1;
            if (minutes == 60)
            {
                minutes = minutes % 60;
                degrees = degrees + 1;
            }
        }
    }
}
