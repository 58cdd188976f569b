/*
 * Shows whether the user's Google Health integration is connected and lets them connect or
 * disconnect it. Status is fetched once at initialization; Connect asks the API for a URL and
 * opens it in an external browser, or sets the beta-full notice when none is returned; Disconnect
 * calls the API and then reloads status. Both actions hold _busy true until they finish, even when
 * the call throws.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public partial class GoogleHealthConnectCard : ComponentBase
{
    [Inject] private IStringLocalizer<Resources.Components.GoogleHealthConnectCard> L { get; set; } = default!;
    [Inject] private IExternalBrowser Browser { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Null until a load succeeds; StatusColor and StatusText then show the disconnected state.
    /// </summary>
    private GoogleHealthIntegrationStatusDto? _status;
    private bool _busy;
    private bool _betaFull;

    private Color StatusColor => _status?.Connected == true ? Color.Success : Color.Default;
    private string StatusText => _status?.Connected == true ? L["StatusConnected"].Value : L["StatusDisconnected"].Value;

    protected override async Task OnInitializedAsync() => await LoadAsync().ConfigureAwait(false);

    private async Task LoadAsync()
    {
        try { _status = await Api.GetGoogleHealthStatusAsync().ConfigureAwait(false); }
        catch { /* card shows disconnected fallback */ }
    }

    private async Task Connect()
    {
        _busy = true;
        // Cleared on every attempt so an earlier beta-full notice doesn't persist into a retry.
        _betaFull = false;
        try
        {
            var url = await Api.ConnectGoogleHealthAsync().ConfigureAwait(false);
            if (!string.IsNullOrWhiteSpace(url))
            {
                await Browser.OpenAsync(url).ConfigureAwait(false);
            }
            else
            {
                // No target URL: the beta cap is reached, so show the notice instead of connecting.
                _betaFull = true;
            }
        }
        catch { }
        finally { _busy = false; }
    }

    private async Task Disconnect()
    {
        _busy = true;
        try
        {
            await Api.DisconnectGoogleHealthAsync().ConfigureAwait(false);
            // Re-fetches status so the card reflects the disconnect; if this load fails, the
            // previous _status is kept.
            await LoadAsync().ConfigureAwait(false);
        }
        catch { }
        finally { _busy = false; }
    }
}
