using System;

namespace IxbeRio.AirportManagement.AutoMappers;

/// <summary>
/// Dates are converted to integers for the legacy database.
/// </summary>
internal static class PepDateTimeExtensions
{
    /// <summary>
    /// 将 <see cref="DateTime"/> 对象转换为日期整数值
    /// 20120427 年月日：2012-04-27
    /// </summary>
    public static int ToPepDateInt(this DateTime dateTime)
    {
        // Produces yyyyMMdd, for example 2012-04-27 becomes 20120427. The time of day is dropped.
        return dateTime.Year * 10000 + dateTime.Month * 100 + dateTime.Day;
    }

    /// <summary>
    /// 将 <see cref="DateTime"/> 对象转换为时间整数值
    /// 206025 时分秒：20:60:25
    /// </summary>
    public static int ToPepTimeInt(this DateTime dateTime)
    {
        // Produces HHmmss, for example 20:06:25 becomes 200625.
        return dateTime.Hour * 10000 + dateTime.Minute * 100 + dateTime.Second;
    }
}
