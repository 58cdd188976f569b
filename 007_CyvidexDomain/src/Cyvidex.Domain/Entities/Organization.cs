using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A business on the platform (gym, practice, club, trainer, spa, salon ...): its profile, settings and Stripe state.</summary>
public class Organization : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public OrganizationKind Kind { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Slug { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public string? Fax { get; set; }
    public string? WebsiteUrl { get; set; }
    public string? LogoUrl { get; set; }
    public string? AddressLine { get; set; }
    public string? City { get; set; }
    public string? PostalCode { get; set; }
    public string? Region { get; set; }
    public string? Country { get; set; }

    /// <summary>The profile's social links (platform + URL pairs), stored as JSON.</summary>
    public string? SocialLinksJson { get; set; }

    public string? TimeZoneId { get; set; }

    /// <summary>The platform's application fee on member payments, in percent.</summary>
    public decimal ApplicationFeePercent { get; set; }

    /// <summary>The organization's Stripe customer for its platform subscription.</summary>
    public string? StripeCustomerId { get; set; }

    // Stripe Connect: the connected account members pay into, and its onboarding state.
    public string? StripeConnectAccountId { get; set; }
    public OrgConnectStatus ConnectStatus { get; set; }
    public bool ChargesEnabled { get; set; }
    public bool PayoutsEnabled { get; set; }
    public bool DetailsSubmitted { get; set; }

    public bool IsE2eTestData { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
    public byte[] RowVersion { get; set; } = null!;
}
