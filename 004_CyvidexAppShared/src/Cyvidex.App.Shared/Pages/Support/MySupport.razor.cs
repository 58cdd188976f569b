/*
 * Lists the signed-in user's support tickets on a Blazor page at /support, with the render tree
 * built by hand instead of from markup. On initialization the ticket list is fetched from the API
 * client. BuildContent then reads the shared _loading and _tickets fields to show a progress bar,
 * an empty-state card or a data grid. Clicking a row navigates to that ticket's page. The header
 * button opens a wizard dialog and reloads the list only when the dialog closes without being
 * canceled.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.Shared.Dtos;
using Cyvidex.Domain.Enums;
using SupportResources = Cyvidex.App.Shared.Resources.Pages.Support.MySupport;

namespace Cyvidex.App.Shared.Pages.Support;

[Route("/support")]
public class MySupport : ComponentBase
{
    /// <summary>
    /// SVG path markup, passed as the StartIcon of the new-request button.
    /// </summary>
    private const string AddIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";

    /// <summary>
    /// SVG path markup, passed as the Icon of the EmptyState shown when there are no tickets.
    /// </summary>
    private const string EmptyIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\" opacity=\".1\"/><path d=\"M12 1c-4.97 0-9 4.03-9 9v7c0 1.66 1.34 3 3 3h3v-8H5v-2c0-3.87 3.13-7 7-7s7 3.13 7 7v2h-4v8h4v1h-7v2h6c1.66 0 3-1.34 3-3V10c0-4.97-4.03-9-9-9z\"/>";

    [Inject] private IStringLocalizer<Common>              CL      { get; set; } = default!;
    [Inject] private IStringLocalizer<SupportResources>     L       { get; set; } = default!;
    [Inject] private NavigationManager                      Nav     { get; set; } = default!;
    [Inject] private IDialogService                         Dialogs { get; set; } = default!;
    [Inject] private ICyvidexApiClient                      Api     { get; set; } = default!;

    /// <summary>
    /// LoadAsync replaces this list as a whole, and the grid receives this same list reference as
    /// its Items.
    /// </summary>
    private List<SupportTicketDto> _tickets = [];
    /// <summary>
    /// Starts true so that the first render, which happens before the awaited API call finishes,
    /// shows the progress bar rather than the empty-state message.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals, unique across this method and its nested fragments,
        // so the renderer's diff can match each node between renders.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            // The browser title becomes the app title, a dash, then this page's title.
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, L["Title"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(5);
        builder.AddComponentParameter(6, "Title", L["Title"].Value);
        builder.AddComponentParameter(7, "Subtitle", L["Subtitle"].Value);
        builder.AddAttribute(8, "Actions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(9);
            actions.AddComponentParameter(10, "Variant", Variant.Filled);
            actions.AddComponentParameter(11, "Color", Color.Primary);
            actions.AddComponentParameter(12, "StartIcon", AddIcon);
            // Created with this component as the receiver, so the page re-renders around the
            // handler's awaits, including after a reload.
            actions.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenWizardAsync));
            actions.AddAttribute(14, "data-testid", "my-support-new");
            actions.AddAttribute(15, "ChildContent", (RenderFragment)(label => label.AddContent(16, L["NewRequest"].Value)));
            actions.CloseComponent();
        }));
        // BuildContent is passed as a method group, so it reads _loading and _tickets each time
        // PageShell renders its content, not when this line runs.
        builder.AddAttribute(17, "ChildContent", (RenderFragment)BuildContent);
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        // The three branches are exclusive: loading, then loaded but empty, then the grid.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(20);
            builder.AddComponentParameter(21, "Indeterminate", true);
            builder.AddComponentParameter(22, "Color", Color.Primary);
            builder.AddComponentParameter(23, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        if (_tickets.Count == 0)
        {
            builder.OpenComponent<MudPaper>(24);
            builder.AddComponentParameter(25, "Class", "x-glass pa-5 mb-4");
            builder.AddComponentParameter(26, "Elevation", 0);
            builder.AddComponentParameter(27, "Style", "border-radius: 20px;");
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<EmptyState>(29);
                paper.AddComponentParameter(30, "Icon", EmptyIcon);
                paper.AddComponentParameter(31, "Message", L["Empty"].Value);
                paper.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudDataGrid<SupportTicketDto>>(32);
        builder.AddComponentParameter(33, "Items", (IEnumerable<SupportTicketDto>)_tickets);
        builder.AddComponentParameter(34, "Dense", true);
        builder.AddComponentParameter(35, "Striped", true);
        builder.AddComponentParameter(36, "Hover", true);
        builder.AddComponentParameter(37, "Elevation", 2);
        builder.AddComponentParameter(38, "Style", "border-radius: 16px;");
        builder.AddComponentParameter(39, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<SupportTicketDto>>(this, OnRowClick));
        builder.AddAttribute(40, "data-testid", "my-support-grid");
        builder.AddAttribute(41, "Columns", (RenderFragment)BuildColumns);
        builder.CloseComponent();
    }

    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PropertyColumn<SupportTicketDto, int>>(50);
        // Property supplies the column's value, while the CellTemplate below controls display; a
        // TicketNumber of 42 is rendered as "#42" through two separate AddContent calls.
        builder.AddComponentParameter(51, "Property", (Expression<Func<SupportTicketDto, int>>)(t => t.TicketNumber));
        builder.AddComponentParameter(52, "Title", L["Ticket"].Value);
        builder.AddComponentParameter(53, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.AddContent(54, "#");
            cell.AddContent(55, context.Item.TicketNumber);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SupportTicketDto, string>>(56);
        builder.AddComponentParameter(57, "Property", (Expression<Func<SupportTicketDto, string>>)(t => t.Subject));
        builder.AddComponentParameter(58, "Title", L["Subject"].Value);
        builder.AddComponentParameter(59, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.OpenElement(60, "span");
            // Each subject cell carries the same test id, so a test can count rows by querying it.
            cell.AddAttribute(61, "data-testid", "support-ticket-row");
            cell.AddContent(62, context.Item.Subject);
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<SupportTicketDto>>(63);
        builder.AddComponentParameter(64, "Title", L["Status"].Value);
        builder.AddComponentParameter(65, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.OpenComponent<MudChip<string>>(66);
            cell.AddComponentParameter(67, "Size", (Size?)Size.Small);
            // StatusColor and StatusLabel, defined below, turn the ticket's status into the chip's
            // color and text.
            cell.AddComponentParameter(68, "Color", (Color?)StatusColor(context.Item.Status));
            cell.AddComponentParameter(69, "Variant", (Variant?)Variant.Filled);
            cell.AddAttribute(70, "ChildContent", (RenderFragment)(chip => chip.AddContent(71, StatusLabel(context.Item.Status))));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SupportTicketDto, string>>(72);
        // The column value is the formatted text, not the timestamp, so any sorting or filtering
        // on this column works on that text. The date is converted to the running process's local
        // time zone, and the month abbreviation follows the current culture.
        builder.AddComponentParameter(73, "Property", (Expression<Func<SupportTicketDto, string>>)(t => t.UpdatedAt.ToLocalTime().ToString("MMM d, yyyy")));
        builder.AddComponentParameter(74, "Title", L["Updated"].Value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs once per component instance. Because Blazor renders while this task is pending, the
    /// _loading flag is what the user sees during the fetch.
    /// </summary>
    protected override async Task OnInitializedAsync()
        => await LoadAsync();

    private async Task LoadAsync()
    {
        // An exception from the API call propagates out, leaving this flag true and the previous
        // list in place.
        _loading = true;
        var list = await Api.GetMySupportTicketsAsync();
        // The fetched sequence is materialized into a new List, so _tickets.Count and the grid see
        // a fixed snapshot.
        _tickets = list.ToList();
        _loading = false;
    }

    /// <summary>
    /// The row's Id is passed to AppRoutes.Support.Ticket to build the detail URL.
    /// </summary>
    private void OnRowClick(DataGridRowClickEventArgs<SupportTicketDto> args)
        => Nav.NavigateTo(AppRoutes.Support.Ticket(args.Item.Id));

    private async Task OpenWizardAsync()
    {
        var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.Large, FullWidth = true };
        // The dialog title uses the same localized text as the button that opens it.
        var dialog = await Dialogs.ShowAsync<SupportTicketWizard>(L["NewRequest"], options);
        // This await completes only when the wizard dialog closes.
        var result = await dialog.Result;
        // The property pattern requires a non-null result that was not canceled, so a closed or
        // dismissed wizard leaves the list untouched without a refetch.
        if (result is { Canceled: false })
            await LoadAsync();
    }

    /// <summary>
    /// Statuses not listed fall back to the enum member's name, or to its number if it has no name,
    /// so the chip is never blank for a defined value.
    /// </summary>
    private string StatusLabel(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open        => L["StatusOpen"],
        SupportTicketStatus.InProgress  => L["StatusInProgress"],
        SupportTicketStatus.Resolved    => L["StatusResolved"],
        SupportTicketStatus.Closed      => L["StatusClosed"],
        SupportTicketStatus.WaitingForCustomer => L["StatusWaiting"],
        _ => status.ToString()
    };

    /// <summary>
    /// Static because it needs no localizer. Closed and any unlisted status share the Default
    /// color.
    /// </summary>
    private static Color StatusColor(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open        => Color.Warning,
        SupportTicketStatus.InProgress  => Color.Info,
        SupportTicketStatus.Resolved    => Color.Success,
        SupportTicketStatus.Closed      => Color.Default,
        SupportTicketStatus.WaitingForCustomer => Color.Primary,
        _ => Color.Default
    };
}
