using Cyvidex.Domain.Enums;

namespace Cyvidex.Shared.Dtos;

public record SetOrgMemberRoleRequest(OrgRole Role);

/// <summary>
/// The result of resolving an organization's website:
/// <see cref="OrgWebsiteOutcome.Found"/> carries the website id; the other
/// outcomes carry none.
/// </summary>
public sealed record OrgWebsiteResult(OrgWebsiteOutcome Outcome, Guid? WebsiteId)
{
    /// <summary>
    /// Outcomes without an id are shared instances created once; record value equality still makes
    /// fresh copies compare equal.
    /// </summary>
    public static OrgWebsiteResult NotEntitled { get; } =
        new(OrgWebsiteOutcome.NotEntitled, null);

    public static OrgWebsiteResult NoWebsite { get; } =
        new(OrgWebsiteOutcome.NoWebsite, null);

    /// <summary>
    /// A method rather than a property, since each result needs its own id.
    /// </summary>
    public static OrgWebsiteResult Found(Guid websiteId) =>
        new(OrgWebsiteOutcome.Found, websiteId);

    public static OrgWebsiteResult Forbidden { get; } =
        new(OrgWebsiteOutcome.Forbidden, null);
}
