using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A member's access credential (NFC card or PIN) at an organization, and its provisioning state on the access-control system.</summary>
public class AccessCredential : IAuditable, ISoftDeletable
{
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Guid UserId { get; set; }
    public AccessCredentialType Type { get; set; }

    /// <summary>The card number or PIN.</summary>
    public string Value { get; set; } = string.Empty;

    public AccessCredentialStatus Status { get; set; }
    public AccessProvisioningState ProvisioningState { get; set; }
    public DateTimeOffset? ValidFrom { get; set; }
    public DateTimeOffset? ValidTo { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
