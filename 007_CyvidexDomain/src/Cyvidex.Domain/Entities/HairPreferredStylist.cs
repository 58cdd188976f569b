/*
 * Links a member to a preferred stylist within one salon organization through three plain Guid
 * ids. No navigation properties are declared, so loading the stylist or the member takes a
 * separate lookup.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>The stylist a member prefers at a hair salon.</summary>
public class HairPreferredStylist : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid MemberUserId { get; set; }
    public Guid StylistUserId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
