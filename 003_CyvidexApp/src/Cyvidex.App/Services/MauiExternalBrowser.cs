using Cyvidex.App.Shared.Services;
using Microsoft.Maui.ApplicationModel;

namespace Cyvidex.App.Services;

/// <summary>Hands the link to the device's system browser, outside the app's web view.</summary>
public sealed class MauiExternalBrowser : IExternalBrowser
{
    public async Task OpenAsync(string url, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        await Browser.Default.OpenAsync(new Uri(url, UriKind.Absolute),
            new BrowserLaunchOptions { LaunchMode = BrowserLaunchMode.External });
    }
}
