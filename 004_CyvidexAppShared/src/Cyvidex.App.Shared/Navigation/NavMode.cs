namespace Cyvidex.App.Shared.Navigation;

/// <summary>
/// NavMode controls which NavMenu the member-side shell renders.
/// </summary>
public enum NavMode
{
    /// <summary>
    /// Member is 0, so an unset NavMode renders the member menu.
    /// </summary>
    Member = 0,
    Admin = 1,
    Trainer = 2,
    Therapist = 3,
    Stylist = 4,
    Practitioner = 5,
    Platform = 6,
}
