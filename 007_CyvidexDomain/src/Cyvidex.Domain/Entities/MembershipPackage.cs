/*
 * Defines one package that an organization sells, with its price, currency, billing period and an
 * Active flag. MemberPackage rows refer to it by id.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A membership package an organization sells, with its <see cref="PackageEntitlement" />s.</summary>
public class MembershipPackage : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    /// <summary>
    /// A long, unlike the int amounts of the other entities: 2999 is 29.99 in Currency.
    /// </summary>
    public long PriceCents { get; set; }
    public string Currency { get; set; } = string.Empty;
    public PackagePeriod BillingPeriod { get; set; }
    /// <summary>
    /// Nullable, so a package can exist with no Stripe price linked.
    /// </summary>
    public string? StripePriceId { get; set; }
    public bool Active { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
