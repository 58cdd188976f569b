using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A person's account: identity (auth subject, e-mail), platform roles, preferences and personal details.</summary>
public class User : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public string? AuthSubject { get; set; }
    public string Email { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public UserRole Roles { get; set; }
    public string Locale { get; set; } = string.Empty;
    public bool IsOnboarded { get; set; }
    public GlucoseUnit PreferredGlucoseUnit { get; set; }

    /// <summary>Set for accounts made by the E2E suite, so they can be found and cleaned up.</summary>
    public bool IsE2eTestData { get; set; }

    public string? Phone { get; set; }
    public string? AddressLine1 { get; set; }
    public string? AddressLine2 { get; set; }
    public string? City { get; set; }
    public string? PostalCode { get; set; }
    public string? Region { get; set; }
    public string? Country { get; set; }
    public DateOnly? DateOfBirth { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
