/*
 * Follows the same card pattern for the number of active subscriptions in the cascaded org. It
 * fetches once on init, shows a skeleton while _subs is null, and shows the count once it arrives.
 * The swap from skeleton to value relies on Blazor rendering both before and after the awaited
 * call.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.Shared.Dtos;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class ActiveSubscriptionsWidget : ComponentBase
{
    /// <summary>
    /// Stays null if the scope lacks an org id or the request throws, which leaves the skeleton up
    /// for the life of the component.
    /// </summary>
    private ActiveSubscriptionsDto? _subs;

    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }

    [Inject] private ILogger<ActiveSubscriptionsWidget> Logger { get; set; } = default!;

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated h-100");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px");
        builder.AddComponentParameter(4, "data-testid", "widget-ActiveSubscriptions");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(8);
                content.AddComponentParameter(9, "Typo", Typo.subtitle2);
                content.AddComponentParameter(10, "Class", "mud-text-secondary");
                content.AddAttribute(11, "ChildContent", (RenderFragment)(title =>
                    title.AddContent(12, WidgetPresentation.Title("ActiveSubscriptions", null, Scope?.OrgKind))));
                content.CloseComponent();

                if (_subs is null)
                {
                    content.OpenComponent<MudSkeleton>(13);
                    content.AddComponentParameter(14, "Width", "60%");
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<MudText>(15);
                content.AddComponentParameter(16, "Typo", Typo.h4);
                content.AddComponentParameter(17, "Style", "font-weight:800");
                content.AddAttribute(18, "ChildContent", (RenderFragment)(value =>
                    value.AddContent(19, _subs!.Count)));
                content.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        if (Scope?.OrgId is { } orgId)
        {
            // The empty catch swallows any exception, so a failing API call is neither surfaced
            // nor logged here; the debug log below still runs.
            try { _subs = await Api.GetActiveSubscriptionsAsync(orgId); }
            catch { }
        }
        Logger.LogDebug("Dashboard.Widget.ActiveSubscriptions org={Org}", Scope?.OrgId);
    }
}
