using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>The fingerprint of a seed data set as last applied, so an unchanged seed is not applied again.</summary>
public class SeedFingerprint : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public string Key { get; set; } = string.Empty;
    public string Fingerprint { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
