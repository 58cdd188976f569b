using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.App.Shared.Services;
using Cyvidex.Sites.Content;
using Cyvidex.Sites.Layout;
using Cyvidex.Sites.Widgets;
using Breakpoint = Cyvidex.Sites.Layout.Breakpoint;

namespace Cyvidex.App.Shared.Components.Site.Builder;

/// <summary>
/// The middle canvas column: hosts the site's edit mode in an iframe, owns the
/// JS interop wiring and token lifecycle, and renders the device switcher
/// above the frame.
/// </summary>
public class BuilderCanvas : ComponentBase, IAsyncDisposable, IBuilderEditHost
{
    [Inject] private System.TimeProvider Clock { get; set; } = default!;
    [Inject] private IConfiguration Configuration { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;
    [Inject] private ILogger<BuilderCanvas> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;

    [Parameter, EditorRequired] public Guid WebsiteId { get; set; }
    [Parameter, EditorRequired] public string Slug { get; set; } = "";

    /// <summary>The site's pages (draft structure); used to resolve the active page's key for edit-mode navigation.</summary>
    [Parameter, EditorRequired] public IReadOnlyList<EditorPageDto> Pages { get; set; } = Array.Empty<EditorPageDto>();

    /// <summary>Fired with the full ready.blocks summary so the parent can seed its Blocks + Issues panels.</summary>
    [Parameter] public EventCallback<IReadOnlyList<ReadyBlockSummary>> OnReady { get; set; }

    /// <summary>
    /// The site's canvas base URL: the site's own host, which serves its edit mode.
    /// </summary>
    private string CanvasBaseUrl => SiteCanvasOrigin.BaseUrlFor(Configuration, Slug, Logger);

    /// <summary>
    /// This keeps only scheme, host and port; the path and query are dropped. It throws if the
    /// configured base URL isn't absolute.
    /// </summary>
    private string CanvasOrigin => new Uri(CanvasBaseUrl, UriKind.Absolute).GetLeftPart(UriPartial.Authority);

    // -- live state ------------------------------------------------------

    private ElementReference _iframeEl;
    private IJSObjectReference? _module;
    private DotNetObjectReference<BuilderCanvas>? _self;
    /// <summary>
    /// The frame stays blank until NavigateAsync sets the edit URL.
    /// </summary>
    private string _iframeSrc = "about:blank";

    private string? _token;
    private DateTimeOffset _tokenExpiresAt;
    private System.Threading.Timer? _refreshTimer;

    private Guid? _activePageId;
    private string? _activePageKey;

    private bool _loadError;   // hard failure — shows the load-error alert
    private bool _canvasReady; // flips true on a "ready" message
    private bool _canvasTimedOut; // shows the handshake-timeout fallback

    private System.Threading.ITimer? _handshakeTimer;
    private System.Threading.ITimer? _handshakeTelemetryTimer;
    private System.DateTimeOffset _handshakeStartedAt;

    /// <summary>
    /// Shown when the canvas reports an error it can name. Distinct from
    /// <see cref="_canvasTimedOut"/>, which means no signal arrived at all.
    /// </summary>
    private string? _canvasErrorMessage;
    /// <summary>
    /// The UI fallback shows at 15s. The telemetry report follows 45s later if ready still hasn't
    /// arrived.
    /// </summary>
    private const int HandshakeUiTimeoutSeconds = 15;
    private const int HandshakeTelemetryTimeoutSeconds = 60;

    // -- domain state ----------------------------------------------------

    // The full per-block layout the host holds locally, since BlockLayout is
    // opaque on the wire — every mutation computes a new one off this.
    private readonly Dictionary<Guid, BlockLayout> _layouts = new();
    // Block content as last saved from this canvas; newer than the Pages parameter.
    private readonly Dictionary<Guid, JsonElement> _savedContent = new();
    // Replaced wholesale on every ready (refresh / page switch).
    private List<ReadyBlockSummary> _blocks = new();
    private readonly BuilderUndoStack _undo = new();

    private Breakpoint _breakpoint = Breakpoint.Desktop;
    private NodeAddress? _selection;

    private NodeAddress? _hover;

    /// <summary>The active page's id.</summary>
    public Guid? ActivePageId => _activePageId;
    /// <summary>The device frame the canvas iframe is constrained to.</summary>
    public Breakpoint Breakpoint => _breakpoint;
    /// <summary>The current canvas selection — read by the inspector.</summary>
    public NodeAddress? Selection => _selection;

    public event Action? HostStateChanged;

    /// <summary>
    /// HostStateChanged lets other components react. The re-render is marshalled through
    /// InvokeAsync and not awaited.
    /// </summary>
    private void RaiseHostStateChanged()
    {
        HostStateChanged?.Invoke();
        _ = InvokeAsync(StateHasChanged);
    }

    /// <summary>The locally-seeded layouts per block — the inspector reads from here.</summary>
    public IReadOnlyDictionary<Guid, BlockLayout> Layouts => _layouts;
    /// <summary>The ready-block summary the current canvas load reported.</summary>
    public IReadOnlyList<ReadyBlockSummary> Blocks => _blocks;
    public bool CanUndo => _undo.CanUndo;
    public bool CanRedo => _undo.CanRedo;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column");
        builder.AddAttribute(2, "style", "height:100%;min-height:0");
        builder.AddAttribute(3, "data-testid", "builder-canvas");

        builder.OpenComponent<DeviceSwitcher>(4);
        builder.AddComponentParameter(5, "Breakpoint", _breakpoint);
        builder.AddComponentParameter(6, "BreakpointChanged",
            EventCallback.Factory.Create<Breakpoint>(this, SetBreakpointAsync));
        builder.CloseComponent();

        // The named-error alert and the timeout alert can show together.
        if (_canvasErrorMessage is not null)
        {
            builder.OpenComponent<MudAlert>(7);
            builder.AddComponentParameter(8, "Severity", Severity.Warning);
            builder.AddComponentParameter(9, "Class", "mt-2");
            builder.AddComponentParameter(10, "data-testid", "builder-canvas-error");
            builder.AddComponentParameter(11, "Dense", true);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(13, _canvasErrorMessage);
            }));
            builder.CloseComponent();
        }

        if (_canvasTimedOut)
        {
            builder.OpenComponent<MudAlert>(14);
            builder.AddComponentParameter(15, "Severity", Severity.Warning);
            builder.AddComponentParameter(16, "Class", "mt-2");
            builder.AddComponentParameter(17, "data-testid", "builder-canvas-timeout");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(alert =>
            {
                alert.OpenComponent<MudText>(19);
                alert.AddComponentParameter(20, "Typo", Typo.subtitle2);
                alert.AddAttribute(21, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(22, L["BuilderCanvasTimeoutTitle"].Value);
                }));
                alert.CloseComponent();

                alert.OpenComponent<MudText>(24);
                alert.AddComponentParameter(25, "Typo", Typo.body2);
                alert.AddComponentParameter(26, "Class", "mt-1");
                alert.AddAttribute(27, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(28, L["BuilderCanvasTimeoutMessage"].Value);
                }));
                alert.CloseComponent();

                alert.OpenElement(30, "div");
                alert.AddAttribute(31, "class", "d-flex gap-2 mt-3 flex-wrap");

                alert.OpenComponent<MudButton>(32);
                alert.AddComponentParameter(33, "Size", Size.Small);
                alert.AddComponentParameter(34, "Variant", Variant.Filled);
                alert.AddComponentParameter(35, "Color", Color.Primary);
                alert.AddComponentParameter(36, "StartIcon",
                    "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 19H5V5h7V3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2v-7h-2v7zM14 3v2h3.59l-9.83 9.83 1.41 1.41L19 6.41V10h2V3h-7z\"/>");
                alert.AddComponentParameter(37, "Href", CanvasBaseUrl);
                alert.AddComponentParameter(38, "Target", "_blank");
                alert.AddComponentParameter(39, "data-testid", "builder-canvas-open-site");
                alert.AddAttribute(40, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(41, L["BuilderOpenSiteInNewTab"].Value);
                }));
                alert.CloseComponent();

                alert.OpenComponent<MudButton>(43);
                alert.AddComponentParameter(44, "Size", Size.Small);
                alert.AddComponentParameter(45, "Variant", Variant.Text);
                alert.AddComponentParameter(46, "StartIcon",
                    "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17.65 6.35C16.2 4.9 14.21 4 12 4c-4.42 0-7.99 3.58-7.99 8s3.57 8 7.99 8c3.73 0 6.84-2.55 7.73-6h-2.08c-.82 2.33-3.04 4-5.65 4-3.31 0-6-2.69-6-6s2.69-6 6-6c1.66 0 3.14.69 4.22 1.78L13 11h7V4l-2.35 2.35z\"/>");
                alert.AddComponentParameter(47, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, RetryCanvasAsync));
                alert.AddComponentParameter(48, "data-testid", "builder-canvas-retry");
                alert.AddAttribute(49, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(50, CL["Retry"].Value);
                }));
                alert.CloseComponent();

                alert.CloseElement();
            }));
            builder.CloseComponent();
        }
        // While the load error shows, no iframe is rendered.
        if (_loadError)
        {
            builder.OpenComponent<MudAlert>(51);
            builder.AddComponentParameter(52, "Severity", Severity.Error);
            builder.AddComponentParameter(53, "Class", "mt-2");
            builder.AddComponentParameter(54, "data-testid", "builder-canvas-load-error");
            builder.AddAttribute(55, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(56, L["BuilderCanvasLoadError"].Value);
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "x-device-frame flex-grow-1");
            builder.AddAttribute(59, "style", FrameStyle);
            builder.AddAttribute(60, "data-testid", "builder-canvas-frame");

            builder.OpenElement(61, "iframe");
            builder.AddAttribute(62, "src", _iframeSrc);
            builder.AddAttribute(63, "title", L["BuilderCanvasIframeTitle"].Value);
            builder.AddAttribute(64, "style", IframeStyle);
            builder.AddAttribute(65, "data-testid", "builder-canvas-iframe");
            builder.AddElementReferenceCapture(66, element => _iframeEl = element);
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Default the active page to the pages flow (first by order).
        var first = Pages.OrderBy(p => p.Order).FirstOrDefault();
        if (first is not null)
        {
            _activePageId = first.Id;
            _activePageKey = first.Key;
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The iframe element reference exists only after the first render, so interop is wired
        // once, here.
        if (!firstRender) return;

        try
        {
            _module = await JS.InvokeAsync<IJSObjectReference>("import",
                "./_content/Cyvidex.App.Shared/js/site-builder.js");
            _self = DotNetObjectReference.Create(this);

            // A false result from init is treated as a hard load failure.
            var ok = await _module.InvokeAsync<bool>("init",
                _iframeEl, _self, WebsiteId.ToString(), CanvasOrigin);

            if (ok)
            {
                // The page is navigated first; seeding layouts can fail without affecting the
                // load.
                await NavigateAsync();
                await SeedLayoutsForActivePageAsync();
            }
            else
            {
                _loadError = true;
                StateHasChanged();
            }
        }
        catch (Exception ex) when (IsCircuitTeardown(ex))
        {
            // Navigation away / circuit disconnect. Not an error surface — the component
            // is gone; attempting StateHasChanged or marking the canvas failed is wrong.
            Logger.LogDebug(ex, "SiteBuilder.Canvas: init skipped — circuit disconnected before completion");
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "SiteBuilder.Canvas: interop init failed");
            _loadError = true;
            StateHasChanged();
        }
    }

    /// <summary>
    /// True for exceptions that mean the Blazor circuit or JS runtime is already
    /// tearing down. We swallow these (log-only, no error UI).
    /// </summary>
    private static bool IsCircuitTeardown(Exception ex) =>
        ex is OperationCanceledException or JSDisconnectedException;

    public async ValueTask DisposeAsync()
    {
        // The timers are disposed first so no callback re-enters the component during teardown.
        _refreshTimer?.Dispose();
        _handshakeTimer?.Dispose();
        _handshakeTelemetryTimer?.Dispose();
        try
        {
            if (_module is not null)
            {
                // The JS side is told to destroy its wiring before the module reference is
                // disposed.
                await _module.InvokeVoidAsync("destroy", _iframeEl);
                await _module.DisposeAsync();
            }
        }
        catch
        {
            // Circuit may already be torn down — best-effort cleanup.
        }

        // The .NET reference is released only after the JS side was asked to destroy its wiring.
        _self?.Dispose();
    }

    /// <summary>
    /// Switches the canvas to <paramref name="pageId"/> — names the page to
    /// the iframe and sends navigate. No-op if the page isn't in the loaded set.
    /// </summary>
    public async Task NavigateToPageAsync(Guid pageId)
    {
        var page = Pages.FirstOrDefault(p => p.Id == pageId);
        if (page is null)
        {
            return;
        }

        _activePageId = page.Id;
        _activePageKey = page.Key;
        // Selection and the summary belong to the page being left.
        _blocks = new List<ReadyBlockSummary>();
        _selection = null;
        _canvasErrorMessage = null;
        RaiseHostStateChanged();
        await NavigateAsync();
        await SeedLayoutsForActivePageAsync();
    }

    /// <summary>
    /// Fetches the active page's block layouts so the host holds them locally.
    /// A failed fetch is logged and never fails the load.
    /// </summary>
    private async Task SeedLayoutsForActivePageAsync()
    {
        if (_activePageId is not { } pageId) return;
        try
        {
            var response = await Api.GetSitePageLayoutsAsync(WebsiteId, pageId);
            // A null response leaves existing entries untouched. Blocks reported without a layout
            // don't remove any entry already held.
            if (response is null) return;

            foreach (var block in response.Blocks)
            {
                if (block.HasLayout && block.Layout is { } layout)
                {
                    _layouts[block.BlockId] = layout;
                }
            }
            RaiseHostStateChanged();
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "SiteBuilder.Canvas: failed to seed layouts for page {PageId}", pageId);
        }
    }

    private async Task NavigateAsync()
    {
        if (_activePageKey is null)
        {
            // The site has no preview page at all — there is nothing to navigate to.
            _loadError = true;
            StateHasChanged();
            return;
        }

        if (!await EnsureTokenAsync())
        {
            _loadError = true;
            StateHasChanged();
            return;
        }

        // The success path clears the load error, so a later retry or page switch can bring the
        // frame back.
        _loadError = false;
        // The page key and token are escaped separately, so reserved characters in either can't
        // break the path or the query string.
        _iframeSrc = $"{CanvasBaseUrl}/__x/edit/{Uri.EscapeDataString(_activePageKey!)}?t={Uri.EscapeDataString(_token!)}";
        StartHandshakeWatchdog();
        StateHasChanged();
    }

    /// <summary>
    /// Mints a new edit token if we don't have one or the current one is close
    /// to expiry, and schedules the refresh timer. Returns false if the API
    /// call fails.
    /// </summary>
    private async Task<bool> EnsureTokenAsync(bool force = false)
    {
        // 30s safety margin so we never hand the iframe a token that's about
        // to expire mid-session.
        if (!force && _token is not null
            && _tokenExpiresAt - DateTimeOffset.UtcNow > TimeSpan.FromSeconds(30))
        {
            return true;
        }

        try
        {
            // This is reached when forced, when no token exists, or when 30s or less remain. A
            // token with 45s left is reused; one with 25s left is replaced.
            var result = await Api.CreateSiteEditTokenAsync(WebsiteId);
            if (result is null) return false;
            _token = result.Token;
            _tokenExpiresAt = result.ExpiresAt;
            // Each mint replaces the previous refresh timer.
            ScheduleRefresh();
            return true;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "SiteBuilder.Canvas: edit-token mint failed for website {WebsiteId}",
                WebsiteId);
            return false;
        }
    }

    /// <summary>
    /// Watches for the canvas `ready` signal. If it doesn't arrive within the
    /// UI timeout, we flip <see cref="_canvasTimedOut"/> so the UI can surface
    /// a fallback (Retry + open-in-tab) instead of just spinning.
    /// </summary>
    private void StartHandshakeWatchdog()
    {
        _canvasReady = false;
        _canvasTimedOut = false;
        _handshakeStartedAt = Clock.GetUtcNow();
        _handshakeTimer?.Dispose();
        // The callbacks run on a thread-pool thread, so each one goes through InvokeAsync to reach
        // the renderer's context. The returned Task is assigned to the callback parameter only to
        // discard it; it is never awaited.
        _handshakeTimer = Clock.CreateTimer(static state =>
        {
            // TimeProvider invokes the callback on a ThreadPool thread.
            state = ((BuilderCanvas)state!).InvokeAsync(((BuilderCanvas)state).ShowHandshakeTimeoutAsync);
        }, this, TimeSpan.FromSeconds(HandshakeUiTimeoutSeconds), Timeout.InfiniteTimeSpan);
        _handshakeTelemetryTimer?.Dispose();
        _handshakeTelemetryTimer = Clock.CreateTimer(static state =>
        {
            state = ((BuilderCanvas)state!).InvokeAsync(((BuilderCanvas)state).ReportHandshakeTimeoutAsync);
        }, this, TimeSpan.FromSeconds(HandshakeTelemetryTimeoutSeconds), Timeout.InfiniteTimeSpan);
    }

    /// <summary>Retry button handler — clears the timeout flag and re-navigates.</summary>
    private async Task RetryCanvasAsync()
    {
        _canvasTimedOut = false;
        StateHasChanged();
        // A failed forced mint is ignored here. NavigateAsync then reuses the current token if it
        // has more than 30s left, or tries the mint again.
        await EnsureTokenAsync(force: true);
        await NavigateAsync();
    }

    /// <summary>Shows the timeout fallback when no <c>ready</c> message arrived within the UI window.</summary>
    private Task ShowHandshakeTimeoutAsync()
    {
        // A ready that arrived before the tick suppresses the alert.
        if (_canvasReady) return Task.CompletedTask;

        _canvasTimedOut = true;
        StateHasChanged();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Fires when no <c>ready</c> message has arrived within the telemetry
    /// window; logs the stalled handshake and reports it once to the browser.
    /// </summary>
    private async Task ReportHandshakeTimeoutAsync()
    {
        if (_canvasReady) return; // race: ready fired between the timer tick and here

        Logger.LogError(
            "SiteBuilder.Canvas: no ready handshake within {Timeout}s. websiteId={WebsiteId} pageKey={PageKey} canvasOrigin={CanvasOrigin} editorOrigin-mismatch-or-frame-blocked. The canvas iframe loaded no reachable document, or the site refused to be embedded.",
            HandshakeTelemetryTimeoutSeconds,
            WebsiteId,
            _activePageKey,
            CanvasOrigin);

        // One-shot: whatever it yields, telemetry must not repeat.
        _handshakeTelemetryTimer?.Dispose();
        _handshakeTelemetryTimer = null;

        try
        {
            await JS.InvokeVoidAsync("cyvidexSentry.captureMessage",
                $"Site builder canvas never completed its handshake ({HandshakeTelemetryTimeoutSeconds}s)",
                "error",
                new
                {
                    websiteId = WebsiteId,
                    pageKey = _activePageKey,
                    canvasOrigin = CanvasOrigin,
                });
        }
        catch (Exception ex)
        {
            // Circuit may be tearing down — this is best-effort observability.
            Logger.LogDebug(ex, "SiteBuilder.Canvas: browser-side capture unavailable");
        }
    }

    private void ScheduleRefresh()
    {
        _refreshTimer?.Dispose();
        // Refresh ~60s before expiry.
        var refreshBefore = TimeSpan.FromSeconds(60);
        // The refresh is due 60s before expiry. A token with 10 minutes left refreshes in 540s.
        // One with 30s left gives a negative due time, which the next line raises to 5s so the
        // timer is never given a negative delay.
        var dueIn = _tokenExpiresAt - DateTimeOffset.UtcNow - refreshBefore;
        if (dueIn < TimeSpan.FromSeconds(5)) dueIn = TimeSpan.FromSeconds(5);
        _refreshTimer = new System.Threading.Timer(static state =>
        {
            // The timer invokes the callback on a ThreadPool thread.
            state = ((BuilderCanvas)state!).InvokeAsync(((BuilderCanvas)state).RefreshTokenAndReloadAsync);
        }, this, dueIn, Timeout.InfiniteTimeSpan);
    }

    private async Task RefreshTokenAndReloadAsync()
    {
        // If the forced mint fails, no new refresh is scheduled, because ScheduleRefresh runs only
        // after a successful mint. Refreshing then stops until something else calls
        // EnsureTokenAsync.
        if (!await EnsureTokenAsync(force: true)) return;
        await NavigateAsync();
    }

    // -- inbound bridge message dispatch ---------------------------------

    [JSInvokable]
    public async Task OnCanvasMessage(string? type, string? websiteId, string? payloadJson)
    {
        try
        {
            // A null or malformed websiteId fails TryParse and is dropped like a mismatched one.
            if (!Guid.TryParse(websiteId, out var incoming) || incoming != WebsiteId)
            {
                Logger.LogWarning(
                    "SiteBuilder.Canvas: dropped a bridge message for a different website. expected={Expected} received={Received} type={Type}",
                    WebsiteId,
                    websiteId,
                    type);
                return;
            }

            // A handler failure, including malformed payload JSON, is logged per message type and
            // never reaches JS. Unknown types fall through silently.
            try
            {
                switch (type)
                {
                    case "ready":
                        // A null payload is read as an empty object.
                        await HandleReadyAsync(payloadJson ?? "{}");
                        break;
                    case "select":
                        HandleSelect(payloadJson ?? "{}");
                        break;
                    case "hover":
                        HandleHover(payloadJson ?? "{}");
                        break;
                    case "move":
                        await HandleMoveAsync(payloadJson ?? "{}");
                        break;
                    case "resize":
                        await HandleResizeAsync(payloadJson ?? "{}");
                        break;
                    case "text":
                        await HandleTextAsync(payloadJson ?? "{}");
                        break;
                    case "error":
                        HandleError(payloadJson ?? "{}");
                        break;
                    case "focus":
                    case "add":
                        // Send-only message types; reserved for builder panel UI.
                        break;
                }
            }
            catch (Exception ex)
            {
                // Handler failures are logged and swallowed so they never reach the JS caller.
                Logger.LogWarning(ex, "SiteBuilder.Canvas: failed handling inbound '{Type}'", type);
            }
        }
        catch (Exception ex)
        {
            // The outer catch covers the mismatch logging itself, which can fail while the circuit
            // disconnects.
            Logger.LogWarning(ex,
                "SiteBuilder.Canvas: JSInvokable OnCanvasMessage threw (circuit/JS may be disconnecting). type={Type}",
                type);
        }
    }

    private async Task HandleReadyAsync(string payloadJson)
    {
        // This must be read before the timers are disposed. The telemetry timer is non-null only
        // between navigation and the first ready, or until the 60s report nulls it. So the late
        // warning fires at most once per handshake: ready at 20s logs "20.0s", while ready at 70s
        // logs nothing.
        var handshakeTelemetryPending = _handshakeTelemetryTimer is not null;
        _canvasReady = true;
        _canvasTimedOut = false;
        _handshakeTimer?.Dispose();
        _handshakeTimer = null;
        if (handshakeTelemetryPending)
        {
            _handshakeTelemetryTimer?.Dispose();
            _handshakeTelemetryTimer = null;
            var elapsed = Clock.GetUtcNow() - _handshakeStartedAt;
            if (elapsed.TotalSeconds > HandshakeUiTimeoutSeconds)
            {
                Logger.LogWarning(
                    "SiteBuilder.Canvas: handshake completed late ({ElapsedSeconds}s)",
                    Math.Round(elapsed.TotalSeconds, 1));
            }
        }

        var payload = JsonSerializer.Deserialize<ReadyPayload>(payloadJson, BridgeProtocol.PayloadJsonOptions);
        // The timers and ready flag are already settled at this point, so even a null payload ends
        // the handshake.
        if (payload is null) return;

        _blocks = payload.Blocks.ToList();
        _canvasErrorMessage = null;
        RaiseHostStateChanged();

        // The parent is seeded before the init message goes back down.
        await OnReady.InvokeAsync(_blocks);

        // Send the current breakpoint + selection back down so the iframe
        // matches what the canvas UI shows after a ready/refresh.
        await SendAsync("init", new InitPayload(BridgeProtocol.ToWire(_breakpoint), _selection));
    }

    private void HandleSelect(string payloadJson)
    {
        var address = JsonSerializer.Deserialize<NodeAddress>(payloadJson, BridgeProtocol.PayloadJsonOptions);
        if (address is null) return;
        _selection = address;
        RaiseHostStateChanged();
    }

    private void HandleHover(string payloadJson)
    {
        var hover = JsonSerializer.Deserialize<HoverPayload>(payloadJson, BridgeProtocol.PayloadJsonOptions);
        _hover = hover?.ToAddress();
    }

    private async Task HandleMoveAsync(string payloadJson)
    {
        var payload = JsonSerializer.Deserialize<MovePayload>(payloadJson, BridgeProtocol.PayloadJsonOptions);
        if (payload is null) return;

        _layouts.TryGetValue(payload.BlockId, out var before);
        if (before is null ||
            !BlockLayoutTree.TryMoveElement(before, payload.From, payload.To, out var after))
        {
            // The canvas is told to revert whenever the move can't be applied locally, including
            // when no layout was seeded for the block.
            await SendAsync("revert", new RevertPayload(payload.BlockId));
            return;
        }

        await PersistAsync(payload.BlockId, before, after, recordUndo: true);
    }

    private async Task HandleResizeAsync(string payloadJson)
    {
        var payload = JsonSerializer.Deserialize<ResizePayload>(payloadJson, BridgeProtocol.PayloadJsonOptions);
        if (payload is null) return;

        _layouts.TryGetValue(payload.BlockId, out var before);
        if (before is null ||
            !BlockLayoutTree.TryResizeColumn(before, payload.ColId, payload.Span, out var after))
        {
            await SendAsync("revert", new RevertPayload(payload.BlockId));
            return;
        }

        await PersistAsync(payload.BlockId, before, after, recordUndo: true);
    }

    private async Task HandleTextAsync(string payloadJson)
    {
        var payload = JsonSerializer.Deserialize<TextEditPayload>(payloadJson, BridgeProtocol.PayloadJsonOptions);
        if (payload is null) return;

        // All loaded pages are searched, not just the active one.
        var block = Pages.SelectMany(p => p.Blocks).FirstOrDefault(b => b.Id == payload.BlockId);
        if (block is null)
        {
            await SendAsync("revert", new RevertPayload(payload.BlockId));
            return;
        }

        JsonNode? contentNode;
        try
        {
            // Content saved from this canvas takes precedence, because the Pages parameter still
            // holds the pre-edit content. Without this, a second text edit would overwrite the
            // first.
            JsonElement? baseContent = _savedContent.TryGetValue(payload.BlockId, out var saved) ? saved : block.Content;
            contentNode = baseContent.HasValue
                ? JsonNode.Parse(baseContent.Value.GetRawText())
                : new JsonObject();
        }
        catch (JsonException)
        {
            contentNode = null;
        }

        if (contentNode is null ||
            !JsonPathPatcher.TrySetString(contentNode, payload.Field, payload.Value))
        {
            await SendAsync("revert", new RevertPayload(payload.BlockId));
            return;
        }

        try
        {
            var content = JsonSerializer.Deserialize<JsonElement>(contentNode);
            await Api.UpdateSiteBlockAsync(
                WebsiteId,
                payload.BlockId,
                new UpdateBlockRequest(content, block.IsEnabled));
            // The saved content is cached only after the server accepts it. A failed save leaves
            // the previous base in place for the next edit.
            _savedContent[payload.BlockId] = content;
            await SendAsync("apply",
                new ApplyPayload(payload.BlockId, _layouts.GetValueOrDefault(payload.BlockId) ?? new BlockLayout(LayoutMode.Template)));
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "SiteBuilder.Canvas: text save failed for block {BlockId}", payload.BlockId);
            await SendAsync("revert", new RevertPayload(payload.BlockId));
        }
    }

    private void HandleError(string payloadJson)
    {
        var payload = JsonSerializer.Deserialize<CanvasErrorPayload>(payloadJson, BridgeProtocol.PayloadJsonOptions);
        if (payload is null) return;

        Logger.LogWarning("SiteBuilder.Canvas: canvas error code={Code} message={Message}",
            payload.Code,
            payload.Message);
        _canvasErrorMessage = payload.Message;
        RaiseHostStateChanged();
    }

    // -- outbound send: device switcher, selection ----------------------

    private Task SendAsync<T>(string type, T payload)
    {
        if (_module is null) return Task.CompletedTask;
        // Serialize the payload to a plain JSON string — plain strings cross the
        // .NET→JS interop boundary natively, whereas a JsonElement value cannot.
        var payloadJson = JsonSerializer.Serialize(payload, BridgeProtocol.PayloadJsonOptions);
        // With no module loaded, every outbound message is dropped silently.
        return _module.InvokeVoidAsync("send", _iframeEl, type, payloadJson).AsTask();
    }

    /// <summary>Bound to the <see cref="DeviceSwitcher"/> above the frame.</summary>
    public async Task SetBreakpointAsync(Breakpoint breakpoint)
    {
        _breakpoint = breakpoint;
        RaiseHostStateChanged();
        await SendAsync("breakpoint", new BreakpointPayload(BridgeProtocol.ToWire(breakpoint)));
    }

    public async Task SelectAsync(NodeAddress? address)
    {
        _selection = address;
        RaiseHostStateChanged();
        // A null address still sends the selection message; scrollTo is sent only for a real
        // address.
        await SendAsync("selection", address);
        if (address is not null)
        {
            await SendAsync("scrollTo", new ScrollToPayload(address.BlockId));
        }
    }

    public async Task PreviewThemeAsync(string css)
    {
        // The theme CSS is only sent to the canvas; nothing is persisted here.
        await SendAsync("theme", new ThemePayload(css));
    }

    public async Task AddElementAsync(Guid blockId, Guid? rowId, Guid? colId, string widgetKey)
    {
        // Unknown widget keys are ignored.
        if (!WidgetCatalog.TryGet(widgetKey, out var definition) || definition is null) return;

        _layouts.TryGetValue(blockId, out var layout);
        var element = new ElementLayout(Guid.NewGuid(), widgetKey, BuildDefaultProps(definition));
        // The layout may be null here when the block has no seeded layout. Persisting with a null
        // before means a failed save removes the entry again.
        var after = BlockLayoutTree.AppendElement(layout, rowId, colId, element);
        await PersistAsync(blockId, layout, after, recordUndo: true);

        // This finds the row and column the new element landed in. When it isn't found, the
        // default tuple has a null Row and nothing is selected.
        var row = after.Rows.SelectMany(r => r.Columns.Select(c => (Row: r, Column: c)))
            .FirstOrDefault(rc => rc.Column.Elements.Any(e => e.Id == element.Id));
        if (row.Row is not null)
        {
            await SelectAsync(new NodeAddress(blockId, row.Row.Id, row.Column.Id, element.Id));
        }
    }

    private static JsonObject BuildDefaultProps(WidgetDefinition definition)
    {
        var obj = new JsonObject();
        foreach (var prop in definition.PropSchema)
        {
            if (prop.DefaultValue is not null)
            {
                obj[prop.Name] = JsonValue.Create(prop.DefaultValue);
            }
        }
        return obj;
    }

    public async Task UpdateElementPropsAsync(Guid blockId, Guid elementId, JsonObject props)
    {
        // An unknown block or a rejected update returns without sending anything to the canvas.
        if (!_layouts.TryGetValue(blockId, out var before)) return;
        if (!BlockLayoutTree.TryUpdateElementProps(before, elementId, props, out var after)) return;
        await PersistAsync(blockId, before, after, recordUndo: true);
    }

    /// <summary>Sets a CSS property on the selected node's style, at the active breakpoint.</summary>
    public async Task SetStylePropertyAsync(NodeAddress address, string propertyName, object? value)
    {
        _layouts.TryGetValue(address.BlockId, out var layout);
        layout ??= new BlockLayout(LayoutMode.Template);

        var (style, overrides) = BlockLayoutTree.ResolveNode(layout, address);
        style ??= new StyleSet();
        StyleSet newStyle = style;
        BreakpointOverrides? newOverrides = overrides;

        if (_breakpoint == Breakpoint.Desktop)
        {
            newStyle = SetStyleProperty(style, propertyName, value);
        }
        else
        {
            // Tablet and phone edits write into that breakpoint's own override set.
            var existing = _breakpoint == Breakpoint.Tablet ? overrides?.Tablet : overrides?.Phone;
            var updated = SetStyleProperty(existing ?? new StyleSet(), propertyName, value);

            overrides ??= new BreakpointOverrides();
            newOverrides = _breakpoint == Breakpoint.Tablet
                ? overrides with { Tablet = updated }
                : overrides with { Phone = updated };
        }

        if (!BlockLayoutTree.TrySetNodeStyle(layout, address, newStyle, newOverrides, out var after))
        {
            return;
        }

        await PersistAsync(address.BlockId, layout, after, recordUndo: true);
    }

    /// <summary>
    /// Clears the editing breakpoint's own override of one property, so the
    /// node falls back to the wider levels. Does nothing at desktop.
    /// </summary>
    public async Task ResetStyleOverrideAsync(NodeAddress address, string propertyName)
    {
        // Desktop has no override set of its own, so there is nothing to clear.
        if (_breakpoint == Breakpoint.Desktop) return;

        _layouts.TryGetValue(address.BlockId, out var layout);
        var current = layout ?? new BlockLayout(LayoutMode.Template);
        var (style, overrides) = BlockLayoutTree.ResolveNode(current, address);

        var newOverrides = LayoutResolver.ClearOverride(overrides, _breakpoint, propertyName);
        if (!BlockLayoutTree.TrySetNodeStyle(current, address, style, newOverrides, out var after))
        {
            return;
        }

        // The possibly-null original is passed as before, so a failed save removes an entry that
        // was never seeded rather than storing the template default.
        await PersistAsync(address.BlockId, layout, after, recordUndo: true);
    }

    /// <summary>Replaces a block's whole layout.</summary>
    public async Task ReplaceBlockLayoutAsync(Guid blockId, BlockLayout layout)
    {
        _layouts.TryGetValue(blockId, out var before);
        await PersistAsync(blockId, before, layout, recordUndo: true);
    }

    public async Task DeleteNodeAsync(NodeAddress address)
    {
        if (!_layouts.TryGetValue(address.BlockId, out var before)) return;
        if (!BlockLayoutTree.TryDeleteNode(before, address, out var after)) return;

        // If the deleted subtree contained the current selection drop it
        // before saving so the canvas doesn't get a phantom selection.
        if (_selection is not null && IsWithinOrEqual(_selection, address))
        {
            await SelectAsync(null);
        }

        await PersistAsync(address.BlockId, before, after, recordUndo: true);
    }

    public async Task DuplicateNodeAsync(NodeAddress address)
    {
        if (!_layouts.TryGetValue(address.BlockId, out var before)) return;
        if (!BlockLayoutTree.TryDuplicateNode(before, address, out var after, out var newAddress)) return;
        await PersistAsync(address.BlockId, before, after, recordUndo: true);
        if (newAddress is not null)
        {
            await SelectAsync(newAddress);
        }
    }

    /// <summary>
    /// A target whose RowId, ColId or ElementId is null addresses the whole container at that
    /// level. Deleting a block covers every selection inside it, deleting a row covers its columns
    /// and elements, and so on. Addresses in different blocks never match.
    /// </summary>
    private static bool IsWithinOrEqual(NodeAddress candidate, NodeAddress target)
    {
        if (candidate.BlockId != target.BlockId) return false;
        if (target.RowId is not { } targetRow) return true;
        if (candidate.RowId != targetRow) return false;
        if (target.ColId is not { } targetCol) return true;
        if (candidate.ColId != targetCol) return false;
        if (target.ElementId is not { } targetElement) return true;
        return candidate.ElementId == targetElement;
    }

    private static StyleSet SetStyleProperty(StyleSet style, string propertyName, object? value)
    {
        // Reflection keeps the host helper focused while surfacing a clear
        // error if a caller passes a name that isn't on StyleSet.
        var prop = typeof(StyleSet).GetProperty(propertyName)
            ?? throw new ArgumentException($"'{propertyName}' is not a StyleSet property.", nameof(propertyName));
        // The with-copy means the caller's StyleSet instance is never mutated. SetValue throws if
        // value can't be assigned to the property's type.
        var updated = style with { };
        prop.SetValue(updated, value);
        return updated;
    }

    private async Task PersistAsync(Guid blockId, BlockLayout? before, BlockLayout after, bool recordUndo)
    {
        // The local layout is updated before the server call so the inspector reflects the edit at
        // once. Undo is recorded only after the server accepts it. On failure the entry is
        // restored to before, or removed when there was none.
        _layouts[blockId] = after;
        RaiseHostStateChanged();
        try
        {
            await Api.UpdateSiteBlockLayoutAsync(WebsiteId, blockId, after);
            // Replays through undo and redo bypass this path and never record new entries.
            if (recordUndo) _undo.Push(blockId, before, after);
            await SendAsync("apply", new ApplyPayload(blockId, after));
            // One confirmation toast per save.
            Snackbar.Add(CL["Updated"], Severity.Success);
        }
        catch (Exception ex)
        {
            // Roll back — the server rejected the change or the save failed.
            // Either way the user sees the edit vanish so they know it didn't land.
            Logger.LogWarning(ex,
                "SiteBuilder.Canvas: layout save failed for block {BlockId}; reverting",
                blockId);
            if (before is null)
                _layouts.Remove(blockId);
            else
                _layouts[blockId] = before;
            RaiseHostStateChanged();

            await SendAsync("revert", new RevertPayload(blockId));

            Snackbar.Add(L["BuilderEditReverted"], Severity.Error);
        }
    }

    /// <summary>Reverts the last layout edit; replays it locally then persists.</summary>
    public async Task UndoAsync()
    {
        var entry = _undo.PopUndo();
        if (entry is null) return;

        if (!await TryPersistWithoutNewUndoAsync(entry.BlockId, entry.Before, entry.After))
        {
            _undo.PushBackToRedo(entry);
        }
    }

    /// <summary>Replays the last undone layout edit; symmetrical to undo.</summary>
    public async Task RedoAsync()
    {
        var entry = _undo.PopRedo();
        if (entry is null) return;

        if (!await TryPersistWithoutNewUndoAsync(entry.BlockId, entry.After, entry.Before))
        {
            _undo.PushBackToUndo(entry);
        }
    }

    /// <summary>
    /// rollbackTo is what gets saved; current is what is restored if the save fails.
    /// </summary>
    private async Task<bool> TryPersistWithoutNewUndoAsync(Guid blockId, BlockLayout? rollbackTo, BlockLayout current)
    {
        // A null Before means the block had no seeded layout. It is saved as a fresh template-mode
        // layout rather than removing the entry.
        var target = rollbackTo ?? new BlockLayout(LayoutMode.Template);
        _layouts[blockId] = target;
        RaiseHostStateChanged();
        try
        {
            await Api.UpdateSiteBlockLayoutAsync(WebsiteId, blockId, target);
            await SendAsync("apply", new ApplyPayload(blockId, target));
            return true;
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "SiteBuilder.Canvas: undo/redo save failed for block {BlockId}", blockId);
            // On failure the local entry returns to the layout the user was looking at before this
            // undo or redo.
            _layouts[blockId] = current ?? new BlockLayout(LayoutMode.Template);
            RaiseHostStateChanged();
            await SendAsync("revert", new RevertPayload(blockId));
            Snackbar.Add(L["BuilderEditReverted"], Severity.Error);
            return false;
        }
    }

    // -- view helpers ---------------------------------------------------

    private string FrameStyle => _breakpoint switch
    {
        Breakpoint.Tablet => "width:768px;max-width:100%;margin:0 auto;border-radius:12px;overflow:hidden;box-shadow:0 2px 12px rgba(0,0,0,.18);",
        Breakpoint.Phone => "width:390px;max-width:100%;margin:0 auto;border-radius:24px;overflow:hidden;box-shadow:0 2px 12px rgba(0,0,0,.18);",
        _ => "width:100%;height:100%;"
    };

    private string IframeStyle => _breakpoint switch
    {
        Breakpoint.Tablet => "width:768px;height:100%;border:0;display:block;",
        Breakpoint.Phone => "width:390px;height:100%;border:0;display:block;",
        _ => "width:100%;height:100%;border:0;display:block;"
    };
}
