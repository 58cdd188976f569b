/*
 * Tracks one member's place for a club event through ClubEventId. Status holds the registration
 * state, and RegisteredAt holds the sign-up time, apart from CreatedAt.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A member's registration (or waitlist place) for a <see cref="ClubEvent" />.</summary>
public class EventRegistration : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid ClubEventId { get; set; }
    public Guid MemberUserId { get; set; }
    public EventRegistrationStatus Status { get; set; }
    public DateTimeOffset RegisteredAt { get; set; }
    /// <summary>
    /// Nullable, so it can stay empty for a registration that holds no waitlist place.
    /// </summary>
    public int? WaitlistPosition { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
