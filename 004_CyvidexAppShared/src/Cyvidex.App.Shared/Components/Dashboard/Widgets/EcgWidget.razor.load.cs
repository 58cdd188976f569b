/*
 * Fetches the ECG readings when the widget initializes and again every 60 seconds once it has
 * first rendered, keeping the newest reading by RecordedAt in _latest for the render code. An
 * empty result or a thrown error leaves the previous reading in place and only logs, and disposal
 * cancels the polling loop.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

public partial class EcgWidget
{
    protected override async Task OnInitializedAsync() => await RefreshAsync().ConfigureAwait(false);

    protected override void OnAfterRender(bool first)
    {
        // Starts the loop only once: later renders, or a repeat with the timer already set, return
        // here.
        if (!first || _timer is not null) return;
        _cts = new CancellationTokenSource();
        _timer = new PeriodicTimer(TimeSpan.FromSeconds(60));
        _ = PollAsync(_cts.Token);
    }

    private async Task PollAsync(CancellationToken ct)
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
            var readings = await Api.GetEcgAsync().ConfigureAwait(false);
            // The newest reading wins; an empty list gives null, which keeps the last reading.
            var latest = readings.OrderByDescending(x => x.RecordedAt).FirstOrDefault();
            if (latest is not null)
            {
                _latest = latest;
            }
            else if (_latest is not null)
            {
                Logger.LogInformation("Dashboard.Tiles.Ecg: empty; kept last-good");
            }
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Dashboard.Tiles.Ecg: refresh failed");
        }
        await InvokeAsync(StateHasChanged).ConfigureAwait(false);
    }

    public async ValueTask DisposeAsync()
    {
        if (_cts is not null) await _cts.CancelAsync();
        _timer?.Dispose();
        _cts?.Dispose();
    }
}
