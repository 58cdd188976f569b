namespace Cyvidex.Domain.Enums;

/// <summary>
/// Resource kinds: Room 0, Chair 1, Equipment 2, Other 3.
/// </summary>
public enum ResourceKind
{
    Room,
    Chair,
    Equipment,
    Other,
}
