/*
 * Shows the user's latest body metrics as a responsive grid of tiles, one tile per metric the API
 * returned a value for. The snapshot is fetched once during initialization. After that, a
 * background loop started after the first render fetches it again every 60 seconds. Rendering
 * reads only the cached snapshot. A fetch replaces it only when the API returns a non-null result,
 * so failures and empty responses leave the previous tiles on screen. Disposal cancels the loop
 * and releases the timer and its token source.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public class BodyMetricTiles : ComponentBase, IAsyncDisposable
{
    [Inject]
    private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.BodyMetricTiles> L { get; set; } = default!;

    [Inject]
    private ILogger<BodyMetricTiles> Logger { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// The last non-null snapshot. It stays null until the first successful fetch, and while it is
    /// null nothing is rendered.
    /// </summary>
    private BodyMetricsLatestDto? _latest;
    /// <summary>
    /// The timer and the token source are created together in OnAfterRenderAsync and released
    /// together in DisposeAsync.
    /// </summary>
    private PeriodicTimer? _timer;
    private CancellationTokenSource? _cts;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (_latest is { } m)
        {
            // Each tile sits in a MudItem with breakpoints 12/6/4. That gives one tile per row on
            // extra-small screens, two per row from sm up and three per row from md up.
            foreach (var tile in PresentTiles(m))
            {
                __builder.OpenComponent<MudItem>(0);
                __builder.AddComponentParameter(1, "xs", 12);
                __builder.AddComponentParameter(2, "sm", 6);
                __builder.AddComponentParameter(3, "md", 4);
                __builder.AddAttribute(4, "ChildContent", (RenderFragment)(tileBuilder =>
                {
                    tileBuilder.OpenComponent<BodyMetricTile>(5);
                    tileBuilder.AddComponentParameter(6, "Label", tile.Label);
                    tileBuilder.AddComponentParameter(7, "Unit", tile.Unit);
                    tileBuilder.AddComponentParameter(8, "Icon", tile.Icon);
                    tileBuilder.AddComponentParameter(9, "Value", tile.Value);
                    tileBuilder.CloseComponent();
                }));
                __builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Yields the tiles in a fixed order (weight, body fat, resting heart rate, sleep, hydration)
    /// and skips any metric that is null. For example, a snapshot with only weight and sleep yields
    /// two tiles. Labels go through the localizer, but units are fixed strings.
    /// </summary>
    private IEnumerable<(string Label, string Unit, string Icon, BodyMetricLatestValueDto Value)> PresentTiles(BodyMetricsLatestDto m)
    {
        if (m.Weight is { } w)
            yield return (L["Weight"], "kg", "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M12,12c-1.66,0-3-1.34-3-3 s1.34-3,3-3s3,1.34,3,3S13.66,12,12,12z\"/><rect height=\"1\" width=\"1\" x=\"10\" y=\"8.5\"/><rect height=\"1\" width=\"1\" x=\"11.5\" y=\"8.5\"/><rect height=\"1\" width=\"1\" x=\"13\" y=\"8.5\"/></g></g>", w);
        if (m.BodyFatPct is { } bf)
            yield return (L["BodyFat"], "%", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><g><g><path d=\"M7.5,11C9.43,11,11,9.43,11,7.5S9.43,4,7.5,4S4,5.57,4,7.5S5.57,11,7.5,11z M7.5,6C8.33,6,9,6.67,9,7.5S8.33,9,7.5,9 S6,8.33,6,7.5S6.67,6,7.5,6z\"/></g></g><g><rect height=\"2\" transform=\"matrix(0.7071 -0.7071 0.7071 0.7071 -4.9706 12)\" width=\"20.63\" x=\"1.69\" y=\"11\"/></g><g><g><path d=\"M16.5,13c-1.93,0-3.5,1.57-3.5,3.5s1.57,3.5,3.5,3.5s3.5-1.57,3.5-3.5S18.43,13,16.5,13z M16.5,18 c-0.83,0-1.5-0.67-1.5-1.5s0.67-1.5,1.5-1.5s1.5,0.67,1.5,1.5S17.33,18,16.5,18z\"/></g></g></g></g>", bf);
        if (m.RestingHeartRate is { } hr)
            yield return (L["RestingHeartRate"], "bpm", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 21.35l-1.45-1.32C5.4 15.36 2 12.28 2 8.5 2 5.42 4.42 3 7.5 3c1.74 0 3.41.81 4.5 2.09C13.09 3.81 14.76 3 16.5 3 19.58 3 22 5.42 22 8.5c0 3.78-3.4 6.86-8.55 11.54L12 21.35z\"/>", hr);
        if (m.SleepHours is { } sl)
            yield return (L["Sleep"], "h", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M12.34 2.02C6.59 1.82 2 6.42 2 12c0 5.52 4.48 10 10 10 3.71 0 6.93-2.02 8.66-5.02-7.51-.25-12.09-8.43-8.32-14.96z\"/></g></g>", sl);
        if (m.WaterLiters is { } water)
            yield return (L["Hydration"], "L", "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M12,2c-5.33,4.55-8,8.48-8,11.8c0,4.98,3.8,8.2,8,8.2s8-3.22,8-8.2C20,10.48,17.33,6.55,12,2z M7.83,14 c0.37,0,0.67,0.26,0.74,0.62c0.41,2.22,2.28,2.98,3.64,2.87c0.43-0.02,0.79,0.32,0.79,0.75c0,0.4-0.32,0.73-0.72,0.75 c-2.13,0.13-4.62-1.09-5.19-4.12C7.01,14.42,7.37,14,7.83,14z\"/>", water);
    }

    /// <summary>
    /// The first fetch completes before the component's first render, so tiles can appear without
    /// waiting for the timer.
    /// </summary>
    protected override async Task OnInitializedAsync() => await RefreshAsync().ConfigureAwait(false);

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The firstRender check and the null check on the timer together allow at most one polling
        // loop per component instance.
        if (!firstRender || _timer is not null)
            return;

        _cts = new CancellationTokenSource();
        _timer = new PeriodicTimer(TimeSpan.FromSeconds(60));
        // The loop runs without being awaited and keeps going until the token is cancelled.
        _ = PollLoopAsync(_cts.Token);
    }

    private async Task PollLoopAsync(CancellationToken ct)
    {
        try
        {
            // The wait throws OperationCanceledException once the token is cancelled. Each tick's
            // refresh is marshalled through InvokeAsync onto the renderer's context.
            while (await _timer!.WaitForNextTickAsync(ct).ConfigureAwait(false))
                await InvokeAsync(RefreshAsync).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // Expected on dispose — the CTS is cancelled and the pending
            // WaitForNextTickAsync throws; nothing to do.
        }
    }

    internal async Task RefreshAsync()
    {
        try
        {
            var next = await Api.GetBodyMetricsLatestAsync().ConfigureAwait(false);
            // A null result keeps the old snapshot. The informational log is written only when
            // there was an old snapshot to keep.
            if (next is not null) _latest = next;
            else if (_latest is not null) Logger.LogInformation("Dashboard.Tiles.BodyMetrics: refresh returned empty; kept last-good");
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Dashboard.Tiles.BodyMetrics: refresh failed; kept last-good");
        }
        // The re-render is requested even after a failed fetch. It goes through InvokeAsync
        // because ConfigureAwait(false) may resume off the renderer's context.
        await InvokeAsync(StateHasChanged).ConfigureAwait(false);
    }

    public async ValueTask DisposeAsync()
    {
        // Cancelling first makes the pending tick wait throw inside the loop. The timer and the
        // token source are disposed only after that. If OnAfterRenderAsync never ran, both are
        // null and disposal does nothing.
        if (_cts is not null)
            await _cts.CancelAsync();
        _timer?.Dispose();
        _cts?.Dispose();
    }
}
