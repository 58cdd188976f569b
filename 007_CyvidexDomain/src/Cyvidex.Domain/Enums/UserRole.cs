/*
 * User roles as bit flags, each on its own bit, so a user's roles combine with bitwise OR. For
 * example, Member | Trainer is 3 and Trainer | Therapist is 18. None is zero.
 */
namespace Cyvidex.Domain.Enums;

[Flags]
public enum UserRole
{
    None = 0,
    Member = 1 << 0,    // 1
    Trainer = 1 << 1,    // 2
    GymManager = 1 << 2,    // 4
    PlatformAdmin = 1 << 3,    // 8
    Therapist = 1 << 4,    // 16
    PracticeAdmin = 1 << 5,    // 32
    ClubAdmin = 1 << 6,    // 64
    SpaAdmin = 1 << 7,    // 128
    HairSalonAdmin = 1 << 8, // 256
    BeautySalonAdmin = 1 << 9, // 512
    Stylist = 1 << 10,       // 1024
    Practitioner = 1 << 11, // 2048
}
