using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A body-composition measurement imported from Withings, deduplicated per user by its Withings id.</summary>
public class WithingsBodyComposition : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public string ExternalId { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
