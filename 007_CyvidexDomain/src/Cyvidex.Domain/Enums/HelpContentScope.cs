namespace Cyvidex.Domain.Enums;

/// <summary>
/// Help content scope levels: Platform 0, OrgKind 1, Org 2.
/// </summary>
public enum HelpContentScope
{
    Platform,
    OrgKind,
    Org,
}
