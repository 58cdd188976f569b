using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>A vendor device (e.g. a door / area logic unit) attached to an <see cref="AccessControlConnector" />.
/// Deliberately lean: label, location, a coarse status, and when it was last seen.</summary>
public class AccessControlDevice : IAuditable, ISoftDeletable
{
    /// <summary>
    /// The id is assigned at construction, as on the connector.
    /// </summary>
    public Guid Id { get; set; } = EntityIds.New();
    /// <summary>
    /// Nothing here keeps OrganizationId equal to the connector's. Code that sets ConnectorId must
    /// set OrganizationId to that connector's org.
    /// </summary>
    public Guid ConnectorId { get; set; }
    public AccessControlConnector? Connector { get; set; }

    /// <summary>Denormalized from <see cref="AccessControlConnector" />, so org-scoped reads don't have to join through
    /// the connector.</summary>
    public Guid OrganizationId { get; set; }
    public Organization? Organization { get; set; }

    public string Label { get; set; } = string.Empty;

    public string? Location { get; set; }

    /// <summary>The vendor's own device reference.</summary>
    public string VendorDeviceId { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to the enum's zero member when unset.
    /// </summary>
    public AccessConnectivityStatus Status { get; set; }
    public DateTimeOffset? LastSeenAt { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
}
