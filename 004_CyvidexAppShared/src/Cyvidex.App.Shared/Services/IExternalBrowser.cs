namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Opens a link in the device's own system browser.
/// </summary>
public interface IExternalBrowser
{
    /// <summary>
    /// Opens <paramref name="url"/> in the device's own system browser.
    /// </summary>
    Task OpenAsync(string url, CancellationToken ct = default);
}
