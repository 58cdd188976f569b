/*
 * Grants a quota of uses per period within a membership package, linked by MembershipPackageId.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A per-period service quota included in a <see cref="MembershipPackage" />.</summary>
public class PackageEntitlement : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid MembershipPackageId { get; set; }
    /// <summary>
    /// BookableServiceId is nullable while ServiceCategory is a string, so an entitlement can name
    /// one service or only a category.
    /// </summary>
    public Guid? BookableServiceId { get; set; }
    public string ServiceCategory { get; set; } = string.Empty;
    /// <summary>
    /// A plain int count, for example 4 for four uses in each period.
    /// </summary>
    public int QuantityPerPeriod { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
