/*
 * Defines one platform pricing tier offered to organizations of a single OrganizationKind. It
 * holds English and German names and descriptions, prices in cents, a rank, an active flag and
 * optional limits. The nullable caps and Stripe ids let a tier leave a limit or a Stripe link
 * unset.
 */
using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A platform pricing plan (profile) that organizations of one <see cref="OrganizationKind" /> subscribe to.</summary>
public class PlatformPriceTier : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public OrganizationKind Kind { get; set; }
    public string Slug { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string NameDe { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string DescriptionDe { get; set; } = string.Empty;
    /// <summary>
    /// Two price bases sit side by side, a per-member price and a monthly price, both in integer
    /// cents of Currency; for example 300 is 3.00 per member.
    /// </summary>
    public int PricePerMemberCents { get; set; }
    public int MonthlyPriceCents { get; set; }
    public string Currency { get; set; } = string.Empty;
    public int Rank { get; set; }
    /// <summary>
    /// The caps are nullable ints, so a tier can set MaxMembers to 50 while leaving MaxStaff null.
    /// </summary>
    public int? MaxMembers { get; set; }
    public int? MaxStaff { get; set; }
    public int? MaxLocations { get; set; }
    public int? IncludedMembers { get; set; }
    public int? PerMemberOverageCents { get; set; }
    public bool Active { get; set; }
    /// <summary>
    /// Four Stripe ids, all nullable: a general price id, a product id, and separate monthly and
    /// annual price ids.
    /// </summary>
    public string? StripePriceId { get; set; }
    public string? StripeProductId { get; set; }
    public string? StripePriceIdMonthly { get; set; }
    public string? StripePriceIdAnnual { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
