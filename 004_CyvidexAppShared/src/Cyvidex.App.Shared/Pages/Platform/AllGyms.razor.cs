/*
 * Renders the platform-wide gym page as a hand-built render tree: a PlatformGuard wraps a
 * PageShell, whose actions slot holds a create button and whose body holds a server-paged data
 * grid. For each page, the grid calls LoadPageAsync, which fetches one page of gym organisations
 * and then every gym's stats concurrently, pairing them into GymWithStats rows. Desktop columns
 * and the mobile row template both show name, slug, member and trainer counts and a per-row edit
 * menu. The create and edit dialogs, when they return a non-canceled result, show a snackbar and
 * ask the captured grid to reload its current data.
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
using Cyvidex.Shared.Dtos;
using AllGymsText = Cyvidex.App.Shared.Resources.Pages.Platform.AllGyms;

namespace Cyvidex.App.Shared.Pages.Platform;

/// <summary>
/// Admin-wide gym list. The gym list is server-paged; every per-gym stat
/// is fetched on demand for the gyms of the current page.
/// </summary>
[Route("/platform/gyms")]
public class AllGyms : ComponentBase
{
    [Inject] private ILogger<AllGyms> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<AllGymsText> L { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService Dialogs { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;
    /// <summary>
    /// Set by the reference capture in RenderGrid and null until the grid has rendered, which is
    /// why RefreshAsync falls back to a completed task.
    /// </summary>
    private CyvidexDataGrid<GymWithStats>? _grid;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PlatformGuard>(0);
        // The shell is handed to PlatformGuard as its ChildContent fragment, so it is built only
        // when the guard invokes that fragment; sequence numbers inside this lambda belong to the
        // inner builder and continue from the outer ones only by choice.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(shell =>
        {
            shell.OpenComponent<PageShell>(2);
            shell.AddAttribute(3, "Title", CL["AllGyms"].Value);
            shell.AddAttribute(4, "Actions", (RenderFragment)RenderActions);
            shell.AddAttribute(5, "ChildContent", (RenderFragment)RenderGrid);
            shell.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        // OpenRegion gives this method its own sequence-number scope, so numbering from 0 here
        // cannot collide with the numbers of the fragment that invokes it; every render helper
        // below relies on the same pattern.
        builder.OpenRegion(0);
        builder.OpenComponent<MudButton>(1);
        builder.AddAttribute(2, "Color", Color.Primary);
        builder.AddAttribute(3, "Variant", Variant.Filled);
        builder.AddAttribute(4, "StartIcon", Icons.Material.Filled.Add);
        // The callback's receiver is this component, so Blazor re-renders the page after
        // OpenCreateAsync finishes, in addition to the explicit grid refresh.
        builder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OpenCreateAsync)));
        builder.AddAttribute(6, "data-testid", "gym-new");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["CreateGym"].Value)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
        builder.OpenRegion(0);
        builder.OpenComponent<CyvidexDataGrid<GymWithStats>>(1);
        // The grid supplies the paging request and a cancellation token; any failure other than
        // cancellation is logged in LoadPageAsync and then surfaces to the grid.
        builder.AddAttribute(2, "Load", new Func<PagedRequest, CancellationToken, Task<PagedResult<GymWithStats>>>(LoadPageAsync));
        builder.AddAttribute(3, "RowClick", EventCallback.Factory.Create<GymWithStats>(this, OnRowClick));
        builder.AddAttribute(4, "TestId", "gyms-grid");
        builder.AddAttribute(5, "Columns", (RenderFragment)RenderColumns);
        // The template is curried: the grid passes a row and gets back a fragment that draws that
        // row through RenderMobileRow.
        builder.AddAttribute(6, "MobileTemplate", (RenderFragment<GymWithStats>)(row => b => RenderMobileRow(b, row)));
        builder.AddAttribute(7, "EmptyContent", (RenderFragment)(empty =>
        {
            empty.OpenComponent<EmptyState>(0);
            empty.AddAttribute(1, "Icon", Icons.Material.Filled.FitnessCenter);
            empty.AddAttribute(2, "Message", CL["NoGymsYet"].Value);
            empty.CloseComponent();
        }));
        // Stores the rendered grid instance so the dialogs can trigger a reload through
        // RefreshAsync.
        builder.AddComponentReferenceCapture(8, value => _grid = (CyvidexDataGrid<GymWithStats>)value);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderColumns(RenderTreeBuilder builder)
    {
        builder.OpenRegion(0);

        builder.OpenComponent<TemplateColumn<GymWithStats>>(1);
        builder.AddAttribute(2, "Title", CL["Name"].Value);
        // Only the name and edit columns get a SortBy; the member and trainer columns supply none.
        builder.AddAttribute(3, "SortBy", new Func<GymWithStats, object>(g => g.Gym.Name));
        builder.AddAttribute(4, "CellTemplate", (RenderFragment<CellContext<GymWithStats>>)(context => b => RenderNameCell(b, context.Item)));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<GymWithStats>>(5);
        builder.AddAttribute(6, "Title", CL["Members"].Value);
        // A null Stats renders as 0 rather than throwing, even though the record declares it
        // non-nullable.
        builder.AddAttribute(7, "CellTemplate", (RenderFragment<CellContext<GymWithStats>>)(context => b =>
            RenderCountChip(b, context.Item.Stats?.ActiveMembers ?? 0, Color.Primary)));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<GymWithStats>>(8);
        builder.AddAttribute(9, "Title", CL["Trainers"].Value);
        builder.AddAttribute(10, "CellTemplate", (RenderFragment<CellContext<GymWithStats>>)(context => b =>
            RenderCountChip(b, context.Item.Stats?.ActiveTrainers ?? 0, Color.Secondary)));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<GymWithStats>>(11);
        builder.AddAttribute(12, "Title", "");
        // Every row sorts by the same constant 0, so this column imposes no ordering between rows.
        builder.AddAttribute(13, "SortBy", new Func<GymWithStats, object>(_ => 0));
        builder.AddAttribute(14, "CellTemplate", (RenderFragment<CellContext<GymWithStats>>)(context => b => RenderEditMenu(b, context.Item.Gym)));
        builder.CloseComponent();

        builder.CloseRegion();
    }

    private static void RenderNameCell(RenderTreeBuilder builder, GymWithStats row)
    {
        builder.OpenRegion(0);
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "d-flex align-center gap-2");
        builder.AddAttribute(3, "data-testid", "gym-row");
        builder.OpenComponent<MudIcon>(4);
        builder.AddAttribute(5, "Icon", Icons.Material.Filled.FitnessCenter);
        builder.AddAttribute(6, "Size", Size.Small);
        builder.CloseComponent();
        builder.OpenElement(7, "div");
        builder.OpenComponent<MudText>(8);
        builder.AddAttribute(9, "Typo", Typo.body2);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(0, row.Gym.Name)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(11);
        builder.AddAttribute(12, "Typo", Typo.caption);
        builder.AddAttribute(13, "Class", "mud-text-secondary");
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(0, row.Gym.Slug)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Taking count as object lets AddContent render it as text via its object overload, whatever
    /// the numeric type.
    /// </summary>
    private static void RenderCountChip(RenderTreeBuilder builder, object count, Color color)
    {
        builder.OpenRegion(0);
        builder.OpenComponent<MudChip<string>>(1);
        builder.AddAttribute(2, "Size", Size.Small);
        builder.AddAttribute(3, "Color", color);
        builder.AddAttribute(4, "Variant", Variant.Outlined);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, count)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderMobileRow(RenderTreeBuilder builder, GymWithStats row)
    {
        builder.OpenRegion(0);
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "d-flex justify-space-between align-center gap-2");
        builder.AddAttribute(3, "data-testid", "gym-row");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex align-center gap-2");
        builder.OpenComponent<MudIcon>(6);
        builder.AddAttribute(7, "Icon", Icons.Material.Filled.FitnessCenter);
        builder.AddAttribute(8, "Size", Size.Small);
        builder.CloseComponent();
        builder.OpenElement(9, "div");
        builder.OpenComponent<MudText>(10);
        builder.AddAttribute(11, "Typo", Typo.body1);
        builder.AddAttribute(12, "Style", "font-weight:600;");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(0, row.Gym.Name)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(14);
        builder.AddAttribute(15, "Typo", Typo.caption);
        builder.AddAttribute(16, "Class", "mud-text-secondary");
        // The caption joins slug and counts into one line; for slug "north" with 12 members and 3
        // trainers it reads "north · Members: 12 · Trainers: 3", with the labels localized.
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(0, row.Gym.Slug);
            text.AddContent(1, " · ");
            text.AddContent(2, CL["Members"].Value);
            text.AddContent(3, ": ");
            text.AddContent(4, row.Stats?.ActiveMembers ?? 0);
            text.AddContent(5, " · ");
            text.AddContent(6, CL["Trainers"].Value);
            text.AddContent(7, ": ");
            text.AddContent(8, row.Stats?.ActiveTrainers ?? 0);
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        // Appended inside the outer flex div after the name block, so justify-space-between pushes
        // the menu to the right edge; its own region keeps its sequence numbers separate from this
        // method's.
        RenderEditMenu(builder, row.Gym);
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void RenderEditMenu(RenderTreeBuilder builder, GymDto gym)
    {
        builder.OpenRegion(0);
        builder.OpenComponent<MudMenu>(1);
        builder.AddAttribute(2, "Icon", Icons.Material.Filled.MoreVert);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<MudMenuItem>(0);
            // The lambda captures this row's gym, so each menu item opens the edit dialog for its
            // own gym.
            menu.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => OpenEditAsync(gym))));
            menu.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["EditGym"].Value)));
            menu.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>One server page: the gym list, then a per-gym stats
    /// fetch in parallel.</summary>
    private async Task<PagedResult<GymWithStats>> LoadPageAsync(PagedRequest request, CancellationToken ct)
    {
        try
        {
            // Restricts the platform organisation listing to the Gym kind and forwards the grid's
            // paging request unchanged.
            var page = await Api.GetPlatformOrgsPagedAsync(request, Cyvidex.Domain.Enums.OrganizationKind.Gym, ct);
            // Starts one stats request per gym on the page at once; an empty page yields an empty
            // array, and if any single request fails the awaited WhenAll throws, failing the whole
            // page load.
            var stats = await Task.WhenAll(
                page.Items.Select(g => Api.GetAdminStatsAsync(g.Id, ct)));

            // WhenAll returns results in input order, so Zip pairs each gym with its own stats;
            // the counts match because exactly one request is issued per item.
            return new PagedResult<GymWithStats>(
                page.Items.Zip(stats, (g, s) => new GymWithStats(g, s)).ToList(),
                page.Page,
                page.PageSize,
                page.TotalCount);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Cancellations are excluded by the filter and propagate without a warning; other
            // errors are logged, then rethrown with their original stack.
            Logger.LogWarning(ex, "Platform.Gyms.Load failed");
            throw;
        }
    }

    /// <summary>
    /// Clicking a row opens that gym's organisation page, addressed by its Id.
    /// </summary>
    private void OnRowClick(GymWithStats row)
        => Nav.NavigateTo(AppRoutes.Platform.Organisation(row.Gym.Id));

    private async Task OpenCreateAsync()
    {
        var reference = await Dialogs.ShowAsync<GymCreateDialog>(L["CreateGym"]);
        var result = await reference.Result;
        // A null result or a canceled dialog leaves the page untouched; only a completed create
        // shows feedback and reloads.
        if (result is not null && !result.Canceled)
        {
            Logger.LogInformation("Platform.Gyms.Create ok");
            Snackbar.Add(CL["Created"], Severity.Success);
            await RefreshAsync();
        }
    }

    private async Task OpenEditAsync(GymDto gym)
    {
        // The key is taken with nameof, so it matches the GymEditDialog.Gym parameter name
        // exactly.
        var parameters = new DialogParameters
        {
            [nameof(GymEditDialog.Gym)] = gym,
        };
        var reference = await Dialogs.ShowAsync<GymEditDialog>(L["EditGym"], parameters);
        var result = await reference.Result;
        if (result is not null && !result.Canceled)
        {
            Logger.LogInformation("Platform.Gyms.Edit ok id={Id}", gym.Id);
            Snackbar.Add(CL["Updated"], Severity.Success);
            await RefreshAsync();
        }
    }

    /// <summary>
    /// Reloads the grid's data through its own Load callback, which runs LoadPageAsync again for
    /// the current paging state.
    /// </summary>
    private Task RefreshAsync() => _grid?.RefreshAsync() ?? Task.CompletedTask;

    /// <summary>
    /// Pairs a gym with its stats so that one grid row type can carry both.
    /// </summary>
    private record GymWithStats(GymDto Gym, AdminStatsDto Stats);
}
