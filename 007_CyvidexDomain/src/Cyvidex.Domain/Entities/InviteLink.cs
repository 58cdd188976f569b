using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A shareable invite token: for an <see cref="Organization" /> (joining with a default role), or neutral (plain sign-up).</summary>
public class InviteLink : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public string Token { get; set; } = string.Empty;
    public Guid? OrganizationId { get; set; }
    public Organization? Organization { get; set; }
    public OrgRole? DefaultRole { get; set; }
    public int RedemptionCount { get; set; }
    public DateTimeOffset? RevokedAt { get; set; }
    public Guid? RevokedBy { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
