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
}
