using System.Threading;
using System.Threading.Tasks;

namespace Cyvidex.App.Shared.Services;

// Windows app release-channel abstraction.

/// <summary>
/// The full release manifest for the latest channel: the current release plus the
/// release history.
/// </summary>
public sealed class WindowsReleaseManifest
{
    /// <summary>
    /// Stays 0 unless the manifest sets it.
    /// </summary>
    public int SchemaVersion { get; set; }
    public WindowsReleaseEntry? Current { get; set; }
    /// <summary>
    /// Starts empty, so a manifest with no history iterates without a null check.
    /// </summary>
    public List<WindowsReleaseEntry> History { get; set; } = new();
}

/// <summary>
/// One Windows app release: the version + download artifact, plus the size/signing
/// metadata from the release manifest.
/// </summary>
public sealed class WindowsReleaseEntry
{
    public string Version { get; set; } = string.Empty;
    public DateTime PublishedAt { get; set; }
    public string DownloadUrl { get; set; } = string.Empty;
    public string MinOsVersion { get; set; } = string.Empty;
    public long SizeBytes { get; set; }
    /// <summary>
    /// Empty when no architectures are listed.
    /// </summary>
    public List<string> Architectures { get; set; } = new();
    /// <summary>
    /// Null means unknown, which is distinct from an explicit false.
    /// </summary>
    public bool? Signed { get; set; }
}

/// <summary>
/// Fetches the published Windows app releases.
/// </summary>
public interface IWindowsReleaseService
{
    /// <summary>
    /// Returns the Windows release manifest, or null on any failure / cancel —
    /// the caller treats null as "no published releases".
    /// </summary>
    Task<WindowsReleaseManifest?> GetManifestAsync(CancellationToken ct = default);
}

/// <summary>Default — returns null, i.e. "no releases available".</summary>
public sealed class NoOpWindowsReleaseService : IWindowsReleaseService
{
    /// <summary>
    /// Null tells callers there are no published releases, not that an error occurred.
    /// </summary>
    public Task<WindowsReleaseManifest?> GetManifestAsync(CancellationToken ct = default) =>
        Task.FromResult<WindowsReleaseManifest?>(null);
}
