namespace Cyvidex.Domain.Enums;

/// <summary>
/// Help content audiences: Member 0, OrgAdmin 1, PlatformAdmin 2.
/// </summary>
public enum HelpAudience
{
    Member,
    OrgAdmin,
    PlatformAdmin,
}
