/*
 * Renders a page section that fetches the wellness workers for one tier from the API once at
 * startup and shows them in a MudBlazor data grid under a gradient header. The render tree is
 * built by hand. The header is always emitted, followed by exactly one of three things: a progress
 * bar while loading, an empty state when no workers came back, or the grid with the columns
 * BuildColumns supplies. OnInitializedAsync and BuildRenderTree share the _workers and _loading
 * fields, and Blazor re-renders once the awaited fetch completes. The role column turns the flag
 * enum into one chip per set flag through RoleLabels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public class WellnessWorkersView : ComponentBase
{
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.WellnessWorkersView> L { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Only OnInitializedAsync reads this value, so changing Tier on a component that is already
    /// live does not trigger a new fetch.
    /// </summary>
    [Parameter, EditorRequired]
    public string Tier { get; set; } = "spa";

    private List<WellnessWorkerDto> _workers = new();
    /// <summary>
    /// Starts true because the first render happens before the awaited fetch returns; starting
    /// false would briefly show the empty state instead of the progress bar.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Raw SVG path markup handed to EmptyState as its icon.
    /// </summary>
    private const string WorkersIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals: the header uses 0 to 12, and the three branches use
        // the separate ranges 13 to 16, 17 to 19 and 20 to 27, so the diff can tell which branch
        // was rendered.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "x-hero-gradient x-elevated pa-5 mb-6");
        builder.AddAttribute(2, "style", "border-radius: 16px;");
        builder.OpenComponent<MudText>(3);
        builder.AddComponentParameter(4, "Typo", Typo.h5);
        builder.AddComponentParameter(5, "Style", "color: #fff; font-weight: 700;");
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(b => b.AddContent(7, L["Workers"].Value)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.body2);
        builder.AddComponentParameter(10, "Style", "color: rgba(255,255,255,0.75);");
        builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(b => b.AddContent(12, L["Subtitle"].Value)));
        builder.CloseComponent();
        builder.CloseElement();

        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(13);
            builder.AddComponentParameter(14, "Indeterminate", true);
            builder.AddComponentParameter(15, "Color", Color.Primary);
            builder.AddComponentParameter(16, "Class", "mb-4");
            builder.CloseComponent();
            // Returning here leaves out both the empty state and the grid while the fetch is still
            // pending.
            return;
        }

        if (_workers.Count == 0)
        {
            builder.OpenComponent<EmptyState>(17);
            builder.AddComponentParameter(18, "Icon", WorkersIcon);
            builder.AddComponentParameter(19, "Message", L["NoWorkers"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudDataGrid<WellnessWorkerDto>>(20);
        // The cast makes the stored value an IEnumerable of the row type rather than a List.
        builder.AddComponentParameter(21, "Items", (IEnumerable<WellnessWorkerDto>)_workers);
        builder.AddComponentParameter(22, "Dense", true);
        builder.AddComponentParameter(23, "Striped", true);
        builder.AddComponentParameter(24, "Hover", true);
        builder.AddComponentParameter(25, "Elevation", 2);
        builder.AddComponentParameter(26, "Style", "border-radius: 16px;");
        // The method group becomes a RenderFragment that the grid invokes to register its columns.
        builder.AddComponentParameter(27, "Columns", (RenderFragment)BuildColumns);
        builder.CloseComponent();
    }

    /// <summary>
    /// This builder belongs to its own fragment, so its sequence numbers start again at 0 without
    /// clashing with those in BuildRenderTree.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<WellnessWorkerDto>>(0);
        builder.AddComponentParameter(1, "Title", L["WorkerName"].Value);
        // A template column has no property expression, so SortBy is what lets this column sort by
        // display name.
        builder.AddComponentParameter(2, "SortBy", new Func<WellnessWorkerDto, object>(w => w.DisplayName));
        builder.AddComponentParameter(3, "CellTemplate", (RenderFragment<CellContext<WellnessWorkerDto>>)(context => b =>
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "d-flex align-center gap-2");
            b.OpenComponent<MudAvatar>(2);
            b.AddComponentParameter(3, "Size", Size.Small);
            b.AddComponentParameter(4, "Color", Color.Primary);
            // The avatar shows the first character of the name, so "Ana" gives 'A' and an empty
            // name gives '?'. The object cast selects the general AddContent overload for the
            // char.
            b.AddComponentParameter(5, "ChildContent", (RenderFragment)(a =>
                a.AddContent(6, (object)(context.Item.DisplayName.Length > 0 ? context.Item.DisplayName[0] : '?'))));
            b.CloseComponent();
            b.OpenComponent<MudText>(7);
            b.AddComponentParameter(8, "Typo", Typo.body2);
            b.AddComponentParameter(9, "ChildContent", (RenderFragment)(t => t.AddContent(10, context.Item.DisplayName)));
            b.CloseComponent();
            b.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<WellnessWorkerDto, string>>(4);
        // A null email is shown as a dash, and because the expression yields that dash, sorting
        // and filtering work on the displayed text.
        builder.AddComponentParameter(5, "Property", (Expression<Func<WellnessWorkerDto, string>>)(w => w.Email ?? "—"));
        builder.AddComponentParameter(6, "Title", L["Email"].Value);
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<WellnessWorkerDto>>(7);
        builder.AddComponentParameter(8, "Title", L["Role"].Value);
        builder.AddComponentParameter(9, "CellTemplate", (RenderFragment<CellContext<WellnessWorkerDto>>)(context => b =>
        {
            // Adds one outlined chip per label, so Administrator plus Therapist gives "Admin" then
            // "Therapist". A role with none of the five checked flags leaves the cell empty.
            foreach (var label in RoleLabels(context.Item.RoleInOrg))
            {
                b.OpenComponent<MudChip<string>>(0);
                b.AddComponentParameter(1, "Size", (Size?)Size.Small);
                b.AddComponentParameter(2, "Color", (Color?)Color.Default);
                b.AddComponentParameter(3, "Variant", (Variant?)Variant.Outlined);
                b.AddComponentParameter(4, "Class", "mr-1");
                b.AddComponentParameter(5, "ChildContent", (RenderFragment)(c => c.AddContent(6, label)));
                b.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<WellnessWorkerDto, string>>(10);
        // Converts to the rendering machine's local time and formats it as text: abbreviated
        // month, day without a leading zero, four-digit year.
        builder.AddComponentParameter(11, "Property", (Expression<Func<WellnessWorkerDto, string>>)(w => w.JoinedAt.ToLocalTime().ToString("MMM d, yyyy")));
        builder.AddComponentParameter(12, "Title", L["JoinedDate"].Value);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<WellnessWorkerDto, int>>(13);
        builder.AddComponentParameter(14, "Property", (Expression<Func<WellnessWorkerDto, int>>)(w => w.OwnedServiceCount));
        builder.AddComponentParameter(15, "Title", L["Services"].Value);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<WellnessWorkerDto, int>>(16);
        builder.AddComponentParameter(17, "Property", (Expression<Func<WellnessWorkerDto, int>>)(w => w.UpcomingAppointmentCount));
        builder.AddComponentParameter(18, "Title", L["Upcoming"].Value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs once per component instance. If the API call throws, _loading is never set back to
    /// false and the progress bar stays on screen.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        var all = await Api.GetWellnessWorkersAsync(Tier);
        // Copies the results into a list so the count check and the grid work from one
        // materialized snapshot.
        _workers = all.ToList();
        _loading = false;
    }

    /// <summary>
    /// Each flag is tested on its own in a fixed order, so combined roles give several labels. The
    /// labels are literal strings and are not looked up through the localizer.
    /// </summary>
    private static IEnumerable<string> RoleLabels(Cyvidex.Domain.Enums.OrgRole role)
    {
        if (role.HasFlag(Cyvidex.Domain.Enums.OrgRole.Administrator)) yield return "Admin";
        if (role.HasFlag(Cyvidex.Domain.Enums.OrgRole.Stylist)) yield return "Stylist";
        if (role.HasFlag(Cyvidex.Domain.Enums.OrgRole.Practitioner)) yield return "Practitioner";
        if (role.HasFlag(Cyvidex.Domain.Enums.OrgRole.Therapist)) yield return "Therapist";
        if (role.HasFlag(Cyvidex.Domain.Enums.OrgRole.Trainer)) yield return "Trainer";
    }
}
