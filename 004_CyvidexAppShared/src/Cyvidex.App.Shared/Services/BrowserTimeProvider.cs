using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Cyvidex.App.Shared.Services;

/// <summary>
/// Resolves the viewing device's IANA time zone and UTC offset (via the <c>cyvidex-browsertime.js</c> module) at
/// <see cref="EnsureResolvedAsync"/>, then converts UTC instants for display. The IANA zone is preferred because
/// it carries DST rules; the captured offset is used when the zone cannot be found.
/// </summary>
public sealed class BrowserTimeProvider(IJSRuntime js, ILogger<BrowserTimeProvider> logger)
{
    private const string ModuleUrl = "./_content/Cyvidex.App.Shared/js/cyvidex-browsertime.js";

    private readonly IJSRuntime js = js;
    private readonly ILogger<BrowserTimeProvider> logger = logger;

    private IJSObjectReference? _module;
    private TimeZoneInfo? _zone;
    private TimeSpan? _offset;

    private Task? _inflight;

    /// <summary>Raised whenever a display conversion may change, so consumers can re-render.</summary>
    public event Action? Changed;

    /// <summary>True once the browser time zone has been resolved and display times can convert to local.</summary>
    public bool Resolved => _zone is not null || _offset is not null;

    /// <summary>
    /// Resolves the browser time zone once (no-op if already resolved) and raises <see cref="Changed"/> only when
    /// a resolution actually completes. Best-effort, never throws; on JS failure display falls back to UTC.
    /// </summary>
    public async ValueTask EnsureResolvedAsync()
    {
        // After a successful resolve, _inflight keeps its completed task, and this check returns
        // before that task is awaited again.
        if (Resolved)
        {
            return;
        }

        // De-duplicate concurrent resolutions.
        _inflight ??= ResolveAsync();

        try
        {
            await _inflight.ConfigureAwait(false);
        }
        catch
        {
            // Swallow so callers never observe a failure; a future call can retry.
        }
    }

    private async Task ResolveAsync()
    {
        // Yield first so the caller stores this task before a failure path clears it.
        await Task.Yield();

        try
        {
            // The module is cached, so a retry after getBrowserTimeZone fails does not import it
            // again.
            _module ??= await js.InvokeAsync<IJSObjectReference>("import", [ModuleUrl]).ConfigureAwait(false);

            var info = await _module.InvokeAsync<BrowserTimeInfo>("getBrowserTimeZone")
                .ConfigureAwait(false);

            // Stored before the zone lookup so the captured offset stays as the fallback when the
            // IANA id is empty or unknown on this host.
            _offset = TimeSpan.FromMinutes(info.OffsetMinutes);

            var id = info.IanaId;
            if (!string.IsNullOrEmpty(id))
            {
                try
                {
                    _zone = TimeZoneInfo.FindSystemTimeZoneById(id);
                }
                catch (TimeZoneNotFoundException)
                {
                    // Null leaves ToLocal on the fixed-offset path.
                    _zone = null;
                }
                catch (InvalidTimeZoneException)
                {
                    _zone = null;
                }
            }

            // Raised only on the success path. Both catch blocks return without notifying.
            Changed?.Invoke();
        }
        catch (Exception ex) when (ex is JSDisconnectedException or InvalidOperationException)
        {
            // Prerender (no circuit) or disposed circuit: allow a later EnsureResolvedAsync to retry.
            _inflight = null;
        }
        catch (Exception ex)
        {
            // No JS interop / zone data: display falls back to UTC; allow a later retry.
            logger.LogDebug(ex, "BrowserTimeProvider: could not resolve the browser time zone; falling back to UTC.");
            _inflight = null;
        }
    }

    /// <summary>
    /// Converts a UTC instant to the resolved browser time zone for display. Returns <paramref name="value"/>
    /// unchanged when nothing resolved, preserving the UTC fallback.
    /// </summary>
    public DateTimeOffset ToLocal(DateTimeOffset value)
    {
        if (_zone is not null)
        {
            return TimeZoneInfo.ConvertTime(value, _zone);
        }

        // A fixed offset does not follow DST. With an offset of +60 minutes, 12:00Z always shows
        // as 13:00+01:00, even for instants on the other side of a DST change.
        return _offset is { } off ? value.ToOffset(off) : value;
    }
}
