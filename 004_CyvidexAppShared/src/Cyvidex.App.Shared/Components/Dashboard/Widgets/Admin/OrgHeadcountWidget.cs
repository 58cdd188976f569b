/*
 * Shows an organisation's headcount in a dashboard card. The org id comes from the cascaded
 * dashboard scope. OnInitializedAsync fetches stats through the API client into _stats. The render
 * tree shows a skeleton while _stats is null and the headcount once it is set. Blazor renders at
 * the first await and again when OnInitializedAsync finishes, so the skeleton shows during the
 * fetch and is then replaced; with no org id or a failed call, _stats stays null and the skeleton
 * remains.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class OrgHeadcountWidget : ComponentBase
{
    /// <summary>
    /// Null until a fetch succeeds. The render branch below checks only this field, so there is no
    /// separate loading or error state.
    /// </summary>
    private OrgStatsDto? _stats;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudCard>(0);
        __builder.AddComponentParameter(1, "Class", "x-elevated h-100");
        __builder.AddComponentParameter(2, "Elevation", 0);
        __builder.AddComponentParameter(3, "Style", "border-radius:16px");
        __builder.AddComponentParameter(4, "data-testid", "widget-OrgHeadcount");
        __builder.AddAttribute(5, "ChildContent", (RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
        {
            global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3 = __builder2;
            __builder3.OpenComponent<MudCardContent>(6);
            __builder3.AddAttribute(7, "ChildContent", (RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder4) =>
            {
                global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder5 = __builder4;
                __builder5.OpenComponent<MudText>(8);
                __builder5.AddComponentParameter(9, "Typo", Typo.subtitle2);
                __builder5.AddComponentParameter(10, "Class", "mud-text-secondary");
                __builder5.AddAttribute(11, "ChildContent", (RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder6) =>
                {
                    global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder7 = __builder6;
                    __builder7.AddContent(12, WidgetPresentation.Title("OrgHeadcount", (System.Text.Json.JsonElement?)null, Scope?.OrgKind));
                }
                ));
                __builder5.CloseComponent();
                // Each branch keeps its own fixed sequence numbers (13 for the skeleton, 15 for
                // the number), so the renderer diffs them as distinct frames from one render to
                // the next.
                if (_stats == null)
                {
                    // __builder4 and __builder5 are the same builder instance, so this writes into
                    // the card content straight after the title.
                    __builder4.OpenComponent<MudSkeleton>(13);
                    __builder4.AddComponentParameter(14, "Width", "60%");
                    __builder4.CloseComponent();
                }
                else
                {
                    __builder4.OpenComponent<MudText>(15);
                    __builder4.AddComponentParameter(16, "Typo", Typo.h4);
                    __builder4.AddComponentParameter(17, "Style", "font-weight:800");
                    __builder4.AddAttribute(18, "ChildContent", (RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder8) =>
                    {
                        global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder9 = __builder8;
                        __builder9.AddContent(19, _stats.Headcount);
                    }
                    ));
                    __builder4.CloseComponent();
                }
            }
            ));
            __builder3.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }

    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }

    [Inject] private Microsoft.Extensions.Logging.ILogger<OrgHeadcountWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        // The pattern unwraps the nullable id and skips the fetch entirely when no scope or no org
        // id is cascaded.
        if (Scope?.OrgId is { } orgId)
        {
            try
            {
                _stats = await Api.GetOrgStatsAsync(orgId);
            }
            catch
            {
                // Widget renders placeholder on error
            }
        }
        // Runs whether the fetch was skipped, succeeded or failed, and logs the org id or null.
        Logger.LogDebug("Dashboard.Widget.OrgHeadcount org={Org}", Scope?.OrgId);
    }
}
