namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Read access to the Windows release manifest.
/// </summary>
public interface IWindowsReleaseService
{
    /// <summary>The Windows release manifest.</summary>
    Task<WindowsReleaseManifest> GetManifestAsync(CancellationToken ct = default);
}
