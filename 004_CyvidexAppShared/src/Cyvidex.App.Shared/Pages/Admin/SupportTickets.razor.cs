/*
 * Renders an admin page that lists support tickets for the active gym in a data grid, with status
 * filter chips, a loading bar, an empty state, and dialogs for creating tickets.
 * OnInitializedAsync builds the localized filter list, subscribes to the active gym's Changed
 * event and does the first load. LoadAsync is the only method that calls the API for tickets, and
 * it runs again after a chip click, a gym change or a completed creation dialog. BuildRenderTree
 * reads _activeStatus, _tickets and _loading on every render, and Dispose removes the event
 * subscription that initialization added.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using CommonR = Cyvidex.App.Shared.Resources.Common;
using LocalR = Cyvidex.App.Shared.Resources.Pages.Admin.SupportTickets;

namespace Cyvidex.App.Shared.Pages.Admin;

/// <summary>
/// The route attribute makes this component a routable page at that path.
/// </summary>
[Route("/admin/support-tickets")]
public class SupportTickets : ComponentBase, IDisposable
{
    /// <summary>
    /// These constants hold raw SVG inner markup, not icon names, and are passed to the icon
    /// parameters of the button, empty state, escalation chip and floating action button below.
    /// </summary>
    private const string SupportAgentIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M21,12.22C21,6.73,16.74,3,12,3c-4.69,0-9,3.65-9,9.28C2.4,12.62,2,13.26,2,14v2c0,1.1,0.9,2,2,2h1v-6.1 c0-3.87,3.13-7,7-7s7,3.13,7,7V19h-8v2h8c1.1,0,2-0.9,2-2v-1.22c0.59-0.31,1-0.92,1-1.64v-2.3C22,13.14,21.59,12.53,21,12.22z\"/><circle cx=\"9\" cy=\"13\" r=\"1\"/><circle cx=\"15\" cy=\"13\" r=\"1\"/><path d=\"M18,11.03C17.52,8.18,15.04,6,12.05,6c-3.03,0-6.29,2.51-6.03,6.45c2.47-1.01,4.33-3.21,4.86-5.89 C12.19,9.19,14.88,11,18,11.03z\"/></g></g>";
    private const string HeadsetIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\" opacity=\".1\"/><path d=\"M12 1c-4.97 0-9 4.03-9 9v7c0 1.66 1.34 3 3 3h3v-8H5v-2c0-3.87 3.13-7 7-7s7 3.13 7 7v2h-4v8h4v1h-7v2h6c1.66 0 3-1.34 3-3V10c0-4.97-4.03-9-9-9z\"/>";
    private const string ArrowUpIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 12l1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";

    [Inject] private IStringLocalizer<CommonR> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<LocalR> L { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService Dialogs { get; set; } = null!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Replaced wholesale on each load and handed to the grid as its Items.
    /// </summary>
    private List<SupportTicketDto> _tickets = new();
    /// <summary>
    /// Starts true, so the first render shows the progress bar before the initial fetch completes.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Null means no status filter, which is also the Status value of the "All" chip, so that chip
    /// is highlighted by default.
    /// </summary>
    private string? _activeStatus;
    /// <summary>
    /// Pairs the status string keys that LoadAsync understands with their localized chip labels. It
    /// is filled in OnInitializedAsync, where the injected localizers are available.
    /// </summary>
    private List<(string? Status, string Label)> _statusFilters = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The whole page is passed as ChildContent of AdminGuard. The sequence numbers are literal
        // constants tied to source positions, which the Blazor diff uses to match frames between
        // renders, so new frames need their own numbers within the same builder.
        builder.OpenComponent<AdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(page =>
        {
            page.OpenElement(2, "div");
            page.AddAttribute(3, "class", "x-hero-gradient x-elevated pa-5 mb-6");
            page.AddAttribute(4, "style", "border-radius: 16px;");
            page.OpenElement(5, "div");
            page.AddAttribute(6, "class", "d-flex align-center justify-space-between flex-wrap gap-2");
            page.OpenElement(7, "div");

            page.OpenComponent<MudText>(8);
            page.AddComponentParameter(9, "Typo", Typo.h5);
            page.AddComponentParameter(10, "Style", "color: #fff; font-weight: 700;");
            page.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, CL["SupportTickets"].Value)));
            page.CloseComponent();

            page.OpenComponent<MudText>(13);
            page.AddComponentParameter(14, "Typo", Typo.body2);
            page.AddComponentParameter(15, "Style", "color: rgba(255,255,255,0.75);");
            page.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, L["SupportTicketsSubtitle"].Value)));
            page.CloseComponent();

            page.CloseElement();

            page.OpenComponent<MudButton>(18);
            page.AddComponentParameter(19, "Variant", Variant.Filled);
            page.AddComponentParameter(20, "Color", Color.Surface);
            page.AddComponentParameter(21, "StartIcon", SupportAgentIcon);
            page.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ContactPlatformAsync));
            page.AddComponentParameter(23, "data-testid", "admin-contact-platform");
            page.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddContent(25, L["ContactPlatform"].Value)));
            page.CloseComponent();

            page.CloseElement();
            page.CloseElement();

            page.OpenElement(26, "div");
            page.AddAttribute(27, "class", "d-flex gap-2 flex-wrap mb-4");
            // Every chip reuses sequence 28, which is the normal pattern for loops. The foreach
            // variable is fresh on each iteration, so each chip's OnClick lambda passes its own
            // status to SetStatus.
            foreach (var filter in _statusFilters)
            {
                // This is a nullable string comparison: a null _activeStatus matches only the
                // "All" entry, and "Resolved" matches only the Resolved chip.
                var isActive = _activeStatus == filter.Status;
                page.OpenComponent<MudChip<string>>(28);
                page.AddComponentParameter(29, "Color", isActive ? Color.Primary : Color.Default);
                page.AddComponentParameter(30, "Variant", isActive ? Variant.Filled : Variant.Outlined);
                page.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetStatus(filter.Status)));
                page.AddAttribute(32, "ChildContent", (RenderFragment)(text => text.AddContent(33, filter.Label)));
                page.CloseComponent();
            }
            page.CloseElement();

            if (_loading)
            {
                page.OpenComponent<MudProgressLinear>(34);
                page.AddComponentParameter(35, "Indeterminate", true);
                page.AddComponentParameter(36, "Color", Color.Primary);
                page.AddComponentParameter(37, "Class", "mb-4");
                page.CloseComponent();
            }

            // While loading, the progress bar shows together with the grid, even if the grid is
            // empty. The empty state appears only when a finished load returned zero tickets. For
            // example, the first render (loading, no tickets) shows the bar and an empty grid;
            // after a fetch of zero items, only EmptyState shows.
            if (_tickets.Count == 0 && !_loading)
            {
                page.OpenComponent<EmptyState>(38);
                page.AddComponentParameter(39, "Icon", HeadsetIcon);
                page.AddComponentParameter(40, "Message", CL["NoTicketsYet"].Value);
                page.CloseComponent();
            }
            else
            {
                page.OpenComponent<MudDataGrid<SupportTicketDto>>(41);
                // The cast makes the parameter value match the grid's IEnumerable Items type.
                page.AddComponentParameter(42, "Items", (IEnumerable<SupportTicketDto>)_tickets);
                page.AddComponentParameter(43, "Dense", true);
                page.AddComponentParameter(44, "Striped", true);
                page.AddComponentParameter(45, "Hover", true);
                page.AddComponentParameter(46, "Elevation", 2);
                page.AddComponentParameter(47, "Style", "border-radius: 16px;");
                // A click anywhere on a row goes through OnRowClick to that ticket's detail route.
                page.AddComponentParameter(48, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<SupportTicketDto>>(this, OnRowClick));
                page.AddComponentParameter(49, "data-testid", "admin-tickets-grid");
                // BuildColumns returns a fragment, so column definitions are rebuilt on each
                // render with the current localized titles.
                page.AddAttribute(50, "Columns", BuildColumns());
                page.CloseComponent();
            }

            page.OpenComponent<MudFab>(51);
            page.AddComponentParameter(52, "Color", Color.Primary);
            page.AddComponentParameter(53, "StartIcon", AddIcon);
            page.AddComponentParameter(54, "Style", "position: fixed; bottom: 24px; right: 24px; z-index: 100;");
            page.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateDialogAsync));
            page.AddComponentParameter(56, "Label", L["NewRequest"].Value);
            page.AddComponentParameter(57, "data-testid", "admin-tickets-new");
            page.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private RenderFragment BuildColumns() => columns =>
    {
        columns.OpenComponent<TemplateColumn<SupportTicketDto>>(0);
        columns.AddComponentParameter(1, "Title", "#");
        // Each template column's CellTemplate takes the row's CellContext and returns the markup
        // for that cell. Here the cell shows "#" followed by the ticket number, so a TicketNumber
        // of 42 renders as "#42".
        columns.AddComponentParameter(2, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.OpenComponent<MudText>(3);
            cell.AddComponentParameter(4, "Typo", Typo.body2);
            cell.AddAttribute(5, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(6, "#");
                text.AddContent(7, context.Item.TicketNumber);
            }));
            cell.CloseComponent();
        }));
        columns.CloseComponent();

        columns.OpenComponent<TemplateColumn<SupportTicketDto>>(8);
        columns.AddComponentParameter(9, "Title", CL["Subject"].Value);
        columns.AddComponentParameter(10, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.OpenElement(11, "div");
            cell.AddAttribute(12, "class", "d-flex align-center gap-2");
            cell.OpenComponent<MudText>(13);
            cell.AddComponentParameter(14, "Typo", Typo.body2);
            cell.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, context.Item.Subject)));
            cell.CloseComponent();
            // Escalated tickets get an extra small red chip beside the subject. Other tickets show
            // the subject alone.
            if (context.Item.IsEscalated)
            {
                cell.OpenComponent<MudChip<string>>(17);
                cell.AddComponentParameter(18, "Size", Size.Small);
                cell.AddComponentParameter(19, "Color", Color.Error);
                cell.AddComponentParameter(20, "Variant", Variant.Filled);
                cell.AddComponentParameter(21, "Icon", ArrowUpIcon);
                cell.AddAttribute(22, "ChildContent", (RenderFragment)(text => text.AddContent(23, L["Escalated"].Value)));
                cell.CloseComponent();
            }
            cell.CloseElement();
        }));
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<SupportTicketDto, string>>(24);
        // A PropertyColumn binds through an expression rather than a template, so the requester
        // name is shown as plain text.
        columns.AddComponentParameter(25, "Property", (Expression<Func<SupportTicketDto, string>>)(t => t.RequesterName));
        columns.AddComponentParameter(26, "Title", CL["Requester"].Value);
        columns.CloseComponent();

        columns.OpenComponent<TemplateColumn<SupportTicketDto>>(27);
        columns.AddComponentParameter(28, "Title", CL["Status"].Value);
        columns.AddComponentParameter(29, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.OpenComponent<MudChip<string>>(30);
            cell.AddComponentParameter(31, "Size", Size.Small);
            // Color and label come from StatusColor and StatusLabel, so one status always looks
            // the same in every row.
            cell.AddComponentParameter(32, "Color", StatusColor(context.Item.Status));
            cell.AddComponentParameter(33, "Variant", Variant.Filled);
            cell.AddAttribute(34, "ChildContent", (RenderFragment)(text => text.AddContent(35, StatusLabel(context.Item.Status))));
            cell.CloseComponent();
        }));
        columns.CloseComponent();

        columns.OpenComponent<TemplateColumn<SupportTicketDto>>(36);
        columns.AddComponentParameter(37, "Title", CL["Priority"].Value);
        columns.AddComponentParameter(38, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.OpenComponent<MudChip<string>>(39);
            cell.AddComponentParameter(40, "Size", Size.Small);
            cell.AddComponentParameter(41, "Color", PriorityColor(context.Item.Priority));
            cell.AddComponentParameter(42, "Variant", Variant.Outlined);
            // The priority text is the enum member name, not a localized string. Only its color is
            // mapped, through PriorityColor.
            cell.AddAttribute(43, "ChildContent", (RenderFragment)(text => text.AddContent(44, context.Item.Priority.ToString())));
            cell.CloseComponent();
        }));
        columns.CloseComponent();

        columns.OpenComponent<PropertyColumn<SupportTicketDto, string>>(45);
        // The creation time is converted to the local time of the process rendering the page. It
        // is then formatted as abbreviated month, day without a leading zero, and four-digit year,
        // so the column's value is that string.
        columns.AddComponentParameter(46, "Property", (Expression<Func<SupportTicketDto, string>>)(t => t.CreatedAt.ToLocalTime().ToString("MMM d, yyyy")));
        columns.AddComponentParameter(47, "Title", CL["Created"].Value);
        columns.CloseComponent();
    };

    protected override async Task OnInitializedAsync()
    {
        // These Status strings must exactly match the cases in LoadAsync's switch. A key with no
        // matching case falls through to null and loads unfiltered.
        _statusFilters = new List<(string? Status, string Label)>
        {
            (null, CL["FilterAll"].Value),
            ("Open", L["Open"].Value),
            ("InProgress", L["InProgress"].Value),
            ("WaitingForCustomer", L["WaitingForCustomer"].Value),
            ("Resolved", L["Resolved"].Value),
            ("Closed", L["Closed"].Value),
        };

        // Subscribing before the first load means later gym switches refresh the list. Dispose
        // undoes this subscription.
        ActiveGym.Changed += OnActiveGymChanged;
        await LoadAsync();
    }

    /// <summary>
    /// This handler runs from the gym state's event rather than from a UI event, so Blazor does not
    /// render on its own afterward. After reloading, StateHasChanged is passed through InvokeAsync
    /// so it runs on the component's renderer context.
    /// </summary>
    private async void OnActiveGymChanged()
    {
        await LoadAsync();
        await InvokeAsync(StateHasChanged);
    }

    private async Task SetStatus(string? status)
    {
        // The new filter is stored before loading, so both the highlighted chip and the fetch use
        // it. The event callback renders again once this task completes.
        _activeStatus = status;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Setting this first means the render triggered at LoadAsync's first await shows the
        // progress bar during the fetch.
        _loading = true;
        // This switch maps the stored string key back to the enum. For example,
        // "WaitingForCustomer" becomes SupportTicketStatus.WaitingForCustomer, while null (the
        // "All" chip) becomes null, which requests tickets of every status.
        SupportTicketStatus? statusFilter = _activeStatus switch
        {
            "Open" => SupportTicketStatus.Open,
            "InProgress" => SupportTicketStatus.InProgress,
            "WaitingForCustomer" => SupportTicketStatus.WaitingForCustomer,
            "Resolved" => SupportTicketStatus.Resolved,
            "Closed" => SupportTicketStatus.Closed,
            _ => null
        };

        // When no gym is active, Guid.Empty is sent as the gym id instead of skipping the call.
        var response = await Api.GetOrgSupportTicketsAsync(ActiveGym.ActiveGymId ?? Guid.Empty, statusFilter);
        // The response is copied into a new list that replaces the old one, so the grid sees a
        // fresh Items reference.
        _tickets = response.ToList();
        _loading = false;
    }

    private void OnRowClick(DataGridRowClickEventArgs<SupportTicketDto> args)
    {
        // The route segment is the ticket's Id, not the TicketNumber shown in the first column.
        Nav.NavigateTo($"/admin/support-tickets/{args.Item.Id}");
    }

    private async Task OpenCreateDialogAsync()
    {
        // The dialog title is the same localized "NewRequest" text that the floating button shows
        // as its label.
        var dialog = await Dialogs.ShowAsync<SupportTicketWizard>(L["NewRequest"].Value);
        var result = await dialog.Result;

        // A null result or a canceled dialog does nothing. Only a completed wizard shows the
        // success snackbar and reloads, keeping the current status filter.
        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Created"], Severity.Success);
            await LoadAsync();
            StateHasChanged();
        }
    }

    private async Task ContactPlatformAsync()
    {
        // ForcedTarget is set to SupportTicketHandler.Platform. This is the only difference from
        // OpenCreateDialogAsync, apart from the dialog title.
        var parameters = new DialogParameters<SupportTicketWizard>
        {
            { x => x.ForcedTarget, SupportTicketHandler.Platform }
        };
        var dialog = await Dialogs.ShowAsync<SupportTicketWizard>(L["ContactPlatform"].Value, parameters);
        var result = await dialog.Result;

        // The outcome is handled the same way as the general creation dialog: reload and render
        // only when the wizard was not canceled.
        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Created"], Severity.Success);
            await LoadAsync();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Returns the same localized strings used for the filter chips. Any enum value without a case
    /// falls back to its member name.
    /// </summary>
    private string StatusLabel(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => L["Open"],
        SupportTicketStatus.InProgress => L["InProgress"],
        SupportTicketStatus.WaitingForCustomer => L["WaitingForCustomer"],
        SupportTicketStatus.Resolved => L["Resolved"],
        SupportTicketStatus.Closed => L["Closed"],
        _ => status.ToString()
    };

    /// <summary>
    /// Closed and any unlisted status share the default color, so they cannot be told apart by
    /// color alone.
    /// </summary>
    private static Color StatusColor(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => Color.Warning,
        SupportTicketStatus.InProgress => Color.Info,
        SupportTicketStatus.WaitingForCustomer => Color.Primary,
        SupportTicketStatus.Resolved => Color.Success,
        SupportTicketStatus.Closed => Color.Default,
        _ => Color.Default
    };

    /// <summary>
    /// Only Urgent, High and Normal get distinct colors. Every other priority value, whatever the
    /// enum defines, renders with Color.Default.
    /// </summary>
    private static Color PriorityColor(SupportTicketPriority priority) => priority switch
    {
        SupportTicketPriority.Urgent => Color.Error,
        SupportTicketPriority.High => Color.Warning,
        SupportTicketPriority.Normal => Color.Primary,
        _ => Color.Default
    };

    /// <summary>
    /// Removing the handler stops the gym state from keeping a reference to this component and
    /// stops reloads after the page is gone.
    /// </summary>
    public void Dispose()
    {
        ActiveGym.Changed -= OnActiveGymChanged;
    }
}
