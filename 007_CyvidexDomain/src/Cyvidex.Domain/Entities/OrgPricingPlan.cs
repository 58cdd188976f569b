/*
 * Describes a plan that an organization sells to its members. It holds a slug, English and German
 * names and descriptions, a monthly price and a setup fee in cents of one currency, a rank, an
 * active flag and a list of included items. The three Stripe ids are nullable, so a plan can exist
 * without them.
 */
using Cyvidex.Domain.Common;

namespace Cyvidex.Domain.Entities;

/// <summary>A pricing plan an organization offers its own members.</summary>
public class OrgPricingPlan : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public string Slug { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string NameDe { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string DescriptionDe { get; set; } = string.Empty;
    /// <summary>
    /// Both prices are integers in cents: MonthlyPriceCents 4900 is 49.00 per month, and
    /// SetupFeeCents 0 adds nothing up front.
    /// </summary>
    public int MonthlyPriceCents { get; set; }
    public string Currency { get; set; } = string.Empty;
    public int SetupFeeCents { get; set; }
    public int Rank { get; set; }
    public bool Active { get; set; }
    /// <summary>
    /// Free-text lines that are empty on construction rather than null.
    /// </summary>
    public List<string> IncludedItems { get; set; } = [];
    public string? StripeProductId { get; set; }
    public string? StripePriceIdMonthly { get; set; }
    public string? StripeSetupPriceId { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
