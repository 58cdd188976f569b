/*
 * Logs one announced release version with an optional changelog and link, and four delivery
 * counters: recipients, sent, failed and suppressed.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A record of one announced release version, with its delivery counts.</summary>
public class ReleaseAnnouncementLog : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public string Version { get; set; } = string.Empty;
    public string? Changelog { get; set; }
    public string? ReleaseUrl { get; set; }
    /// <summary>
    /// The counters are separate ints that the class does not reconcile; for example, 10 recipients
    /// might show 8 sent, 1 failed and 1 suppressed.
    /// </summary>
    public int RecipientCount { get; set; }
    public int SentCount { get; set; }
    public int FailedCount { get; set; }
    public int SuppressedCount { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
