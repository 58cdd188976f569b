/*
 * Shows a dashboard tile with the current glucose reading, or an empty card until a reading
 * exists. Initialization loads the user's preferred unit and then fetches the latest reading.
 * After the first render, the component waits for the browser time zone to resolve and starts a
 * 60-second polling loop that refreshes through the renderer. The fields `_latest` and `_unit`
 * drive every render, and a failed or empty refresh leaves the previous reading in place.
 * `DisposeAsync` stops the loop and detaches the time-zone handler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Cyvidex.Shared.Dtos;
using Cyvidex.Domain.Enums;
using Cyvidex.App.Shared.Components.Dashboard;
using Cyvidex.App.Shared.Services;
using MudBlazor;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// "Now" tile on its own card with right-aligned trend icon and a mg/dL · mmol/L
/// unit toggle in the footer. Empty state via <see cref="WidgetEmptyCard"/>.
/// </summary>
public class GlucoseWidget : ComponentBase, IAsyncDisposable
{
    [Inject] private BrowserTimeProvider BrowserTime { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.GlucoseWidget> L { get; set; } = null!;
    [Inject] private ILogger<GlucoseWidget> Logger { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// The last reading received. Null selects the empty card, and refreshes that return nothing
    /// never set it back to null.
    /// </summary>
    private GlucoseReadingDto? _latest;
    /// <summary>
    /// Starts as mg/dL and is overwritten by the stored user preference during initialization and
    /// by the footer toggle.
    /// </summary>
    private GlucoseUnit _unit = GlucoseUnit.MgPerDl;
    /// <summary>
    /// Created together with `_cts` on the first render. Cancelling `_cts` interrupts the pending
    /// tick wait in `PollLoopAsync`.
    /// </summary>
    private PeriodicTimer? _timer;
    private CancellationTokenSource? _cts;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_latest is { } g)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddComponentParameter(1, "Class", "x-elevated x-lift h-100");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddComponentParameter(3, "Style", "border-radius: 20px;");
            builder.AddComponentParameter(4, "data-testid", "glucose-widget");
            // The lambda captures the pattern variable `g`, so the card content renders the same
            // reading snapshot the branch tested.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(0);
                card.AddAttribute(1, "ChildContent", (RenderFragment)(content => BuildReading(content, g)));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<WidgetEmptyCard>(10);
            builder.AddComponentParameter(11, "Icon", Icons.Material.Filled.Bloodtype);
            builder.AddComponentParameter(12, "Color", Color.Error);
            builder.AddComponentParameter(13, "Title", L["Title"].Value);
            builder.AddComponentParameter(14, "TestKey", "glucose");
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Sequence numbers are spaced by tens because each `AddText` call uses `seq` through `seq+4`,
    /// so the calls here take 10–14, 30–34, 40–44 and 52–56 without overlapping.
    /// </summary>
    private void BuildReading(RenderTreeBuilder b, GlucoseReadingDto g)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "d-flex align-center gap-2 mb-2");
        b.OpenComponent<MudIcon>(2);
        b.AddComponentParameter(3, "Icon", Icons.Material.Filled.Bloodtype);
        b.AddComponentParameter(4, "Color", Color.Error);
        b.CloseComponent();
        AddText(b, 10, Typo.subtitle2, "opacity: 0.72;", null, L["Title"].Value);
        b.OpenComponent<MudSpacer>(20);
        b.CloseComponent();
        b.OpenComponent<MudIcon>(21);
        b.AddComponentParameter(22, "Icon", TrendIcon(g.Trend));
        b.AddComponentParameter(23, "Size", Size.Small);
        b.AddComponentParameter(24, "data-testid", "glucose-trend");
        b.CloseComponent();
        b.CloseElement();

        // Both lines derive from the same integer mg/dL value. Only the `mmol` flag passed to
        // `GlucoseDisplay.Format` differs between the primary and secondary lines.
        AddText(b, 30, Typo.h3, "font-weight: 800;", "glucose-value", PrimaryValue(g.ValueMgPerDl));
        AddText(b, 40, Typo.caption, "opacity: 0.72;", null, SecondaryValue(g.ValueMgPerDl));

        b.OpenElement(50, "div");
        b.AddAttribute(51, "class", "d-flex align-center justify-space-between mt-2");
        // The measured time is converted to the browser's zone and shown in short-time ("t")
        // format inside the localized "Updated" template.
        AddText(b, 52, Typo.caption, "opacity: 0.6;", null,
            string.Format(L["Updated"].Value, BrowserTime.ToLocal(g.MeasuredAt).ToString("t")));
        b.OpenComponent<MudToggleGroup<GlucoseUnit>>(60);
        b.AddComponentParameter(61, "Value", _unit);
        b.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<GlucoseUnit>(this, OnUnitChanged));
        b.AddComponentParameter(63, "Size", Size.Small);
        b.AddComponentParameter(64, "CheckMark", false);
        b.AddComponentParameter(65, "data-testid", "glucose-unit-toggle");
        b.AddAttribute(66, "ChildContent", (RenderFragment)(items =>
        {
            // The first item occupies 0–2, so the second starts at 3.
            AddUnitItem(items, 0, GlucoseUnit.MgPerDl, L["UnitMgdl"].Value);
            AddUnitItem(items, 3, GlucoseUnit.MmolPerL, L["UnitMmol"].Value);
        }));
        b.CloseComponent();
        b.CloseElement();
    }

    /// <summary>
    /// Reserves `seq` through `seq+4`. When `testId` is null, `seq+3` is simply unused, which keeps
    /// the other sequence numbers stable between renders.
    /// </summary>
    private static void AddText(RenderTreeBuilder b, int seq, Typo typo, string style, string? testId, string text)
    {
        b.OpenComponent<MudText>(seq);
        b.AddComponentParameter(seq + 1, "Typo", typo);
        b.AddComponentParameter(seq + 2, "Style", style);
        if (testId is not null) b.AddComponentParameter(seq + 3, "data-testid", testId);
        b.AddAttribute(seq + 4, "ChildContent", (RenderFragment)(t => t.AddContent(0, text)));
        b.CloseComponent();
    }

    private static void AddUnitItem(RenderTreeBuilder b, int seq, GlucoseUnit unit, string text)
    {
        b.OpenComponent<MudToggleItem<GlucoseUnit>>(seq);
        b.AddComponentParameter(seq + 1, "Value", unit);
        b.AddComponentParameter(seq + 2, "Text", text);
        b.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Unit preference is user-wide — one value drives both bars. Null
        // (anonymous / pre-onboarding) keeps the mg/dL default.
        try
        {
            // A null profile or any exception leaves `_unit` at mg/dL.
            var me = await Me.GetMeAsync().ConfigureAwait(false);
            if (me is not null) _unit = me.User.PreferredGlucoseUnit;
        }
        catch
        {
            // Ignore — default unit stays; widget still renders.
        }

        // Runs after the unit lookup, so the first data render uses the preferred unit.
        await RefreshAsync().ConfigureAwait(false);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Setup happens once. The `_timer` check below also guards against starting a second loop.
        if (!firstRender) return;
        if (!BrowserTime.Resolved)
        {
            // The handler is attached before awaiting resolution so that a later zone change
            // re-renders the times in local form.
            BrowserTime.Changed += OnZoneChanged;
            await BrowserTime.EnsureResolvedAsync();
        }
        if (_timer is not null) return;
        _cts = new CancellationTokenSource();
        _timer = new PeriodicTimer(TimeSpan.FromSeconds(60));
        // Fire-and-forget. The loop ends through cancellation or timer disposal rather than being
        // awaited.
        _ = PollLoopAsync(_cts.Token);
    }

    private void OnZoneChanged()
    {
        InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, $"{nameof(GlucoseWidget)}.{nameof(OnZoneChanged)}");
    }

    private async Task PollLoopAsync(CancellationToken ct)
    {
        try
        {
            // `WaitForNextTickAsync` returns false once the timer is disposed and throws on
            // cancellation. Both end the loop, and the exception is swallowed below.
            while (await _timer!.WaitForNextTickAsync(ct).ConfigureAwait(false))
            {
                // The timer continuation runs off the renderer context, so the refresh is
                // marshalled back through `InvokeAsync`.
                await InvokeAsync(RefreshAsync).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    internal async Task RefreshAsync()
    {
        try
        {
            var live = await Api.GetGlucoseLiveAsync().ConfigureAwait(false);
            // A null response and a response without `Latest` are treated the same way, as an
            // empty refresh.
            var fresh = live?.Latest;
            if (fresh is not null)
            {
                _latest = fresh;
            }
            else if (_latest is not null)
            {
                // Logged only when there is an older reading being kept. With no prior reading,
                // the empty card simply stays.
                Logger.LogInformation("Dashboard.Tiles.Glucose: refresh returned empty; kept last-good from {MeasuredAt:o}", _latest.MeasuredAt);
            }
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Dashboard.Tiles.Glucose: refresh failed; kept last-good");
        }
        // Always requests a re-render, including after a failure, through `InvokeAsync` because of
        // the earlier `ConfigureAwait(false)`.
        await InvokeAsync(StateHasChanged).ConfigureAwait(false);
    }

    private async Task OnUnitChanged(GlucoseUnit unit)
    {
        // The local value changes and re-renders before the API call, so the toggle responds
        // immediately. A failed save leaves the local choice in place.
        _unit = unit;
        StateHasChanged();
        try { await Api.SetGlucoseUnitAsync(unit).ConfigureAwait(false); }
        catch { /* tile keeps its local choice for the session */ }
    }

    /// <summary>Primary bar: the user's chosen unit.</summary>
    private string PrimaryValue(int mgPerDl) =>
        GlucoseDisplay.Format(mgPerDl, _unit == GlucoseUnit.MmolPerL);

    /// <summary>Secondary bar: always the other unit.</summary>
    private string SecondaryValue(int mgPerDl) =>
        GlucoseDisplay.Format(mgPerDl, _unit != GlucoseUnit.MmolPerL);

    /// <summary>
    /// Any trend value not listed falls back to the Remove icon.
    /// </summary>
    private static string TrendIcon(GlucoseTrend t) => t switch
    {
        GlucoseTrend.RisingQuickly => Icons.Material.Filled.KeyboardDoubleArrowUp,
        GlucoseTrend.Rising => Icons.Material.Filled.KeyboardArrowUp,
        GlucoseTrend.Stable => Icons.Material.Filled.ArrowRightAlt,
        GlucoseTrend.Falling => Icons.Material.Filled.KeyboardArrowDown,
        GlucoseTrend.FallingQuickly => Icons.Material.Filled.KeyboardDoubleArrowDown,
        _ => Icons.Material.Filled.Remove
    };

    public async ValueTask DisposeAsync()
    {
        // Removing a handler that was never attached is a no-op for a C# event, so this runs
        // unconditionally.
        BrowserTime.Changed -= OnZoneChanged;
        // Cancellation comes before disposal so that the polling loop observes the token before
        // the timer and source are released.
        if (_cts is not null) await _cts.CancelAsync();
        _timer?.Dispose();
        _cts?.Dispose();
    }
}
