using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Versioning;

namespace Cyvidex.App.Shared.Components;


/// <summary>
/// Web-only notice that a refresh is needed, checked once after the first render and then every
/// PollInterval.
/// </summary>
public class VersionUpdateBanner : ComponentBase, IDisposable
{
    private static readonly TimeSpan PollInterval = TimeSpan.FromMinutes(5);

    private const string DismissIconSvg =
        "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"18\" height=\"18\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2.5\" stroke-linecap=\"round\" stroke-linejoin=\"round\" aria-hidden=\"true\">"
        + "<line x1=\"18\" y1=\"6\" x2=\"6\" y2=\"18\"></line>"
        + "<line x1=\"6\" y1=\"6\" x2=\"18\" y2=\"18\"></line></svg>";

    [Inject] private ILogger<VersionUpdateBanner> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.VersionUpdateBanner> L { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private IFormFactor FormFactor { get; set; } = default!;
    [Inject] private IAppVersionService AppVersion { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private string? _running;
    private bool _isWeb;
    private bool _show;
    private string? _targetVersion;
    private string? _dismissedVersion;
    private CancellationTokenSource? _cts;
    private bool _disposed;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!_show)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "version-update-notice");
        builder.AddAttribute(2, "role", "status");
        builder.AddAttribute(3, "aria-live", "polite");
        builder.AddAttribute(4, "data-testid", "version-update-notice");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "version-update-notice__text");
        builder.OpenElement(7, "strong");
        builder.AddAttribute(8, "class", "version-update-notice__title");
        builder.AddContent(9, L["Title"].Value);
        builder.CloseElement();
        builder.AddContent(10, " ");
        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "class", "version-update-notice__body");
        builder.AddContent(13, L["Body"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "version-update-notice__actions");

        builder.OpenElement(16, "button");
        builder.AddAttribute(17, "type", "button");
        builder.AddAttribute(18, "class", "version-update-notice__action");
        builder.AddAttribute(19, "data-testid", "version-update-action");
        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRefresh));
        builder.AddContent(21, L["Refresh"].Value);
        builder.CloseElement();

        builder.AddContent(22, " ");

        builder.OpenElement(23, "button");
        builder.AddAttribute(24, "type", "button");
        builder.AddAttribute(25, "class", "version-update-notice__dismiss");
        builder.AddAttribute(26, "aria-label", L["Dismiss"].Value);
        builder.AddAttribute(27, "data-testid", "version-update-dismiss");
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDismiss));
        // Emits the constant as raw markup, not escaped text. The icon is aria-hidden, so the
        // button's aria-label is its accessible name.
        builder.AddMarkupContent(29, DismissIconSvg);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        _running = AppVersion.Version;
        // Matched without regard to case; any other form factor never starts the check or the
        // poll.
        _isWeb = string.Equals(FormFactor.GetFormFactor(), "Web", StringComparison.OrdinalIgnoreCase);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The banner and its poll are web-only. The poll runs fire and forget
        // and stops when the lifetime token is cancelled.
        if (!firstRender || !_isWeb || _disposed)
            return;

        var lifetime = new CancellationTokenSource();
        _cts = lifetime;
        // The token is captured here so the check and the loop keep it, even though Dispose
        // cancels and disposes the source through the field.
        var token = lifetime.Token;

        await CheckOnceAsync(token);
        // Dispose may run while the first check is awaited; in that case the loop is never
        // started.
        if (_disposed)
            return;
        // Not awaited. PollLoopAsync catches its own cancellation, and CheckOnceAsync catches
        // every exception.
        _ = PollLoopAsync(token);
    }

    /// <summary>
    /// Re-checks on <see cref="PollInterval"/> ticks until cancelled. The timer
    /// owns the cadence, so a check that takes longer than the interval can
    /// never pile up into an overlapping storm. The parameter is the lifetime
    /// CTS's own token, captured at the call site, so the loop ends exactly
    /// when <see cref="Dispose"/> cancels.
    /// </summary>
    private async Task PollLoopAsync(CancellationToken ct)
    {
        try
        {
            using var timer = new PeriodicTimer(PollInterval);
            while (await timer.WaitForNextTickAsync(ct))
                await CheckOnceAsync(ct);
        }
        catch (OperationCanceledException)
        {
            // Page torn down / circuit closed — expected, stop polling.
        }
        catch (ObjectDisposedException)
        {
            // Disposed during teardown. Same meaning as a cancellation: stop polling.
        }
    }

    private async Task CheckOnceAsync(CancellationToken ct)
    {
        // Every failure is logged at debug level and swallowed, including a cancellation during
        // the request. The banner keeps its current state, and the loop stops at its next wait.
        try
        {
            var serverVersion = await Api.GetServerVersionAsync(ct);
            // Ordinal match: a version differing only in case from the dismissed one still counts
            // as new.
            var update = AppVersionUpdate.WebRefreshNeeded(_running, serverVersion)
                         && !string.Equals(serverVersion, _dismissedVersion, StringComparison.Ordinal);

            // Re-renders only on a change of visibility. InvokeAsync is needed because the poll
            // can resume outside the renderer's context.
            if (update && !_show)
            {
                // Kept so OnDismiss knows which version to suppress.
                _targetVersion = serverVersion;
                _show = true;
                await InvokeAsync(StateHasChanged);
            }
            else if (!update && _show)
            {
                _show = false;
                await InvokeAsync(StateHasChanged);
            }
        }
        catch (Exception ex)
        {
            // Fail quiet: an unreachable server just leaves the banner
            // hidden — the next tick retries on its own.
            Logger.LogDebug(ex, "VersionUpdateBanner: version poll failed; leaving banner hidden.");
        }
    }

    private void OnRefresh()
    {
        // Full page reload so the new bundle is fetched.
        Navigation.NavigateTo(Navigation.Uri, forceLoad: true);
    }

    private void OnDismiss()
    {
        // Remember the dismissed version so the poll does not resurface the
        // banner for the same build; a NEWER build still shows it again.
        _dismissedVersion = _targetVersion;
        // No StateHasChanged here: the click callback's receiver is this component, so it
        // re-renders after the handler returns.
        _show = false;
    }

    public void Dispose()
    {
        // Mark disposed first so a check still in flight bails, then stop the
        // poll loop.
        _disposed = true;
        // _cts is still null if Dispose runs before the first render, and _disposed then stops
        // OnAfterRenderAsync from creating one.
        _cts?.Cancel();
        _cts?.Dispose();
    }
}
