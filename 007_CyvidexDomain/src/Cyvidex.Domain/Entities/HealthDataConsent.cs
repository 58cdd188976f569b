/*
 * Holds one consent decision per user and consent type. Granted is the decision, and GrantedAt,
 * which is nullable, is when it was given.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A user's per-data-type consent to storing a sensitive health import (cycle, cardiac).</summary>
public class HealthDataConsent : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid UserId { get; set; }
    public HealthDataConsentType ConsentType { get; set; }
    /// <summary>
    /// A row can exist with Granted set to false, so the presence of a row alone does not mean
    /// consent.
    /// </summary>
    public bool Granted { get; set; }
    public DateTimeOffset? GrantedAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
