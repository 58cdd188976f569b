/*
 * Dashboard card that shows the staff count of the organization in the cascaded scope, fetched
 * once during initialization. _stats also acts as the loading flag, and the card renders a
 * skeleton while it is null. It is set only when Scope carries an org id and GetOrgStatsAsync
 * returns without throwing. A missing org id or a failed call therefore leaves the skeleton as the
 * card's display.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class StaffCountWidget : ComponentBase
{
    private OrgStatsDto? _stats;

    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }

    [Inject] private ILogger<StaffCountWidget> Logger { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated h-100");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px");
        builder.AddComponentParameter(4, "data-testid", "widget-StaffCount");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddComponentParameter(7, "ChildContent", (RenderFragment)BuildCardBody);
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildCardBody(RenderTreeBuilder body)
    {
        body.OpenComponent<MudText>(8);
        body.AddComponentParameter(9, "Typo", Typo.subtitle2);
        body.AddComponentParameter(10, "Class", "mud-text-secondary");
        body.AddComponentParameter(11, "ChildContent", (RenderFragment)(title =>
            title.AddContent(12, WidgetPresentation.Title("StaffCount", null, Scope?.OrgKind))));
        body.CloseComponent();

        if (_stats is null)
        {
            body.OpenComponent<MudSkeleton>(13);
            body.AddComponentParameter(14, "Width", "60%");
            body.CloseComponent();
            return;
        }

        // Copied to a local so the ChildContent lambda captures a non-null reference instead of
        // reading the nullable field when the fragment runs.
        var stats = _stats;
        body.OpenComponent<MudText>(15);
        body.AddComponentParameter(16, "Typo", Typo.h4);
        body.AddComponentParameter(17, "Style", "font-weight:800");
        body.AddComponentParameter(18, "ChildContent", (RenderFragment)(count =>
            count.AddContent(19, stats.StaffCount)));
        body.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Without an org id no request is made; any exception from the call is swallowed, and
        // _stats stays null.
        if (Scope?.OrgId is { } orgId)
        {
            try { _stats = await Api.GetOrgStatsAsync(orgId); }
            catch { }
        }

        // Logged after the fetch attempt whatever its outcome, with a null org when the scope has
        // none.
        Logger.LogDebug("Dashboard.Widget.StaffCount org={Org}", Scope?.OrgId);
    }
}
