/*
 * Organization kinds with explicit values 0 to 15, so reordering members leaves their numbers
 * unchanged. Gym is the zero default.
 */
namespace Cyvidex.Domain.Enums;

public enum OrganizationKind
{
    Gym = 0,
    Practice = 1,
    Club = 2,
    PersonalTrainer = 3,
    Spa = 4,
    HairSalon = 5,
    BeautySalon = 6,
    Standalone = 7,
    Staffing = 8,
    CampCassowary = 9,
    Investments = 10,
    Main = 11,
    Mih = 12,
    Schools = 13,
    Training = 14,
    Turismo = 15,
}
