/*
 * Assigns one membership package to a user within an organization through MembershipPackageId.
 * StartedAt records when the assignment began, and Status records its state.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A <see cref="MembershipPackage" /> assigned to a member.</summary>
public class MemberPackage : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid UserId { get; set; }
    public Guid MembershipPackageId { get; set; }
    public DateTimeOffset StartedAt { get; set; }
    /// <summary>
    /// No end date is stored, so Status alone carries whether the assignment is still current.
    /// </summary>
    public MemberPackageStatus Status { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
