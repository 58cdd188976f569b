/*
 * Shows an organisation's booking volume as a dashboard card with two figures, upcoming bookings
 * and the count for the last 30 days. OnInitializedAsync fetches the figures once through the API
 * client, and only when the cascaded scope carries an organisation id. The result is stored in
 * _volume, and BuildRenderTree reads that field on every render. While the field is null the card
 * shows a skeleton placeholder. Because a missing org id or a failed call also leaves it null, the
 * skeleton then stays in place.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class BookingVolumeWidget : Microsoft.AspNetCore.Components.ComponentBase
{
    /// <summary>
    /// Read only during initialization, so a scope that changes later does not trigger a new fetch.
    /// </summary>
    [CascadingParameter]
    public DashboardScopeContextValue? Scope { get; set; }

    [Inject]
    private Microsoft.Extensions.Logging.ILogger<BookingVolumeWidget> Logger { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Null covers three cases alike: not yet loaded, no org in scope, or a failed request; all
    /// three render the skeleton.
    /// </summary>
    private BookingVolumeDto? _volume;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed literals so the renderer can match frames between
        // renders; they must stay stable and unique within each builder.
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated h-100");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px");
        builder.AddComponentParameter(4, "data-testid", "widget-BookingVolume");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(8);
                content.AddComponentParameter(9, "Typo", Typo.subtitle2);
                content.AddComponentParameter(10, "Class", "mud-text-secondary mb-2");
                content.AddAttribute(11, "ChildContent", (RenderFragment)(title =>
                    title.AddContent(12, WidgetPresentation.Title("BookingVolume", null, Scope?.OrgKind))));
                content.CloseComponent();

                // Copied into a local so the null check and the lambdas below all refer to the
                // same non-null instance.
                var volume = _volume;
                if (volume is null)
                {
                    content.OpenComponent<MudSkeleton>(13);
                    content.AddComponentParameter(14, "Width", "60%");
                    content.CloseComponent();
                    // Leaves only this content fragment; the outer fragment still closes the card
                    // content and card components.
                    return;
                }

                content.OpenElement(15, "div");
                content.AddAttribute(16, "class", "d-flex gap-4");

                content.OpenElement(17, "div");
                content.OpenComponent<MudText>(18);
                content.AddComponentParameter(19, "Typo", Typo.h4);
                content.AddComponentParameter(20, "Style", "font-weight:800");
                content.AddAttribute(21, "ChildContent", (RenderFragment)(value =>
                    value.AddContent(22, volume.UpcomingCount)));
                content.CloseComponent();
                // Adds a whitespace text node between the number and its caption, as a line break
                // in Razor markup would.
                content.AddMarkupContent(23, "\n");
                content.OpenComponent<MudText>(24);
                content.AddComponentParameter(25, "Typo", Typo.caption);
                content.AddComponentParameter(26, "Class", "mud-text-secondary");
                content.AddAttribute(27, "ChildContent", (RenderFragment)(label =>
                    label.AddContent(28, "Upcoming")));
                content.CloseComponent();
                content.CloseElement();

                content.AddMarkupContent(29, "\n");

                content.OpenElement(30, "div");
                content.OpenComponent<MudText>(31);
                content.AddComponentParameter(32, "Typo", Typo.h4);
                content.AddComponentParameter(33, "Style", "font-weight:800");
                content.AddAttribute(34, "ChildContent", (RenderFragment)(value =>
                    value.AddContent(35, volume.Last30dCount)));
                content.CloseComponent();
                content.AddMarkupContent(36, "\n");
                content.OpenComponent<MudText>(37);
                content.AddComponentParameter(38, "Typo", Typo.caption);
                content.AddComponentParameter(39, "Class", "mud-text-secondary");
                content.AddAttribute(40, "ChildContent", (RenderFragment)(label =>
                    label.AddContent(41, "Last 30d")));
                content.CloseComponent();
                content.CloseElement();

                content.CloseElement();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Without an org id no request is made and the widget keeps showing its skeleton.
        var orgId = Scope?.OrgId;
        if (orgId.HasValue)
        {
            // Any exception from the call is swallowed, leaving _volume null.
            try
            {
                var volumeTask = Api.GetOrgBookingVolumeAsync(orgId.Value);
                // The component renders once before this await completes, then again after
                // initialization finishes, which replaces the skeleton with the figures.
                _volume = await volumeTask;
            }
            catch { }
        }
        // Logged whether or not the fetch ran or succeeded.
        Logger.LogDebug("Dashboard.Widget.BookingVolume org={Org}", Scope?.OrgId);
    }
}
