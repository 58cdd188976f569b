namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Read access to the connector release manifest.
/// </summary>
public interface IConnectorReleaseService
{
    /// <summary>The connector release manifest.</summary>
    Task<ConnectorReleaseManifest> GetManifestAsync(CancellationToken ct = default);
}
