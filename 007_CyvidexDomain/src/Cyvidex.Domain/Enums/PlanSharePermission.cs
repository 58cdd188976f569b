namespace Cyvidex.Domain.Enums;

/// <summary>
/// Plan sharing permission levels: Read 0, Fork 1, Collaborate 2.
/// </summary>
public enum PlanSharePermission
{
    Read,
    Fork,
    Collaborate,
}
