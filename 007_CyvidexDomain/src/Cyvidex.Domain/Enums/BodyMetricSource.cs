namespace Cyvidex.Domain.Enums;

/// <summary>
/// Origin of a body metric, with Manual as the zero default and Native at five.
/// </summary>
public enum BodyMetricSource
{
    Manual,
    GoogleHealthConnect,
    AppleHealthKit,
    GoogleHealth,
    Withings,
    Native,
}
