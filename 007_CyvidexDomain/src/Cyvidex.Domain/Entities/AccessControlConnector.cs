using Cyvidex.Domain.Common;
using Cyvidex.Domain.Enums;

namespace Cyvidex.Domain.Entities;

/// <summary>An org's connection to an external access-control vendor — one row per connector an office has
/// attached. Holds the vendor kind and the org-facing connection state.</summary>
public class AccessControlConnector : IAuditable, ISoftDeletable
{
    /// <summary>
    /// The id is assigned at construction, so a new connector has one before any save and without
    /// the caller setting it.
    /// </summary>
    public Guid Id { get; set; } = EntityIds.New();
    public Guid OrganizationId { get; set; }
    public Organization? Organization { get; set; }

    /// <summary>The integration vendor this connector talks to.</summary>
    public AccessControlVendor Vendor { get; set; }

    /// <summary>A short office-chosen label, e.g. "Front entrance".</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to the enum's zero member until something assigns a status.
    /// </summary>
    public AccessConnectivityStatus Status { get; set; }

    public DateTimeOffset? LastSeenAt { get; set; }

    /// <summary>Our own per-connector token, stored only as a hash.</summary>
    public string? TokenHash { get; set; }

    /// <summary>The live stream connection's id; null when no stream is open.</summary>
    public string? CurrentConnectionId { get; set; }

    // Desktop-connector auto-update state: the connector's reported version and platform, its update state, and the
    // admin's pending "update now" request.
    public string? InstalledVersion { get; set; }
    public string? Platform { get; set; }
    /// <summary>
    /// Also starts at the enum's zero member, and stays there until the update state is set.
    /// </summary>
    public ConnectorUpdateState UpdateState { get; set; }
    public string? UpdateTargetVersion { get; set; }
    public string? LastUpdateError { get; set; }
    public DateTimeOffset? UpdateRequestedAt { get; set; }

    /// <summary>
    /// Starts empty rather than null, so devices can be added without a null check.
    /// </summary>
    public ICollection<AccessControlDevice> Devices { get; set; } = [];

    public DateTimeOffset CreatedAt { get; set; }
    public DateTimeOffset UpdatedAt { get; set; }
    public Guid? CreatedBy { get; set; }
    public Guid? UpdatedBy { get; set; }
    public DateTimeOffset? DeletedAt { get; set; }
    /// <summary>
    /// Initialized with null! only so the non-nullable type compiles; nothing in this class assigns
    /// a real value.
    /// </summary>
    public byte[] RowVersion { get; set; } = null!;
}
