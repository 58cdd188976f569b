using System.Threading;
using System.Threading.Tasks;

namespace Cyvidex.App.Shared.Services;

// Connector release-channel abstraction: the published desktop connector releases.

/// <summary>
/// The full release manifest for the latest channel: the current release plus the
/// release history.
/// </summary>
public sealed class ConnectorReleaseManifest
{
    /// <summary>
    /// Stays 0 unless the manifest sets it.
    /// </summary>
    public int SchemaVersion { get; set; }
    public ConnectorReleaseEntry? Current { get; set; }
    /// <summary>
    /// Starts empty, so a manifest with no history iterates without a null check.
    /// </summary>
    public List<ConnectorReleaseEntry> History { get; set; } = new();
}

/// <summary>
/// One connector release: the version + artifacts published for Windows and Linux, plus
/// the per-installer checksum/size.
/// </summary>
public sealed class ConnectorReleaseEntry
{
    public string Version { get; set; } = string.Empty;
    public DateTime PublishedAt { get; set; }
    public string WindowsMsiUrl { get; set; } = string.Empty;
    public string LinuxTarUrl { get; set; } = string.Empty;
    public long WindowsSizeBytes { get; set; }
    public long LinuxSizeBytes { get; set; }
    /// <summary>
    /// Null means the manifest did not say, which is distinct from an explicit false.
    /// </summary>
    public bool? Signed { get; set; }
    /// <summary>
    /// Either checksum can be null independently of the other; each applies only to its own
    /// installer.
    /// </summary>
    public string? WindowsSha256 { get; set; }
    public string? LinuxSha256 { get; set; }
}

/// <summary>
/// Fetches the published desktop connector releases.
/// </summary>
public interface IConnectorReleaseService
{
    /// <summary>
    /// Returns the connector release manifest, or null on any failure / cancel —
    /// the caller treats null as "no published releases".
    /// </summary>
    Task<ConnectorReleaseManifest?> GetManifestAsync(CancellationToken ct = default);
}

/// <summary>Default — returns null, i.e. "no releases available".</summary>
public sealed class NoOpConnectorReleaseService : IConnectorReleaseService
{
    /// <summary>
    /// Null tells callers there are no published releases, not that an error occurred.
    /// </summary>
    public Task<ConnectorReleaseManifest?> GetManifestAsync(CancellationToken ct = default) =>
        Task.FromResult<ConnectorReleaseManifest?>(null);
}
