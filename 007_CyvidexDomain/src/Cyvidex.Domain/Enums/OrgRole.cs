namespace Cyvidex.Domain.Enums;

/// <summary>
/// Roles combine as bits, so Trainer plus Administrator is 6. Therapist is 8 here but 16 in
/// UserRole.
/// </summary>
[Flags]
public enum OrgRole
{
    None = 0,
    Member = 1 << 0,
    Trainer = 1 << 1,
    Administrator = 1 << 2,  // gym + practice owner
    Therapist = 1 << 3,   // Practice practitioner
    Stylist = 1 << 4,   // HairSalon practitioner
    Practitioner = 1 << 5,   // BeautySalon practitioner
}
