using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Withings connect surface (Settings page).
/// Two modes the backend signals via <c>AuthorizeUrl</c>:
///   * <c>AuthorizeUrl != null</c>  -> live OAuth (hand the URL to the browser),
///   * <c>AuthorizeUrl == null</c>  -> 501 beta stub. Render an informational
///     hint, no live OAuth.
/// Never reads/logs secrets — only the integration status DTO.
/// </summary>
public partial class WithingsConnectCard : ComponentBase
{
    private const string CardIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M21.5,14.98c-0.02,0-0.03,0-0.05,0.01C21.2,13.3,19.76,12,18,12c-1.4,0-2.6,0.83-3.16,2.02C13.26,14.1,12,15.4,12,17 c0,1.66,1.34,3,3,3l6.5-0.02c1.38,0,2.5-1.12,2.5-2.5S22.88,14.98,21.5,14.98z M10,4.26v2.09C7.67,7.18,6,9.39,6,12 c0,1.77,0.78,3.34,2,4.44V14h2v6H4v-2h2.73C5.06,16.54,4,14.4,4,12C4,8.27,6.55,5.15,10,4.26z M20,6h-2.73 c1.43,1.26,2.41,3.01,2.66,5l-2.02,0C17.68,9.64,16.98,8.45,16,7.56V10h-2V4h6V6z\"/></g></g>";

    private const string DisconnectIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M17 7h-4v1.9h4c1.71 0 3.1 1.39 3.1 3.1 0 1.43-.98 2.63-2.31 2.98l1.46 1.46C20.88 15.61 22 13.95 22 12c0-2.76-2.24-5-5-5zm-1 4h-2.19l2 2H16zM2 4.27l3.11 3.11C3.29 8.12 2 9.91 2 12c0 2.76 2.24 5 5 5h4v-1.9H7c-1.71 0-3.1-1.39-3.1-3.1 0-1.59 1.21-2.9 2.76-3.07L8.73 11H8v2h2.73L13 15.27V17h1.73l4.01 4L20 19.74 3.27 3 2 4.27z\"/><path d=\"M0 24V0\" fill=\"none\"/>";

    private const string ConnectIcon = "<path d=\"M0 0h24v24H0\" fill=\"none\"/><path d=\"M8 11h8v2H8zm12.1 1H22c0-2.76-2.24-5-5-5h-4v1.9h4c1.71 0 3.1 1.39 3.1 3.1zM3.9 12c0-1.71 1.39-3.1 3.1-3.1h4V7H7c-2.76 0-5 2.24-5 5s2.24 5 5 5h4v-1.9H7c-1.71 0-3.1-1.39-3.1-3.1zM19 12h-2v3h-3v2h3v3h2v-3h3v-2h-3z\"/>";

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IExternalBrowser Browser { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.WithingsConnectCard> L { get; set; } = default!;

    private WithingsIntegrationStatusDto? _status;
    private bool _busy;
    private bool _betaFull; // AuthorizeUrl == null => 501 beta note

    /// <summary>
    /// A null status, before the first load succeeds or after it fails, counts as disconnected for
    /// both colour and text.
    /// </summary>
    private Color StatusColor =>
        _status?.Connected == true ? Color.Success : Color.Default;

    private string StatusText =>
        _status?.Connected == true ? L["StatusConnected"] : L["StatusDisconnected"];

    protected override async Task OnInitializedAsync()
    {
        await LoadAsync().ConfigureAwait(false);
    }

    private async Task LoadAsync()
    {
        try
        {
            // The status is replaced only on success. A failed fetch leaves the previous value, or
            // null on first load.
            var status = await Api.GetWithingsStatusAsync(CancellationToken.None).ConfigureAwait(false);
            _status = status;
        }
        catch
        {
            // ignore transient errors — keep the surface view of last-known status
        }
    }

    private async Task Connect()
    {
        _busy = true;
        // Cleared before each attempt so a beta note from an earlier click does not outlive a
        // retry that opens the browser or throws.
        _betaFull = false;
        try
        {
            var startResult = await Api.ConnectWithingsAsync(CancellationToken.None).ConfigureAwait(false);
            // A whitespace-only result is treated like null and shows the beta note rather than
            // opening the browser.
            if (!string.IsNullOrWhiteSpace(startResult))
            {
                // Live OAuth — hand the authorize URL to the browser.
                await Browser.OpenAsync(startResult, CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                // 501 beta stub — no live OAuth yet.
                _betaFull = true;
            }
        }
        catch
        {
            // ignore — surface stays disconnected
        }
        finally
        {
            // Runs on every path, including swallowed exceptions, so the buttons never stay
            // locked.
            _busy = false;
        }
    }

    private async Task Disconnect()
    {
        _busy = true;
        try
        {
            await Api.DisconnectWithingsAsync(CancellationToken.None).ConfigureAwait(false);
            // Status is reloaded only after a successful disconnect. If the disconnect throws, the
            // reload is skipped and the old status stays shown.
            await LoadAsync().ConfigureAwait(false);
        }
        catch
        {
            // ignore — surface stays connected
        }
        finally
        {
            _busy = false;
        }
    }
}
