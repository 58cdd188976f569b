/*
 * Renders the platform staff page that lists organisations of one kind in a server-paged grid and
 * lets staff create or edit them through dialogs. The whole page is built by hand in
 * BuildRenderTree, and every label, icon and dialog follows the single shared field _selectedKind.
 * The grid calls LoadPageAsync with that kind, which asks for a page of organisations and then
 * makes one more stats request per row. A successful create or edit dialog refreshes the grid
 * through the reference captured during rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Data;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Platform;

/// <summary>
/// Organisation directory for platform staff: the kind filter (<see cref="MudChipSet{T}"/>)
/// drives a <see cref="CyvidexDataGrid{TRow}"/> whose server <c>Load</c> asks for
/// that kind's page and then fetches each row's admin stats for the member and
/// trainer counts. The grid is keyed by the kind, so switching kinds reloads it.
/// </summary>
[Route("/platform/organisations")]
public class AllOrganisations : ComponentBase
{
    [Inject] private ILogger<AllOrganisations> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Platform.AllOrganisations> L { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService Dialogs { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// The filter's current kind, read at render time for labels and icons and at load time for the
    /// API query. It starts at the enum's default value until a chip is chosen.
    /// </summary>
    private OrganizationKind _selectedKind;

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor can diff each render against the last. Gaps in
    /// the numbering are harmless. The numbers inside the chip loop repeat on each pass, which the
    /// framework expects for repeated markup.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PlatformGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            // The indexer returns a LocalizedString, so the cast to string gives the text that
            // PageShell's string parameter expects.
            guard.AddComponentParameter(3, "Title", (string)CL["PlatformOrganisations"]);
            guard.AddAttribute(4, "Actions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(5);
                actions.AddComponentParameter(6, "Color", Color.Primary);
                actions.AddComponentParameter(7, "Variant", Variant.Filled);
                actions.AddComponentParameter(8, "StartIcon", Icons.Material.Filled.Add);
                actions.AddComponentParameter(9, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateAsync));
                actions.AddComponentParameter(10, "data-testid", "organisation-new");
                // CreateLabel is read again on every render, so the button text changes with the
                // selected kind.
                actions.AddAttribute(11, "ChildContent", (RenderFragment)(label => label.AddContent(12, CreateLabel)));
                actions.CloseComponent();
            }));
            guard.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudChipSet<OrganizationKind>>(14);
                // SelectedValue and SelectedValueChanged form a two-way binding. Because the
                // callback is created with this as receiver, the page re-renders after
                // OnKindChanged has stored the new kind.
                content.AddComponentParameter(15, "SelectedValue", _selectedKind);
                content.AddComponentParameter(16, "SelectedValueChanged",
                    EventCallback.Factory.Create<OrganizationKind>(this, OnKindChanged));
                content.AddComponentParameter(17, "SelectionMode", SelectionMode.SingleSelection);
                content.AddComponentParameter(18, "Class", "mb-3 flex-wrap");
                content.AddComponentParameter(19, "data-testid", "org-kind-filter");
                content.AddAttribute(20, "ChildContent", (RenderFragment)(chips =>
                {
                    foreach (var kind in ContextKinds.Ordered)
                    {
                        chips.OpenComponent<MudChip<OrganizationKind>>(21);
                        chips.AddComponentParameter(22, "Value", kind);
                        chips.AddComponentParameter(23, "Color", Color.Primary);
                        chips.AddComponentParameter(24, "Variant", Variant.Outlined);
                        // The test id uses the enum member's name in lower case, so each chip gets
                        // its own stable selector.
                        chips.AddComponentParameter(25, "data-testid",
                            "org-kind-filter-" + kind.ToString().ToLowerInvariant());
                        chips.AddAttribute(26, "ChildContent",
                            (RenderFragment)(label => label.AddContent(27, (string)CL[ContextKinds.LabelKey(kind)])));
                        chips.CloseComponent();
                    }
                }));
                content.CloseComponent();

                content.OpenComponent<CyvidexDataGrid<GymWithStats>>(29);
                // The explicit delegate cast is needed because AddComponentParameter takes an
                // object, and a method group cannot convert to object without a target delegate
                // type.
                content.AddComponentParameter(30, "Load",
                    (Func<PagedRequest, CancellationToken, Task<PagedResult<GymWithStats>>>)LoadPageAsync);
                content.AddComponentParameter(31, "RowClick",
                    EventCallback.Factory.Create<GymWithStats>(this, OnRowClick));
                content.AddComponentParameter(32, "TestId", "organisations-grid");
                content.AddAttribute(33, "Columns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<TemplateColumn<GymWithStats>>(34);
                    columns.AddComponentParameter(35, "Title", CL["Name"].Value);
                    // Sorting is declared on the gym name. How the sort reaches the server depends
                    // on what the grid puts into PagedRequest.
                    columns.AddComponentParameter(36, "SortBy", (Func<GymWithStats, object>)(g => g.Gym.Name));
                    columns.AddAttribute(37, "CellTemplate", (RenderFragment<CellContext<GymWithStats>>)(context => cell =>
                    {
                        cell.OpenElement(38, "div");
                        cell.AddAttribute(39, "class", "d-flex align-center gap-2");
                        cell.AddAttribute(40, "data-testid", "organisation-row");
                        cell.OpenComponent<MudIcon>(41);
                        // The icon comes from the selected filter kind, not from the row itself,
                        // so every row shows the same icon. This holds because the page only ever
                        // lists one kind at a time.
                        cell.AddComponentParameter(42, "Icon", ContextKinds.Icon(_selectedKind));
                        cell.AddComponentParameter(43, "Size", Size.Small);
                        cell.CloseComponent();
                        cell.OpenElement(45, "div");
                        cell.OpenComponent<MudText>(46);
                        cell.AddComponentParameter(47, "Typo", Typo.body2);
                        cell.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(49, context.Item.Gym.Name)));
                        cell.CloseComponent();
                        cell.OpenComponent<MudText>(51);
                        cell.AddComponentParameter(52, "Typo", Typo.caption);
                        cell.AddComponentParameter(53, "Class", "mud-text-secondary");
                        cell.AddAttribute(54, "ChildContent", (RenderFragment)(text => text.AddContent(55, context.Item.Gym.Slug)));
                        cell.CloseComponent();
                        cell.CloseElement();
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<TemplateColumn<GymWithStats>>(57);
                    columns.AddComponentParameter(58, "Title", CL["Members"].Value);
                    columns.AddAttribute(59, "CellTemplate", (RenderFragment<CellContext<GymWithStats>>)(context => cell =>
                    {
                        cell.OpenComponent<MudChip<string>>(60);
                        cell.AddComponentParameter(61, "Size", Size.Small);
                        cell.AddComponentParameter(62, "Color", Color.Primary);
                        cell.AddComponentParameter(63, "Variant", Variant.Outlined);
                        cell.AddAttribute(64, "ChildContent",
                            (RenderFragment)(chip => chip.AddContent(65, context.Item.Stats?.ActiveMembers ?? 0)));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<TemplateColumn<GymWithStats>>(68);
                    columns.AddComponentParameter(69, "Title", CL["Trainers"].Value);
                    columns.AddAttribute(70, "CellTemplate", (RenderFragment<CellContext<GymWithStats>>)(context => cell =>
                    {
                        cell.OpenComponent<MudChip<string>>(71);
                        cell.AddComponentParameter(72, "Size", Size.Small);
                        cell.AddComponentParameter(73, "Color", Color.Secondary);
                        cell.AddComponentParameter(74, "Variant", Variant.Outlined);
                        cell.AddAttribute(75, "ChildContent",
                            (RenderFragment)(chip => chip.AddContent(76, context.Item.Stats?.ActiveTrainers ?? 0)));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<TemplateColumn<GymWithStats>>(79);
                    columns.AddComponentParameter(80, "Title", "");
                    columns.AddComponentParameter(81, "SortBy", (Func<GymWithStats, object>)(_ => 0));
                    columns.AddAttribute(82, "CellTemplate", (RenderFragment<CellContext<GymWithStats>>)(context => cell =>
                    {
                        cell.OpenComponent<MudMenu>(83);
                        cell.AddComponentParameter(84, "Icon", Icons.Material.Filled.MoreVert);
                        cell.AddAttribute(85, "ChildContent", (RenderFragment)(menu =>
                        {
                            menu.OpenComponent<MudMenuItem>(86);
                            menu.AddComponentParameter(87, "OnClick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditAsync(context.Item.Gym)));
                            menu.AddAttribute(88, "ChildContent", (RenderFragment)(item => item.AddContent(89, EditLabel)));
                            menu.CloseComponent();
                        }));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                // The mobile layout packs the name, slug and both counts into one row. Missing
                // stats fall back to 0, as in the desktop cells.
                content.AddAttribute(90, "MobileTemplate", (RenderFragment<GymWithStats>)(row => mobile =>
                {
                    mobile.OpenElement(91, "div");
                    mobile.AddAttribute(92, "class", "d-flex justify-space-between align-center gap-2");
                    mobile.AddAttribute(93, "data-testid", "organisation-row");
                    mobile.OpenElement(94, "div");
                    mobile.AddAttribute(95, "class", "d-flex align-center gap-2");
                    mobile.OpenComponent<MudIcon>(96);
                    mobile.AddComponentParameter(97, "Icon", ContextKinds.Icon(_selectedKind));
                    mobile.AddComponentParameter(98, "Size", Size.Small);
                    mobile.CloseComponent();
                    mobile.OpenElement(100, "div");
                    mobile.OpenComponent<MudText>(101);
                    mobile.AddComponentParameter(102, "Typo", Typo.body1);
                    mobile.AddComponentParameter(103, "Style", "font-weight:600;");
                    mobile.AddAttribute(104, "ChildContent", (RenderFragment)(text => text.AddContent(105, row.Gym.Name)));
                    mobile.CloseComponent();
                    mobile.OpenComponent<MudText>(107);
                    mobile.AddComponentParameter(108, "Typo", Typo.caption);
                    mobile.AddComponentParameter(109, "Class", "mud-text-secondary");
                    mobile.AddAttribute(110, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(111, row.Gym.Slug);
                        // Slug, member count and trainer count are joined by the same separator.
                        // For example, a row with 12 members and 3 trainers reads as the slug,
                        // then Members: 12, then Trainers: 3.
                        text.AddContent(112, " · ");
                        text.AddContent(113, (string)CL["Members"]);
                        text.AddContent(114, ": ");
                        text.AddContent(115, row.Stats?.ActiveMembers ?? 0);
                        text.AddContent(116, " · ");
                        text.AddContent(117, (string)CL["Trainers"]);
                        text.AddContent(118, ": ");
                        text.AddContent(119, row.Stats?.ActiveTrainers ?? 0);
                    }));
                    mobile.CloseComponent();
                    mobile.CloseElement();
                    mobile.CloseElement();
                    mobile.OpenComponent<MudMenu>(121);
                    mobile.AddComponentParameter(122, "Icon", Icons.Material.Filled.MoreVert);
                    mobile.AddAttribute(123, "ChildContent", (RenderFragment)(menu =>
                    {
                        menu.OpenComponent<MudMenuItem>(124);
                        menu.AddComponentParameter(125, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditAsync(row.Gym)));
                        menu.AddAttribute(126, "ChildContent", (RenderFragment)(item => item.AddContent(127, EditLabel)));
                        menu.CloseComponent();
                    }));
                    mobile.CloseComponent();
                    mobile.CloseElement();
                }));
                content.AddAttribute(128, "EmptyContent", (RenderFragment)(empty =>
                {
                    empty.OpenComponent<EmptyState>(129);
                    // The empty state reuses the current kind's icon, so an empty list still shows
                    // which kind is being viewed.
                    empty.AddComponentParameter(130, "Icon", ContextKinds.Icon(_selectedKind));
                    empty.AddComponentParameter(131, "Message", CL["NoOrganisationsYet"].Value);
                    empty.CloseComponent();
                }));
                // Keying the grid by kind makes Blazor dispose of the old grid instance and create
                // a new one whenever _selectedKind changes between renders.
                content.SetKey(_selectedKind);
                // The capture runs each time a grid instance is created, so after a kind switch
                // _grid points to the new instance.
                content.AddComponentReferenceCapture(132, value => _grid = (CyvidexDataGrid<GymWithStats>)value);
                content.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Only stores the value. The re-render that follows comes from the EventCallback, and that
    /// render applies the new key at the grid.
    /// </summary>
    private void OnKindChanged(OrganizationKind kind)
    {
        _selectedKind = kind;
    }

    /// <summary>
    /// Stays null until the grid's first render; RefreshAsync copes with that case.
    /// </summary>
    private CyvidexDataGrid<GymWithStats>? _grid;

    /// <summary>
    /// Makes one paged request plus one stats request per returned item. For example, a page of 10
    /// organisations costs 11 calls. The stats calls run concurrently. Task.WhenAll returns results
    /// in input order, so Zip pairs each gym with its own stats.
    /// </summary>
    private async Task<PagedResult<GymWithStats>> LoadPageAsync(
        PagedRequest request, CancellationToken ct)
    {
        try
        {
            // _selectedKind is read when the load starts, so a load that is already running keeps
            // the kind it began with.
            var dtos = await Api.GetPlatformOrgsPagedAsync(request, _selectedKind, ct);
            // If any single stats call fails, WhenAll faults and the whole page load fails,
            // instead of showing partial rows.
            var stats = await Task.WhenAll(
                dtos.Items.Select(g => Api.GetAdminStatsAsync(g.Id, ct)));
            return new PagedResult<GymWithStats>(
                dtos.Items.Zip(stats, (g, s) => new GymWithStats(g, s)).ToList(),
                dtos.Page,
                dtos.PageSize,
                dtos.TotalCount);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            Logger.LogWarning(ex, "Platform.Organisations.Load failed");
            throw;
        }
    }

    private void OnRowClick(GymWithStats row)
    {
        // The row's gym id alone decides the destination route.
        Nav.NavigateTo(AppRoutes.Platform.Organisation(row.Gym.Id));
    }

    /// <summary>
    /// The localized template receives the kind's localized label as argument {0}. LocalizedString
    /// converts implicitly to string for both format and argument.
    /// </summary>
    private string CreateLabel =>
        string.Format(L["CreateOrganisation"], CL[ContextKinds.LabelKey(_selectedKind)]);

    private string EditLabel =>
        string.Format(L["EditOrganisation"], CL[ContextKinds.LabelKey(_selectedKind)]);

    /// <summary>
    /// The dialog is told the current kind so that the new organisation is created as that kind.
    /// The method waits until the dialog closes.
    /// </summary>
    private async Task OpenCreateAsync()
    {
        var parameters = new DialogParameters
        {
            ["Kind"] = _selectedKind,
        };
        var dialog = await Dialogs.ShowAsync<OrganisationCreateDialog>(CreateLabel, parameters);
        var result = await dialog.Result;
        // A null result or a cancelled dialog ends the method with no message and no reload.
        if (result is not null && !result.Canceled)
        {
            Logger.LogInformation(
                "Platform.Organisations.Create ok Kind={Kind}", _selectedKind);
            Snackbar.Add(CL["Created"], Severity.Success);
            // The grid is reloaded in place rather than recreated, because the kind and therefore
            // the key stay the same.
            await RefreshAsync();
        }
    }

    /// <summary>
    /// The same GymDto instance shown in the row is passed to the dialog, together with the current
    /// kind.
    /// </summary>
    private async Task OpenEditAsync(GymDto gym)
    {
        var parameters = new DialogParameters
        {
            ["Gym"] = gym,
            ["Kind"] = _selectedKind,
        };
        var dialog = await Dialogs.ShowAsync<OrganisationEditDialog>(EditLabel, parameters);
        var result = await dialog.Result;
        // As with create, only a completed, non-cancelled dialog leads to logging, a success
        // message and a reload.
        if (result is not null && !result.Canceled)
        {
            Logger.LogInformation(
                "Platform.Organisations.Edit ok id={Id} Kind={Kind}", gym.Id, _selectedKind);
            Snackbar.Add(CL["Updated"], Severity.Success);
            await RefreshAsync();
        }
    }

    /// <summary>
    /// Before the grid has been captured this returns an already completed task, so callers can
    /// always await it.
    /// </summary>
    private Task RefreshAsync() => _grid?.RefreshAsync() ?? Task.CompletedTask;

    /// <summary>
    /// Joins a gym with its admin stats so that each grid row carries both. Rows are built in
    /// LoadPageAsync by zipping the two lists in order.
    /// </summary>
    private record GymWithStats(GymDto Gym, AdminStatsDto Stats);
}
