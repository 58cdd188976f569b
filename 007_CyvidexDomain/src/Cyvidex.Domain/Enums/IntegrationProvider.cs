namespace Cyvidex.Domain.Enums;

/// <summary>
/// Integration providers numbered from one, so the default value zero matches no member.
/// </summary>
public enum IntegrationProvider
{
    FreeStyleLibre3 = 1,
    GoogleHealthConnect,
    GoogleHealth,
    Withings,
    Dexcom,
    AppleHealth,
}
