namespace Cyvidex.Domain.Enums;

/// <summary>
/// Salon consent kinds: Treatment is zero and PatchTest is one.
/// </summary>
public enum SalonConsentType
{
    Treatment,
    PatchTest,
}
