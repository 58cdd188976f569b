/*
 * Fetches the wellness clients for one tier once, when the component initializes, and renders them
 * through a render tree built by hand in C#. OnInitializedAsync stores the list and clears the
 * _loading flag. BuildRenderTree reads both fields. It always draws the gradient header, then
 * exactly one of three things: a progress bar, an empty state or a sortable MudDataGrid. Because
 * the tree is written in C# rather than Razor markup, each frame carries a literal sequence
 * number, which Blazor's diff uses to match frames between renders.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Shared read-only client list for wellness organization portals.
/// </summary>
public class WellnessClientsView : ComponentBase {
    /// <summary>
    /// SVG path markup passed to EmptyState as its Icon parameter when the client list is empty.
    /// </summary>
    private const string EmptyIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";

    /// <summary>
    /// Gets or sets the organization tier (<c>spa</c> or <c>gym</c>).
    /// </summary>
    [Parameter, EditorRequired]
    public string Tier { get; set; } = "spa";

    [Inject]
    private IStringLocalizer<Resources.Components.WellnessClientsView> L { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Holds an empty list both before loading and after a load that returns no clients, so only
    /// _loading tells those two states apart.
    /// </summary>
    private List<WellnessClientDto> _clients = new();
    /// <summary>
    /// Starts true so that a render which happens while the awaited fetch is still pending shows
    /// the progress bar rather than the empty state.
    /// </summary>
    private bool _loading = true;

    /// <inheritdoc />
    protected override async Task OnInitializedAsync() {
        _loading = true;
        // Tier is sent to the API as it stands. ToList materializes the result so BuildRenderTree
        // can check Count and the grid can enumerate the list repeatedly.
        _clients = (await Api.GetWellnessClientsAsync(Tier)).ToList();
        _loading = false;
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        // The header card is emitted on every render, before the loading and empty checks, so the
        // title and subtitle stay visible in all three states.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "x-hero-gradient x-elevated pa-5 mb-6");
        builder.AddAttribute(2, "style", "border-radius: 16px;");
        builder.OpenComponent<MudText>(3);
        builder.AddComponentParameter(4, "Typo", Typo.h5);
        builder.AddComponentParameter(5, "Style", "color: #fff; font-weight: 700;");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(title => title.AddContent(7, L["Clients"].Value)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(9);
        builder.AddComponentParameter(10, "Typo", Typo.body2);
        builder.AddComponentParameter(11, "Style", "color: rgba(255,255,255,0.75);");
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(subtitle => subtitle.AddContent(13, L["Subtitle"].Value)));
        builder.CloseComponent();
        builder.CloseElement();

        // Returning here means the grid is never built while loading. Once OnInitializedAsync
        // finishes, Blazor re-renders and this branch is skipped.
        if (_loading) {
            builder.OpenComponent<MudProgressLinear>(14);
            builder.AddComponentParameter(15, "Indeterminate", true);
            builder.AddComponentParameter(16, "Color", Color.Primary);
            builder.AddComponentParameter(17, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        if (_clients.Count == 0) {
            builder.OpenComponent<EmptyState>(18);
            builder.AddComponentParameter(19, "Icon", EmptyIcon);
            builder.AddComponentParameter(20, "Message", L["NoClients"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudDataGrid<WellnessClientDto>>(21);
        builder.AddComponentParameter(22, "Items", (IEnumerable<WellnessClientDto>)_clients);
        builder.AddComponentParameter(23, "Dense", true);
        builder.AddComponentParameter(24, "Striped", true);
        builder.AddComponentParameter(25, "Hover", true);
        builder.AddComponentParameter(26, "Elevation", 2);
        builder.AddComponentParameter(27, "Style", "border-radius: 16px;");
        builder.AddAttribute(28, "Columns", (RenderFragment)(columns => {
            columns.OpenComponent<TemplateColumn<WellnessClientDto>>(29);
            columns.AddComponentParameter(30, "Title", L["ClientName"].Value);
            // The cell renders custom markup, but this SortBy still makes the column sort
            // alphabetically by DisplayName.
            columns.AddComponentParameter(31, "SortBy", new Func<WellnessClientDto, object>(c => c.DisplayName));
            columns.AddComponentParameter(32, "CellTemplate", (RenderFragment<CellContext<WellnessClientDto>>)(context => cell => {
                cell.OpenElement(33, "div");
                cell.AddAttribute(34, "class", "d-flex align-center gap-2");
                cell.OpenComponent<MudAvatar>(35);
                cell.AddComponentParameter(36, "Size", Size.Small);
                cell.AddComponentParameter(37, "Color", Color.Secondary);
                cell.AddAttribute(38, "ChildContent", (RenderFragment)(avatar =>
                    avatar.AddContent(39, context.Item.DisplayName.Length > 0 ? context.Item.DisplayName[0] : '?')));
                cell.CloseComponent();
                cell.OpenComponent<MudText>(41);
                cell.AddComponentParameter(42, "Typo", Typo.body2);
                cell.AddAttribute(43, "ChildContent", (RenderFragment)(name => name.AddContent(44, context.Item.DisplayName)));
                cell.CloseComponent();
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<WellnessClientDto, string>>(46);
            // A missing email becomes an em dash inside the property expression itself, so the
            // dash is the value this column works with, not just a display placeholder.
            columns.AddComponentParameter(47, "Property", (Expression<Func<WellnessClientDto, string>>)(c => c.Email ?? "—"));
            columns.AddComponentParameter(48, "Title", L["Email"].Value);
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<WellnessClientDto, string>>(50);
            // The cell shows a local date as an abbreviated month, an unpadded day and a
            // four-digit year. The SortBy below keeps sorting chronological, since sorting these
            // strings would order rows by month name.
            columns.AddComponentParameter(51, "Property", (Expression<Func<WellnessClientDto, string>>)(c => c.JoinedAt.ToLocalTime().ToString("MMM d, yyyy")));
            columns.AddComponentParameter(52, "Title", L["JoinedDate"].Value);
            columns.AddComponentParameter(53, "SortBy", new Func<WellnessClientDto, object>(c => c.JoinedAt));
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<WellnessClientDto, int>>(54);
            // Bound as an int, so the column sorts numerically: 10 comes after 9 rather than
            // before it.
            columns.AddComponentParameter(55, "Property", (Expression<Func<WellnessClientDto, int>>)(c => c.CompletedAppointmentCount));
            columns.AddComponentParameter(56, "Title", L["CompletedCount"].Value);
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<WellnessClientDto>>(58);
            columns.AddComponentParameter(59, "Title", L["LastVisit"].Value);
            // Clients with no last visit sort as DateTimeOffset.MinValue, which places them before
            // every real visit in ascending order.
            columns.AddComponentParameter(60, "SortBy", new Func<WellnessClientDto, object>(c => c.LastVisitAt ?? DateTimeOffset.MinValue));
            columns.AddComponentParameter(61, "CellTemplate", (RenderFragment<CellContext<WellnessClientDto>>)(context => cell => {
                cell.OpenComponent<MudText>(62);
                cell.AddComponentParameter(63, "Typo", Typo.body2);
                cell.AddAttribute(64, "ChildContent", (RenderFragment)(lastVisit => {
                    var visitedAt = context.Item.LastVisitAt;
                    // Uses the same date format as the joined column, and a null LastVisitAt
                    // renders an em dash.
                    lastVisit.AddContent(65, visitedAt.HasValue ? visitedAt.Value.ToLocalTime().ToString("MMM d, yyyy") : "—");
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
