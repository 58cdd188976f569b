namespace Cyvidex.Dashboard;

/// <summary>How resolving one widget instance's data went.</summary>
public enum ResolverOutcome
{
    Ok,
    NoData,
    Unavailable,
}
