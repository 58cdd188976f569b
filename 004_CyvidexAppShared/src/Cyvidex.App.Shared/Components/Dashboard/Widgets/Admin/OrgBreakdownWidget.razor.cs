/*
 * Loads the admin organization summary once when the component initializes and shows it as a card
 * holding a dense table, built in code with RenderTreeBuilder. OnInitializedAsync fills _orgs and
 * clears _loading. BuildRenderTree reads those two fields: it shows a skeleton while loading, an
 * empty card when loading ended with no rows, and otherwise the table written by BuildTable.
 * BuildTable sorts the rows by revenue and formats each one, using KindLabel for the kind caption
 * under the name.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

/// <summary>All-organizations breakdown: one row per organization the admin runs, with its kind, headcount, revenue and upcoming bookings.</summary>
public class OrgBreakdownWidget : ComponentBase
{
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;
    [Inject] private ILogger<OrgBreakdownWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Stays empty when the API returns null or the call throws, so both cases end in the empty
    /// card once _loading is false.
    /// </summary>
    private IReadOnlyList<OrgSummaryRowDto> _orgs = [];
    /// <summary>
    /// Starts true so a render that happens before the API call completes shows the title and a
    /// skeleton rather than the empty card.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var title = WidgetPresentation.Title("OrgBreakdown", Config, null);
        // The empty card is chosen only after loading ends; during loading the full card is built
        // so the skeleton appears inside it.
        if (!_loading && _orgs.Count == 0)
        {
            builder.OpenComponent<WidgetEmptyCard>(0);
            builder.AddComponentParameter(1, "Icon", WidgetPresentation.Icon("OrgBreakdown", Config));
            builder.AddComponentParameter(2, "Color", WidgetPresentation.AccentColor(Config));
            builder.AddComponentParameter(3, "Title", title);
            builder.AddComponentParameter(4, "Message", L["NoOrganizationsYet"].Value);
            builder.AddComponentParameter(5, "TestKey", "OrgBreakdown");
            builder.CloseComponent();
            return;
        }

        // Sequence numbers in this branch start at 10 so they never overlap the empty-card branch
        // above; each call site needs its own fixed number for the renderer's diff.
        builder.OpenComponent<MudCard>(10);
        builder.AddComponentParameter(11, "Class", "x-elevated h-100 d-flex flex-column");
        builder.AddComponentParameter(12, "Elevation", 0);
        builder.AddComponentParameter(13, "Style", "border-radius:16px;overflow:hidden;");
        builder.AddComponentParameter(14, "data-testid", "widget-OrgBreakdown");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(16);
            card.AddComponentParameter(17, "Class", "flex-grow-1");
            card.AddComponentParameter(18, "Style", "min-height:0;overflow-y:auto;");
            card.AddAttribute(19, "ChildContent", (RenderFragment)(body =>
            {
                body.OpenComponent<MudText>(20);
                body.AddComponentParameter(21, "Typo", Typo.subtitle2);
                body.AddComponentParameter(22, "Class", "mud-text-secondary mb-2");
                body.AddAttribute(23, "ChildContent", (RenderFragment)(t => t.AddContent(24, title)));
                body.CloseComponent();

                if (_loading)
                {
                    body.OpenComponent<MudSkeleton>(25);
                    body.AddComponentParameter(26, "Width", "80%");
                    body.CloseComponent();
                    return;
                }

                body.OpenComponent<MudSimpleTable>(27);
                body.AddComponentParameter(28, "Dense", true);
                body.AddComponentParameter(29, "Elevation", 0);
                // BuildTable is passed as the table's content fragment, so it reads _orgs at the
                // moment the table renders.
                body.AddAttribute(30, "ChildContent", (RenderFragment)BuildTable);
                body.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers inside the loops repeat on every pass, which is how the renderer expects
    /// loop bodies to be numbered.
    /// </summary>
    private void BuildTable(RenderTreeBuilder t)
    {
        t.OpenElement(0, "thead");
        t.OpenElement(1, "tr");
        // Header order must match the cell order written for each row below: name with kind,
        // headcount, revenue, bookings.
        foreach (var header in new[] { L["Organization"].Value, CL["Members"].Value, L["Revenue"].Value, L["Bookings"].Value })
        {
            t.OpenElement(2, "th");
            t.AddContent(3, header);
            t.CloseElement();
        }
        t.CloseElement();
        t.CloseElement();

        t.OpenElement(4, "tbody");
        // Highest RevenueCents first; equal revenues keep the order the API returned, since
        // OrderByDescending is a stable sort.
        foreach (var org in _orgs.OrderByDescending(o => o.RevenueCents))
        {
            t.OpenElement(5, "tr");
            // Keying each row by OrgId lets the renderer match rows by organization instead of
            // position when the list or its order changes.
            t.SetKey(org.OrgId);
            t.AddAttribute(6, "data-testid", $"org-breakdown-{org.OrgId}");
            t.OpenElement(7, "td");
            t.OpenElement(8, "div");
            t.AddContent(9, org.Name);
            t.CloseElement();
            t.OpenComponent<MudText>(10);
            t.AddComponentParameter(11, "Typo", Typo.caption);
            t.AddComponentParameter(12, "Class", "mud-text-secondary");
            t.AddAttribute(13, "ChildContent", (RenderFragment)(k => k.AddContent(14, KindLabel(org))));
            t.CloseComponent();
            t.CloseElement();
            t.OpenElement(15, "td");
            t.AddContent(16, org.Headcount);
            t.CloseElement();
            t.OpenElement(17, "td");
            // Cents become a two-decimal amount in the current culture: RevenueCents 123456 with
            // Currency "USD" renders as "1,234.56 USD" under an English culture.
            t.AddContent(18, $"{org.RevenueCents / 100.0:N2} {org.Currency}");
            t.CloseElement();
            t.OpenElement(19, "td");
            t.AddContent(20, org.UpcomingBookings);
            t.CloseElement();
            t.CloseElement();
        }
        t.CloseElement();
    }

    /// <summary>
    /// Looks up "OrgKind" plus the kind, so Gym gives the key OrgKindGym; when that key is missing
    /// from the Common resources, the kind's own name is shown instead.
    /// </summary>
    private string KindLabel(OrgSummaryRowDto org)
    {
        var label = CL["OrgKind" + org.Kind];
        return label.ResourceNotFound ? org.Kind.ToString() : label.Value;
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Any exception is logged as a warning and leaves _orgs as it was, so the widget falls
            // back to its empty card.
            var summary = await Api.GetAdminOrgsSummaryAsync();
            _orgs = summary?.Orgs ?? [];
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Dashboard.Widget.OrgBreakdown: load failed");
        }
        finally
        {
            // Cleared in finally so the skeleton gives way on success and on failure alike; Blazor
            // renders again after OnInitializedAsync completes and picks up the new state.
            _loading = false;
        }
        Logger.LogDebug("Dashboard.Widget.OrgBreakdown");
    }
}
