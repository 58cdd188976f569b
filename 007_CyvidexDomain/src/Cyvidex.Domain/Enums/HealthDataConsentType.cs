namespace Cyvidex.Domain.Enums;

/// <summary>
/// Consent kinds for sensitive cycle data and sensitive cardiac data.
/// </summary>
public enum HealthDataConsentType
{
    SensitiveCycleData,
    SensitiveCardiacData,
}
