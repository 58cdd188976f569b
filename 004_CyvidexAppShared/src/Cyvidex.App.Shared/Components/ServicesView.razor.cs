/*
 * Shows an organisation's bookable services as a data grid and lets the user create, edit and
 * delete them and open a per-service add-ons dialog. BuildRenderTree draws a header with a "new"
 * button, then either a progress bar, an empty state or the grid, depending on _loading and
 * _services. Every user action opens a MudBlazor dialog through DialogService and, once it closes
 * with a qualifying result, calls ReloadAsync. ReloadAsync refetches the whole list for OrgId and
 * swaps it into _services.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// SPA Services config screen: list/create/edit/delete the org's
/// BookableServices (CRUD) and manage the add-ons per service.
/// </summary>
public class ServicesConfigView : ComponentBase
{
    /// <summary>
    /// Each icon constant is raw SVG inner markup that is passed as is to MudBlazor Icon or
    /// StartIcon parameters, which render it inside an svg element.
    /// </summary>
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    private const string EmptyListIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m1.1-2H3.9c-.5 0-.9.4-.9.9v16.2c0 .4.4.9.9.9h16.2c.4 0 .9-.5.9-.9V3.9c0-.5-.5-.9-.9-.9zM11 7h6v2h-6V7zm0 4h6v2h-6v-2zm0 4h6v2h-6zM7 7h2v2H7zm0 4h2v2H7zm0 4h2v2H7z\"/>";
    private const string ActiveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";
    private const string InactiveIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M12,2C6.48,2,2,6.48,2,12s4.48,10,10,10s10-4.48,10-10S17.52,2,12,2z M11,16H9V8h2V16z M15,16h-2V8h2V16z\"/></g></g>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string AddOnsIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.5 11H19V7c0-1.1-.9-2-2-2h-4V3.5C13 2.12 11.88 1 10.5 1S8 2.12 8 3.5V5H4c-1.1 0-1.99.9-1.99 2v3.8H3.5c1.49 0 2.7 1.21 2.7 2.7s-1.21 2.7-2.7 2.7H2V20c0 1.1.9 2 2 2h3.8v-1.5c0-1.49 1.21-2.7 2.7-2.7 1.49 0 2.7 1.21 2.7 2.7V22H17c1.1 0 2-.9 2-2v-4h1.5c1.38 0 2.5-1.12 2.5-2.5S21.88 11 20.5 11z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";

    /// <summary>
    /// All six services come from dependency injection and are set before OnInitializedAsync runs,
    /// so the lifecycle and handler methods can use them without null checks.
    /// </summary>
    [Inject] private ILogger<ServicesConfigView> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Components.ServicesConfigView> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Replaced as a whole by each successful reload; a failed reload leaves the previous list in
    /// place, so the grid keeps its last good data.
    /// </summary>
    private List<BookableServiceDto> _services = new();
    /// <summary>
    /// Starts true so that the first render, which happens before the initial fetch completes,
    /// shows the progress bar instead of the empty state.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Every API call and every dialog reads this value; the list is fetched only in
    /// OnInitializedAsync and after dialog actions, not when the parameter changes.
    /// </summary>
    [Parameter, EditorRequired] public Guid OrgId { get; set; }

    /// <summary>
    /// The header block is always emitted; the method then returns early after the loading bar or
    /// the empty state, so at most one of the three bodies appears. The numeric arguments are
    /// render-tree sequence numbers, and Blazor's diff matches frames on them, so they must stay
    /// fixed literals.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "pa-5 mb-6");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex align-center flex-wrap gap-3");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "flex-grow-1");
        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.h5);
        builder.AddComponentParameter(8, "Style", "font-weight: 700;");
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(b => b.AddContent(10, L["Services"].Value)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(12);
        builder.AddComponentParameter(13, "Typo", Typo.body2);
        builder.AddComponentParameter(14, "Class", "mud-text-secondary");
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(b => b.AddContent(16, L["Subtitle"].Value)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenComponent<MudButton>(18);
        builder.AddComponentParameter(19, "Variant", Variant.Filled);
        builder.AddComponentParameter(20, "Color", Color.Secondary);
        builder.AddComponentParameter(21, "StartIcon", AddIcon);
        builder.AddComponentParameter(22, "data-testid", "spa-new-service");
        // Creating the callback with this as receiver makes the component re-render after
        // OpenCreateAsync finishes, which is how a reload becomes visible.
        builder.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateAsync));
        builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(b => b.AddContent(25, L["NewService"].Value)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // While a fetch is in flight nothing below the header renders, including any stale grid.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(26);
            builder.AddComponentParameter(27, "Indeterminate", true);
            builder.AddComponentParameter(28, "Color", Color.Primary);
            builder.AddComponentParameter(29, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // Reached after a successful fetch that returned no rows, and also after a failed first
        // load, because _services is still the initial empty list.
        if (_services.Count == 0)
        {
            builder.OpenComponent<EmptyState>(30);
            builder.AddComponentParameter(31, "Icon", EmptyListIcon);
            builder.AddComponentParameter(32, "Message", L["NoServices"].Value);
            builder.CloseComponent();
            return;
        }

        // Each reload assigns a new list object, so the grid receives a fresh Items reference and
        // re-reads the rows.
        builder.OpenComponent<MudDataGrid<BookableServiceDto>>(33);
        builder.AddComponentParameter(34, "Items", (IEnumerable<BookableServiceDto>)_services);
        builder.AddComponentParameter(35, "Dense", true);
        builder.AddComponentParameter(36, "Striped", true);
        builder.AddComponentParameter(37, "Hover", true);
        builder.AddComponentParameter(38, "Elevation", 2);
        builder.AddComponentParameter(39, "Style", "border-radius: 16px;");
        // The method group becomes a RenderFragment that the grid invokes with its own builder to
        // collect the column definitions.
        builder.AddComponentParameter(40, "Columns", (RenderFragment)BuildColumns);
        builder.CloseComponent();
    }

    /// <summary>
    /// Declares the grid's columns in display order. Property columns derive text and sorting from
    /// an expression, while template columns draw custom cells and sort only where SortBy is given.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PropertyColumn<BookableServiceDto, string>>(41);
        builder.AddComponentParameter(42, "Property", (Expression<Func<BookableServiceDto, string>>)(s => s.Name));
        builder.AddComponentParameter(43, "Title", L["Name"].Value);
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<BookableServiceDto>>(45);
        builder.AddComponentParameter(46, "Title", L["Category"].Value);
        // The column sorts on the raw Category string, even though the cell draws a chip.
        builder.AddComponentParameter(47, "SortBy", (Func<BookableServiceDto, object>)(s => s.Category));
        builder.AddComponentParameter(48, "CellTemplate", (RenderFragment<CellContext<BookableServiceDto>>)(context => cell =>
        {
            // A null, empty or whitespace category leaves the cell blank rather than showing an
            // empty chip.
            if (!string.IsNullOrWhiteSpace(context.Item.Category))
            {
                cell.OpenComponent<MudChip<string>>(49);
                cell.AddComponentParameter(50, "Size", (Size?)Size.Small);
                cell.AddComponentParameter(51, "Color", (Color?)Color.Default);
                cell.AddComponentParameter(52, "Variant", (Variant?)Variant.Outlined);
                cell.AddComponentParameter(53, "ChildContent", (RenderFragment)(b => b.AddContent(54, context.Item.Category)));
                cell.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<BookableServiceDto, string>>(56);
        // The expression builds display text from the integer, so a value of 30 shows as "30 min";
        // the grid sorts by this built string.
        builder.AddComponentParameter(57, "Property", (Expression<Func<BookableServiceDto, string>>)(s => s.BaseDurationMinutes + " min"));
        builder.AddComponentParameter(58, "Title", L["Duration"].Value);
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<BookableServiceDto>>(60);
        builder.AddComponentParameter(61, "Title", L["Price"].Value);
        // The price sorts on the integer cent amount, not on the formatted text shown in the cell.
        builder.AddComponentParameter(62, "SortBy", (Func<BookableServiceDto, object>)(s => s.PriceCents));
        builder.AddComponentParameter(63, "CellTemplate", (RenderFragment<CellContext<BookableServiceDto>>)(context => cell =>
        {
            cell.OpenComponent<MudText>(64);
            cell.AddComponentParameter(65, "Typo", Typo.body2);
            cell.AddComponentParameter(66, "ChildContent", (RenderFragment)(b => b.AddContent(67, FormatAmount(context.Item.PriceCents, context.Item.Currency))));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<BookableServiceDto>>(69);
        builder.AddComponentParameter(70, "Title", L["AddOns"].Value);
        builder.AddComponentParameter(71, "CellTemplate", (RenderFragment<CellContext<BookableServiceDto>>)(context => cell =>
        {
            cell.OpenComponent<MudText>(72);
            cell.AddComponentParameter(73, "Typo", Typo.body2);
            // Shows only how many add-ons the DTO carries; this column has no SortBy, so it does
            // not sort.
            cell.AddComponentParameter(74, "ChildContent", (RenderFragment)(b => b.AddContent(75, context.Item.AddOns.Count)));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<BookableServiceDto>>(77);
        builder.AddComponentParameter(78, "Title", L["Active"].Value);
        builder.AddComponentParameter(79, "CellTemplate", (RenderFragment<CellContext<BookableServiceDto>>)(context => cell =>
        {
            // Active rows get the success-coloured icon and return; all other rows fall through to
            // the default-coloured icon.
            if (context.Item.Active)
            {
                cell.OpenComponent<MudIcon>(80);
                cell.AddComponentParameter(81, "Icon", ActiveIcon);
                cell.AddComponentParameter(82, "Color", Color.Success);
                cell.AddComponentParameter(83, "Size", Size.Small);
                cell.CloseComponent();
                return;
            }
            cell.OpenComponent<MudIcon>(84);
            cell.AddComponentParameter(85, "Icon", InactiveIcon);
            cell.AddComponentParameter(86, "Color", Color.Default);
            cell.AddComponentParameter(87, "Size", Size.Small);
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<BookableServiceDto>>(89);
        // This column has no Title, so its header is empty; its cells come from BuildActions.
        builder.AddComponentParameter(90, "CellTemplate", (RenderFragment<CellContext<BookableServiceDto>>)BuildActions);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the per-row action buttons. Each lambda captures context.Item, so edit, add-ons and
    /// delete act on the row they were drawn in.
    /// </summary>
    private RenderFragment BuildActions(CellContext<BookableServiceDto> context) => cell =>
    {
        cell.OpenElement(91, "div");
        cell.AddAttribute(92, "class", "d-flex gap-1");
        cell.AddAttribute(93, "data-testid", "service-row");

        cell.OpenComponent<MudButton>(94);
        cell.AddComponentParameter(95, "Size", Size.Small);
        cell.AddComponentParameter(96, "Variant", Variant.Outlined);
        cell.AddComponentParameter(97, "StartIcon", EditIcon);
        cell.AddComponentParameter(98, "data-testid", "service-edit");
        cell.AddComponentParameter(99, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditAsync(context.Item)));
        cell.AddComponentParameter(100, "ChildContent", (RenderFragment)(b => b.AddContent(101, CL["Edit"].Value)));
        cell.CloseComponent();

        cell.OpenComponent<MudButton>(103);
        cell.AddComponentParameter(104, "Size", Size.Small);
        cell.AddComponentParameter(105, "Variant", Variant.Outlined);
        cell.AddComponentParameter(106, "StartIcon", AddOnsIcon);
        cell.AddComponentParameter(107, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenAddOnsAsync(context.Item)));
        cell.AddComponentParameter(108, "ChildContent", (RenderFragment)(b => b.AddContent(109, L["AddOns"].Value)));
        cell.CloseComponent();

        cell.OpenComponent<MudIconButton>(111);
        cell.AddComponentParameter(112, "Icon", DeleteIcon);
        cell.AddComponentParameter(113, "Size", Size.Small);
        cell.AddComponentParameter(114, "Color", Color.Error);
        cell.AddComponentParameter(115, "data-testid", "service-delete");
        cell.AddComponentParameter(116, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmDeleteAsync(context.Item)));
        cell.CloseComponent();

        cell.CloseElement();
    };

    /// <summary>
    /// Runs once when the component is first initialised; later refreshes come only from the dialog
    /// handlers.
    /// </summary>
    protected override async Task OnInitializedAsync() => await ReloadAsync();

    /// <summary>
    /// Sets _loading, fetches and swaps in the list, and always clears _loading in finally, so an
    /// exception cannot leave the progress bar showing for good.
    /// </summary>
    private async Task ReloadAsync()
    {
        _loading = true;
        try
        {
            var services = await Api.GetAppointmentServicesAsync(OrgId);
            // The result is materialised into a list so that Count and the grid work on a stable,
            // in-memory copy.
            _services = services.ToList();
            Logger.LogInformation("Services.Config.Load ok org={OrgId} count={Count}", OrgId, _services.Count);
        }
        catch (Exception ex)
        {
            // A failure is logged and reported through a localized error snackbar rather than
            // rethrown, so the component keeps rendering with its previous data.
            Logger.LogWarning(ex, "Services.Config.Load failed org={OrgId}", OrgId);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally { _loading = false; }
    }

    /// <summary>
    /// Only OrgId is passed here, whereas OpenEditAsync also passes the Service, which is the only
    /// difference between the two calls to the same dialog type.
    /// </summary>
    private async Task OpenCreateAsync()
    {
        var parameters = new DialogParameters<Dialogs.ServiceEditDialog> { { x => x.OrgId, OrgId } };
        var dialog = await DialogService.ShowAsync<Dialogs.ServiceEditDialog>(L["NewService"], parameters);
        // Awaiting Result suspends this handler until the dialog closes.
        var result = await dialog.Result;
        // Any close that is not a cancel triggers a full reload; the dialog's Data is not
        // inspected.
        if (result is not null && !result.Canceled)
        {
            Logger.LogInformation("Services.Config.Create ok org={OrgId}", OrgId);
            await ReloadAsync();
        }
    }

    private async Task OpenEditAsync(BookableServiceDto service)
    {
        var parameters = new DialogParameters<Dialogs.ServiceEditDialog>
        {
            { x => x.OrgId, OrgId },
            { x => x.Service, service }
        };
        // The dialog receives the same DTO instance that the grid row holds, not a copy made here.
        var dialog = await DialogService.ShowAsync<Dialogs.ServiceEditDialog>(L["EditService"], parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
        {
            Logger.LogInformation("Services.Config.Edit ok org={OrgId} id={Id}", OrgId, service.Id);
            await ReloadAsync();
        }
    }

    private async Task OpenAddOnsAsync(BookableServiceDto service)
    {
        var parameters = new DialogParameters<Dialogs.ServiceAddOnsDialog>
        {
            { x => x.OrgId, OrgId },
            { x => x.Service, service }
        };
        var dialog = await DialogService.ShowAsync<Dialogs.ServiceAddOnsDialog>(L["AddOns"], parameters);
        var result = await dialog.Result;
        // Unlike create and edit, a reload happens only when the dialog returns Data as a boolean
        // true, so closing add-ons with nothing changed costs no refetch.
        if (result is not null && !result.Canceled && result.Data is bool changed && changed)
        {
            Logger.LogInformation("Services.Config.AddOns ok org={OrgId} id={Id}", OrgId, service.Id);
            await ReloadAsync();
        }
    }

    private async Task ConfirmDeleteAsync(BookableServiceDto service)
    {
        // The localized body is used as a composite format string with the service name as
        // argument {0}.
        var parameters = new DialogParameters
        {
            ["Message"] = string.Format(L["DeleteConfirmBody"].Value, service.Name),
            ["ConfirmText"] = CL["ConfirmDelete"].Value
        };
        var dialog = await DialogService.ShowAsync<Dialogs.ConfirmDialog>(L["DeleteConfirmTitle"], parameters);
        var result = await dialog.Result;
        // A cancelled or dismissed confirmation returns before any API call is made.
        if (result is null || result.Canceled) return;

        // The success snackbar and reload run only after the delete call returns without throwing.
        await Api.DeleteAppointmentServiceAsync(OrgId, service.Id);
        Snackbar.Add(CL["Deleted"], Severity.Success);
        await ReloadAsync();
    }

    /// <summary>
    /// Divides by 100 as a decimal, so the amount is exact, and formats it with two decimals in the
    /// current culture. For example, 12345 cents in "EUR" becomes "€123.45" under an en-US culture,
    /// and 500 in "CHF" becomes "CHF 5.00".
    /// </summary>
    private static string FormatAmount(long cents, string currency)
    {
        // Only three codes map to a symbol; any other code, including an empty one, is used as the
        // prefix followed by a space.
        var symbol = currency switch { "EUR" => "€", "USD" => "$", "GBP" => "£", _ => currency + " " };
        return $"{symbol}{cents / 100m:N2}";
    }
}
