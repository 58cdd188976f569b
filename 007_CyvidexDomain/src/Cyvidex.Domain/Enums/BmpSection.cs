namespace Cyvidex.Domain.Enums;

/// <summary>
/// BmpSection values, implicitly numbered, with Unspecified last at three.
/// </summary>
public enum BmpSection
{
    Dauer,
    Bedarf,
    Temporaer,
    Unspecified,
}
