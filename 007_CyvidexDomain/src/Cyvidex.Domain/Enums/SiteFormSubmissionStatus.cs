namespace Cyvidex.Domain.Enums;

/// <summary>
/// Site form submission states: New 0, Read 1, Archived 2.
/// </summary>
public enum SiteFormSubmissionStatus
{
    New,
    Read,
    Archived,
}
