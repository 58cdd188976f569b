namespace Cyvidex.Domain.Enums;

/// <summary>
/// Help content publication states, with Draft as the zero default.
/// </summary>
public enum HelpContentStatus
{
    Draft,
    Published,
}
