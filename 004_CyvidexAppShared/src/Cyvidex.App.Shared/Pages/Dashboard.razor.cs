/*
 * Blazor page at the site root that shows a dashboard layout for the given scope, fetched per
 * viewport breakpoint and repaired by Heal before use. On init, member scope first loads the
 * current user and picks an in-progress workout from up to 30 returned sessions, then the layout
 * for the current breakpoint is fetched. After the first render the page subscribes to viewport
 * changes, and each move to a different breakpoint fetches that breakpoint's layout. The scope
 * context is rebuilt whenever the layout or parameters change, and disposal unsubscribes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using MudBlazor.Services;
using Cyvidex.App.Shared.Components.Dashboard;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Dashboard;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages;

[Route("/")]
public partial class Dashboard : ComponentBase, IBrowserViewportObserver, IAsyncDisposable
{
    [Inject] private IBrowserViewportService Viewport { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    [Parameter] public string Scope { get; set; } = "member";

    private bool _loading = true;
    private DashboardBreakpoint _viewBp = DashboardBreakpoint.Lg;
    private MeDto? _me;
    private WorkoutSessionDto? _inProgressSession;
    private DashboardLayoutDto? _layout;
    private DashboardScopeContextValue _scopeCtx = DashboardScopeContextValue.Member;

    public Guid Id { get; } = Guid.NewGuid();
    /// <summary>
    /// Every resize is reported, not only breakpoint changes, so the handler below does its own
    /// breakpoint comparison.
    /// </summary>
    public ResizeOptions ResizeOptions { get; } = new() { ReportRate = 250, NotifyOnBreakpointOnly = false };

    protected override async Task OnInitializedAsync()
    {
        // The org kind is not known until a layout arrives, so the member check relies on Scope
        // alone.
        _scopeCtx = DashboardScopeContextValue.From(Scope, null);
        var isMember = _scopeCtx.ScopeKind == "member";
        try
        {
            if (isMember)
            {
                _me = await Me.GetMeAsync().ConfigureAwait(false);
                if (_me is not null)
                {
                    var sessions = await Api.GetMyWorkoutSessionsAsync(limit: 30).ConfigureAwait(false);
                    _inProgressSession = sessions.FirstOrDefault(s => s.Status == Domain.Enums.WorkoutStatus.InProgress);
                }
            }
            // The breakpoint is captured so that a layout fetched for an older breakpoint can be
            // dropped if the viewport handler changed _viewBp during the await.
            var bp = _viewBp;
            var layout = await Api.GetDashboardLayoutAsync(Scope, DashboardBreakpoints.Key(bp)).ConfigureAwait(false);
            if (bp != _viewBp) return;
            _layout = Heal(layout, bp);
            _scopeCtx = DashboardScopeContextValue.From(Scope, _layout?.OrgKind);
        }
        catch
        {
        }
        finally
        {
            // Runs on success and on the swallowed failure, so the page never stays in the loading
            // state.
            _loading = false;
        }
    }

    private async Task ReloadAsync()
    {
        _loading = true;
        StateHasChanged();
        try
        {
            var layout = await Api.GetDashboardLayoutAsync(Scope, DashboardBreakpoints.Key(_viewBp)).ConfigureAwait(false);
            _layout = Heal(layout, _viewBp);
        }
        catch
        {
            // On failure the old layout is cleared rather than left showing for a possibly
            // different breakpoint.
            _layout = null;
        }
        finally
        {
            _loading = false;
        }
        // Recomputed after the fetch so the org kind matches the new layout, or falls back when
        // the layout is null.
        _scopeCtx = DashboardScopeContextValue.From(Scope, _layout?.OrgKind);
        // ConfigureAwait(false) may resume off the renderer's context, so the re-render is
        // marshalled through InvokeAsync.
        await InvokeAsync(StateHasChanged);
    }

    protected override void OnParametersSet()
    {
        _scopeCtx = DashboardScopeContextValue.From(Scope, _layout?.OrgKind);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // JS interop is only available after rendering, so the subscription waits for the first
        // render.
        if (firstRender)
            await Viewport.SubscribeAsync(this, true);
    }

    public async Task NotifyBrowserViewportChangeAsync(BrowserViewportEventArgs args)
    {
        if (args.BrowserWindowSize is null)
            return;

        var bp = DashboardBreakpoints.FromWidth(args.BrowserWindowSize.Width);
        if (bp == _viewBp)
            return;

        // Set before the await so that a newer resize can overwrite it, and the check after the
        // fetch discards this now-stale result.
        _viewBp = bp;
        var layout = await Api.GetDashboardLayoutAsync(Scope, DashboardBreakpoints.Key(bp)).ConfigureAwait(false);
        if (bp != _viewBp) return;
        _layout = Heal(layout, bp);
        _scopeCtx = DashboardScopeContextValue.From(Scope, _layout?.OrgKind);
        await InvokeAsync(StateHasChanged);
    }

    public async ValueTask DisposeAsync()
    {
        await Viewport.UnsubscribeAsync(this);
    }

    private static DashboardLayoutDto? Heal(DashboardLayoutDto? layout, DashboardBreakpoint bp)
    {
        if (layout is null) return null;
        var normalized = LayoutPlacer.NormalizeIfBroken(layout.Items, DashboardBreakpoints.Columns(bp));
        // A reference-equal list means nothing was repaired, so the original DTO is kept;
        // otherwise a copy carries the items normalized to the breakpoint's column count.
        return ReferenceEquals(normalized, layout.Items) ? layout : layout with { Items = normalized };
    }
}
