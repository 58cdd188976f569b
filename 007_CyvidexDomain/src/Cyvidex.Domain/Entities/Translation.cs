/*
 * Stores one translated text, addressed by entity type name, entity id, field name and locale. The
 * configuration makes these four an alternate key, so each combination holds one row, even when
 * that row is soft-deleted.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A translated value of one field of one entity in one locale.</summary>
public class Translation : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    /// <summary>
    /// This is part of the alternate key, so EF Core refuses to change it once the row is saved.
    /// </summary>
    public string EntityType { get; set; } = string.Empty;
    public Guid EntityId { get; set; }
    public string Field { get; set; } = string.Empty;
    public string Locale { get; set; } = string.Empty;
    public string Value { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
