/*
 * Shows today's latest value for one health series chosen by the widget's config, refetching on
 * init, whenever the parsed series changes, and every 60 seconds after first render. Each refresh
 * pulls all of today's rows and keeps the first row whose Type matches _series; empty results and
 * errors only log and keep the previous value. ParseSeries maps the config's series string to the
 * enum, defaulting to OtherBodyMeasure.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>
/// Generic "latest value" widget. Reads `{ series: "<name>" }` from widget
/// config so one component serves every series. Refreshes today's health
/// values every 60 s.
/// </summary>
public partial class MetricWidget : ComponentBase, IAsyncDisposable
{
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private ILogger<MetricWidget> Logger { get; set; } = default!;

    /// <summary>Widget config — `{ series: "<name>" }`; falls back to the default series when missing.</summary>
    [Parameter] public JsonElement? Config { get; set; }

    private HealthSeriesType _series = HealthSeriesType.OtherBodyMeasure;
    private BodyMetricLatestValueDto? _value;
    private PeriodicTimer? _timer;
    private CancellationTokenSource? _cts;

    protected override async Task OnParametersSetAsync()
    {
        var series = ParseSeries(Config);
        // On the first pass OnInitializedAsync has already set _series, so this returns without a
        // second fetch; a later Config naming a different series clears the old value first, so
        // the old number isn't shown under the new label.
        if (series == _series) return;
        _series = series;
        _value = null;
        await RefreshAsync().ConfigureAwait(false);
    }

    protected override async Task OnInitializedAsync()
    {
        _series = ParseSeries(Config);
        await RefreshAsync().ConfigureAwait(false);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender || _timer is not null) return;
        _cts = new CancellationTokenSource();
        _timer = new PeriodicTimer(TimeSpan.FromSeconds(60));
        _ = PollLoopAsync(_cts.Token);
    }

    private async Task PollLoopAsync(CancellationToken ct)
    {
        try
        {
            while (await _timer!.WaitForNextTickAsync(ct).ConfigureAwait(false))
                await InvokeAsync(RefreshAsync).ConfigureAwait(false);
        }
        catch (OperationCanceledException) { /* tear-down */ }
    }

    internal async Task RefreshAsync()
    {
        try
        {
            var rows = await Api.GetHealthTodayAsync().ConfigureAwait(false);
            if (rows is { Count: > 0 })
            {
                // Only the first matching row is used; with no match _value stays as it was, null
                // after a series switch, and a row without AsOf is stamped with UtcNow.
                var hit = rows.FirstOrDefault(r => r.Type == _series);
                if (hit is not null)
                    _value = new BodyMetricLatestValueDto(Value: (decimal)hit.Value!.Value, MeasuredAt: hit.AsOf ?? DateTimeOffset.UtcNow);
            }
            else if (_value is not null)
            {
                Logger.LogInformation("Dashboard.Tiles.Metric: refresh returned empty; kept last-good ({Series})", _series);
            }
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Dashboard.Tiles.Metric: refresh failed; kept last-good ({Series})", _series);
        }
        await InvokeAsync(StateHasChanged).ConfigureAwait(false);
    }

    private static HealthSeriesType ParseSeries(JsonElement? config)
    {
        if (config is null) return HealthSeriesType.OtherBodyMeasure;
        // TryGetProperty throws when config isn't a JSON object and GetString throws when series
        // isn't a string (e.g. 5); the catch turns both into the default.
        try
        {
            if (config.Value.TryGetProperty("series", out var s))
            {
                var raw = s.GetString();
                // Matching ignores case, so a member named Weight would match "weight";
                // Enum.TryParse also accepts numeric strings.
                if (!string.IsNullOrEmpty(raw) && Enum.TryParse<HealthSeriesType>(raw, ignoreCase: true, out var v))
                    return v;
            }
        }
        catch { /* fall through to default */ }
        return HealthSeriesType.OtherBodyMeasure;
    }

    public async ValueTask DisposeAsync()
    {
        if (_cts is not null) await _cts.CancelAsync();
        _timer?.Dispose();
        _cts?.Dispose();
    }
}
