/*
 * Opens a URL by navigating the current page to it; forceLoad makes the browser do a full page
 * load instead of in-app routing.
 */
using Microsoft.AspNetCore.Components;

namespace Cyvidex.App.Shared.Services;

public sealed class WebExternalBrowser : IExternalBrowser
{
    private readonly NavigationManager _nav;

    public WebExternalBrowser(NavigationManager nav) => _nav = nav;

    public Task OpenAsync(string url, CancellationToken ct = default)
    {
        _nav.NavigateTo(url, forceLoad: true);
        return Task.CompletedTask;
    }
}
