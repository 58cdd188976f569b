/*
 * Renders a gym admin page that lists the active gym's support tickets. It reloads them through
 * the API client when a status chip is picked, when the active gym changes, or when a ticket is
 * created from the wizard dialog. The render tree is built by hand: a guard and page shell wrap a
 * chip row, a progress bar, then either an empty-state panel or a data grid, and a floating
 * button. Every reload goes through LoadAsync, which reads _activeStatus and the active gym id and
 * then replaces _tickets. The render code only reads _tickets, _loading and _activeStatus, and
 * Dispose detaches the gym-change handler that OnInitializedAsync attaches.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using SupportTicketsResources = Cyvidex.App.Shared.Resources.Pages.Gym.SupportTickets;

namespace Cyvidex.App.Shared.Pages.Gym;

// Admin support tickets dashboard: status-filter chips over a grid of the
// active gym's tickets. Rows open the ticket detail page.
[Route("/gym/support-tickets")]
public class SupportTickets : ComponentBase, IDisposable
{
    /// <summary>
    /// Raw SVG inner markup (path and shape elements) handed to the icon parameters of the
    /// MudBlazor components below, in place of a named icon constant.
    /// </summary>
    private const string ContactPlatformIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M21,12.22C21,6.73,16.74,3,12,3c-4.69,0-9,3.65-9,9.28C2.4,12.62,2,13.26,2,14v2c0,1.1,0.9,2,2,2h1v-6.1 c0-3.87,3.13-7,7-7s7,3.13,7,7V19h-8v2h8c1.1,0,2-0.9,2-2v-1.22c0.59-0.31,1-0.92,1-1.64v-2.3C22,13.14,21.59,12.53,21,12.22z\"/><circle cx=\"9\" cy=\"13\" r=\"1\"/><circle cx=\"15\" cy=\"13\" r=\"1\"/><path d=\"M18,11.03C17.52,8.18,15.04,6,12.05,6c-3.03,0-6.29,2.51-6.03,6.45c2.47-1.01,4.33-3.21,4.86-5.89 C12.19,9.19,14.88,11,18,11.03z\"/></g></g>";
    private const string EmptyStateIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\" opacity=\".1\"/><path d=\"M12 1c-4.97 0-9 4.03-9 9v7c0 1.66 1.34 3 3 3h3v-8H5v-2c0-3.87 3.13-7 7-7s7 3.13 7 7v2h-4v8h4v1h-7v2h6c1.66 0 3-1.34 3-3V10c0-4.97-4.03-9-9-9z\"/>";
    private const string EscalatedIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 12l1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8z\"/>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";

    [Inject] private ILogger<SupportTickets> Logger { get; set; } = default!;
    /// <summary>
    /// CL reads strings from the Common resource type and L from this page's own resource type;
    /// both are indexed by key throughout the render code.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SupportTicketsResources> L { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService Dialogs { get; set; } = default!;
    /// <summary>
    /// ActiveGym supplies both the gym id used for every fetch and the Changed event that triggers
    /// a reload.
    /// </summary>
    [Inject] private IActiveGymState ActiveGym { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Replaced as a whole by each successful load and never changed in place; the grid receives
    /// this list as its Items.
    /// </summary>
    private List<SupportTicketDto> _tickets = new();
    /// <summary>
    /// Starts true so the render shown while the initial fetch is pending displays the progress bar
    /// instead of the empty-state panel.
    /// </summary>
    private bool _loading = true;
    private string? _activeStatus; // null = "All"

    /// <summary>
    /// Pairs of enum member name (null for no filter) and localized chip text, built once in
    /// OnInitializedAsync; the Value is what SetStatus stores in _activeStatus.
    /// </summary>
    private List<(string? Value, string Label)> _statusFilters = new();
    /// <summary>
    /// Set by Dispose and checked by the gym-change handler after its load, because nothing awaits
    /// that handler.
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// Sequence numbers are fixed literals tied to source position so the renderer can diff
    /// successive trees. Reusing 17 to 22 for every chip in the loop is the normal pattern for
    /// repeated content, so new elements need their own unused literals.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GymGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            guard.AddComponentParameter(3, "Title", (string)CL["SupportTickets"]);
            guard.AddComponentParameter(4, "Subtitle", (string)L["SupportTicketsSubtitle"]);
            guard.AddAttribute(5, "Actions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(6);
                actions.AddComponentParameter(7, "Variant", Variant.Filled);
                actions.AddComponentParameter(8, "Color", Color.Primary);
                actions.AddComponentParameter(9, "StartIcon", ContactPlatformIcon);
                actions.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ContactPlatformAsync));
                actions.AddComponentParameter(11, "data-testid", "admin-contact-platform");
                actions.AddAttribute(12, "ChildContent", (RenderFragment)(label =>
                {
                    label.AddContent(13, (string)L["ContactPlatform"]);
                }));
                actions.CloseComponent();
            }));
            guard.AddAttribute(14, "ChildContent", (RenderFragment)(body =>
            {
                body.OpenElement(15, "div");
                body.AddAttribute(16, "class", "d-flex gap-2 flex-wrap mb-4");
                foreach (var filter in _statusFilters)
                {
                    body.OpenComponent<MudChip<string>>(17);
                    // A chip is highlighted when its Value equals _activeStatus; the All chip's
                    // null Value matches the initial null, so All starts selected.
                    body.AddComponentParameter(18, "Color", (Color?)(_activeStatus == filter.Value ? Color.Primary : Color.Default));
                    body.AddComponentParameter(19, "Variant", (Variant?)(_activeStatus == filter.Value ? Variant.Filled : Variant.Outlined));
                    // The lambda captures the per-iteration foreach variable, so each chip passes
                    // its own Value. Because the callback targets this component, Blazor
                    // re-renders once at SetStatus's first await, which shows the progress bar,
                    // and again when it completes.
                    body.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => SetStatus(filter.Value))));
                    body.AddAttribute(21, "ChildContent", (RenderFragment)(chip =>
                    {
                        chip.AddContent(22, filter.Label);
                    }));
                    body.CloseComponent();
                }
                body.CloseElement();

                // During a reload the bar sits above the grid, which keeps showing the previous
                // tickets until LoadAsync swaps the list.
                if (_loading)
                {
                    body.OpenComponent<MudProgressLinear>(23);
                    body.AddComponentParameter(24, "Indeterminate", true);
                    body.AddComponentParameter(25, "Color", Color.Primary);
                    body.AddComponentParameter(26, "Class", "mb-4");
                    body.CloseComponent();
                }

                // The empty state appears only after a finished load returns nothing; while
                // loading with no tickets, the else branch renders an empty grid under the
                // progress bar.
                if (_tickets.Count == 0 && !_loading)
                {
                    body.OpenComponent<EmptyState>(27);
                    body.AddComponentParameter(28, "Icon", EmptyStateIcon);
                    body.AddComponentParameter(29, "Message", CL["NoTicketsYet"].Value);
                    body.CloseComponent();
                }
                else
                {
                    body.OpenComponent<MudDataGrid<SupportTicketDto>>(30);
                    body.AddComponentParameter(31, "Items", (IEnumerable<SupportTicketDto>)_tickets);
                    body.AddComponentParameter(32, "Dense", true);
                    body.AddComponentParameter(33, "Striped", true);
                    body.AddComponentParameter(34, "Hover", true);
                    body.AddComponentParameter(35, "Elevation", 2);
                    body.AddComponentParameter(36, "Style", "border-radius: 16px;");
                    body.AddComponentParameter(37, "RowClick", EventCallback.Factory.Create<DataGridRowClickEventArgs<SupportTicketDto>>(this, OnRowClick));
                    body.AddComponentParameter(38, "data-testid", "admin-tickets-grid");
                    body.AddAttribute(39, "Columns", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<TemplateColumn<SupportTicketDto>>(40);
                        columns.AddComponentParameter(41, "Title", "#");
                        columns.AddComponentParameter(42, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
                        {
                            cell.OpenComponent<MudText>(43);
                            cell.AddComponentParameter(44, "Typo", Typo.body2);
                            cell.AddAttribute(45, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(46, "#");
                                // The ticket number follows a literal hash, so a TicketNumber of
                                // 42 shows as #42.
                                text.AddContent(47, context.Item.TicketNumber);
                            }));
                            cell.CloseComponent();
                        }));
                        columns.CloseComponent();

                        columns.OpenComponent<TemplateColumn<SupportTicketDto>>(49);
                        columns.AddComponentParameter(50, "Title", CL["Subject"].Value);
                        columns.AddComponentParameter(51, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
                        {
                            cell.OpenElement(52, "div");
                            cell.AddAttribute(53, "class", "d-flex align-center gap-2");
                            cell.AddAttribute(54, "data-testid", "admin-ticket-subject");
                            cell.OpenComponent<MudText>(55);
                            cell.AddComponentParameter(56, "Typo", Typo.body2);
                            cell.AddAttribute(57, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(58, context.Item.Subject);
                            }));
                            cell.CloseComponent();
                            // The escalation chip is added only for escalated tickets and sits
                            // beside the subject in the same flex row.
                            if (context.Item.IsEscalated)
                            {
                                cell.OpenComponent<MudChip<string>>(59);
                                cell.AddComponentParameter(60, "Size", (Size?)Size.Small);
                                cell.AddComponentParameter(61, "Color", (Color?)Color.Error);
                                cell.AddComponentParameter(62, "Variant", (Variant?)Variant.Filled);
                                cell.AddComponentParameter(63, "Icon", EscalatedIcon);
                                cell.AddAttribute(64, "ChildContent", (RenderFragment)(chip =>
                                {
                                    chip.AddContent(65, (string)L["Escalated"]);
                                }));
                                cell.CloseComponent();
                            }
                            cell.CloseElement();
                        }));
                        columns.CloseComponent();

                        columns.OpenComponent<PropertyColumn<SupportTicketDto, string>>(67);
                        columns.AddComponentParameter(68, "Property", (System.Linq.Expressions.Expression<Func<SupportTicketDto, string>>)(t => t.RequesterName));
                        columns.AddComponentParameter(69, "Title", CL["Requester"].Value);
                        columns.CloseComponent();

                        columns.OpenComponent<TemplateColumn<SupportTicketDto>>(71);
                        columns.AddComponentParameter(72, "Title", CL["Status"].Value);
                        columns.AddComponentParameter(73, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
                        {
                            cell.OpenComponent<MudChip<string>>(74);
                            cell.AddComponentParameter(75, "Size", (Size?)Size.Small);
                            // StatusColor and StatusLabel are evaluated per cell, so each row's
                            // chip reflects that ticket's own status.
                            cell.AddComponentParameter(76, "Color", (Color?)StatusColor(context.Item.Status));
                            cell.AddComponentParameter(77, "Variant", (Variant?)Variant.Filled);
                            cell.AddAttribute(78, "ChildContent", (RenderFragment)(chip =>
                            {
                                chip.AddContent(79, StatusLabel(context.Item.Status));
                            }));
                            cell.CloseComponent();
                        }));
                        columns.CloseComponent();

                        columns.OpenComponent<TemplateColumn<SupportTicketDto>>(81);
                        columns.AddComponentParameter(82, "Title", CL["Priority"].Value);
                        columns.AddComponentParameter(83, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
                        {
                            cell.OpenComponent<MudChip<string>>(84);
                            cell.AddComponentParameter(85, "Size", (Size?)Size.Small);
                            cell.AddComponentParameter(86, "Color", (Color?)PriorityColor(context.Item.Priority));
                            cell.AddComponentParameter(87, "Variant", (Variant?)Variant.Outlined);
                            cell.AddAttribute(88, "ChildContent", (RenderFragment)(chip =>
                            {
                                // Priority text is the raw enum member name, while status text
                                // goes through the localizer.
                                chip.AddContent(89, context.Item.Priority.ToString());
                            }));
                            cell.CloseComponent();
                        }));
                        columns.CloseComponent();

                        columns.OpenComponent<PropertyColumn<SupportTicketDto, string>>(91);
                        // Converts with the time zone of the process running this code, then
                        // formats as abbreviated month, day without a leading zero, a comma and a
                        // four-digit year; the column is bound to that formatted string.
                        columns.AddComponentParameter(92, "Property", (System.Linq.Expressions.Expression<Func<SupportTicketDto, string>>)(t => t.CreatedAt.ToLocalTime().ToString("MMM d, yyyy")));
                        columns.AddComponentParameter(93, "Title", CL["Created"].Value);
                        columns.CloseComponent();
                    }));
                    body.CloseComponent();
                }

                // The floating button is rendered after both the empty and grid branches and is
                // fixed to the lower-right corner of the viewport.
                body.OpenComponent<MudFab>(94);
                body.AddComponentParameter(95, "Color", Color.Primary);
                body.AddComponentParameter(96, "StartIcon", AddIcon);
                body.AddComponentParameter(97, "Style", "position: fixed; bottom: 24px; right: 24px; z-index: 100;");
                body.AddComponentParameter(98, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCreateDialogAsync));
                body.AddComponentParameter(99, "Label", (string)L["NewRequest"]);
                body.AddComponentParameter(100, "data-testid", "admin-tickets-new");
                body.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Filled before the first await, so the chips appear in the render shown while the first
        // load is pending. Values are enum member names via nameof so LoadAsync's switch can map
        // them back; a new status needs an entry here, in that switch and in StatusLabel.
        _statusFilters = new List<(string?, string)>
        {
            (null, CL["FilterAll"]),
            (nameof(SupportTicketStatus.Open), L["Open"]),
            (nameof(SupportTicketStatus.InProgress), L["InProgress"]),
            (nameof(SupportTicketStatus.WaitingForCustomer), L["WaitingForCustomer"]),
            (nameof(SupportTicketStatus.Resolved), L["Resolved"]),
            (nameof(SupportTicketStatus.Closed), L["Closed"]),
        };

        // Attached before the initial load, so a gym switch at any point from here on runs
        // OnActiveGymChanged.
        ActiveGym.Changed += OnActiveGymChanged;
        await LoadAsync();
    }

    // Refresh in place when the active gym changes; the listener is detached
    // in Dispose.
    private async void OnActiveGymChanged()
    {
        // The handler is async void, so no caller can observe its exceptions; they must all be
        // caught inside this method.
        try
        {
            await LoadAsync();
            if (_disposed) return; // dispose raced the load.
            // InvokeAsync moves the re-render onto the renderer's dispatcher, because Changed can
            // be raised outside it.
            await InvokeAsync(StateHasChanged);
        }
        catch (ObjectDisposedException)
        {
            /* circuit tearing down */
        }
        catch (Exception ex)
        {
            // _tickets is only assigned after a successful fetch, so on failure the previous list
            // stays on screen.
            Logger.LogWarning(ex, "Gym.SupportTickets: refresh-on-org-change failed; kept last-good");
        }
    }

    private async Task SetStatus(string? status)
    {
        // Stored before loading so LoadAsync reads the new filter; the re-render comes from the
        // chip's event callback, not from this method.
        _activeStatus = status;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // The flag only reaches the screen when the caller re-renders, such as at the first await
        // inside an event callback.
        _loading = true;

        // Maps the stored member name back to the enum: the Resolved chip stores "Resolved" and
        // yields SupportTicketStatus.Resolved, while null or any unmatched string becomes null,
        // which is passed to the API as the status.
        SupportTicketStatus? status = _activeStatus switch
        {
            nameof(SupportTicketStatus.Open) => SupportTicketStatus.Open,
            nameof(SupportTicketStatus.InProgress) => SupportTicketStatus.InProgress,
            nameof(SupportTicketStatus.WaitingForCustomer) => SupportTicketStatus.WaitingForCustomer,
            nameof(SupportTicketStatus.Resolved) => SupportTicketStatus.Resolved,
            nameof(SupportTicketStatus.Closed) => SupportTicketStatus.Closed,
            _ => null,
        };

        // With no active gym the call still runs and receives Guid.Empty.
        var tickets = await Api.GetOrgSupportTicketsAsync(ActiveGym.ActiveGymId ?? Guid.Empty, status);
        // Copied into a new list that replaces the previous one.
        _tickets = tickets.ToList();

        _loading = false;
    }

    /// <summary>
    /// Navigates to the route built from the clicked ticket's Id, leaving this page.
    /// </summary>
    private void OnRowClick(DataGridRowClickEventArgs<SupportTicketDto> args)
    {
        // Admin opens the ticket detail page under /gym/support-tickets.
        Nav.NavigateTo(AppRoutes.Gym.SupportTicket(args.Item.Id));
    }

    /// <summary>
    /// Opens the wizard with default parameters; a null result or a cancelled dialog leaves the
    /// list as it was.
    /// </summary>
    private async Task OpenCreateDialogAsync()
    {
        var dialog = await Dialogs.ShowAsync<SupportTicketWizard>(L["NewRequest"]);
        var result = await dialog.Result;

        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Created"], Severity.Success);
            await LoadAsync();
            // Re-renders with the reloaded list, because LoadAsync never triggers a render itself.
            StateHasChanged();
        }
    }

    /// <summary>
    /// Opens the wizard pinned to the platform target (gym-to-platform ticket)
    /// for GymAdmins who need to escalate a request to the platform team.
    /// </summary>
    private async Task ContactPlatformAsync()
    {
        // ForcedTarget fixes the wizard's handler to Platform; the rest of the flow matches
        // OpenCreateDialogAsync, including a reload under the current status filter.
        var parameters = new DialogParameters<SupportTicketWizard>
        {
            { x => x.ForcedTarget, SupportTicketHandler.Platform },
        };
        var dialog = await Dialogs.ShowAsync<SupportTicketWizard>(L["ContactPlatform"], parameters);
        var result = await dialog.Result;

        if (result is not null && !result.Canceled)
        {
            Snackbar.Add(CL["Created"], Severity.Success);
            await LoadAsync();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Uses the same resource keys as the filter chips, so a grid cell and its chip show the same
    /// text; unlisted values show the enum member name.
    /// </summary>
    private string StatusLabel(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => L["Open"],
        SupportTicketStatus.InProgress => L["InProgress"],
        SupportTicketStatus.WaitingForCustomer => L["WaitingForCustomer"],
        SupportTicketStatus.Resolved => L["Resolved"],
        SupportTicketStatus.Closed => L["Closed"],
        _ => status.ToString(),
    };

    /// <summary>
    /// Colours are fixed per status; Closed and any unlisted value both use Default.
    /// </summary>
    private static Color StatusColor(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => Color.Warning,
        SupportTicketStatus.InProgress => Color.Info,
        SupportTicketStatus.WaitingForCustomer => Color.Primary,
        SupportTicketStatus.Resolved => Color.Success,
        SupportTicketStatus.Closed => Color.Default,
        _ => Color.Default,
    };

    /// <summary>
    /// Only Urgent, High and Normal get a colour; any other priority is Default.
    /// </summary>
    private static Color PriorityColor(SupportTicketPriority priority) => priority switch
    {
        SupportTicketPriority.Urgent => Color.Error,
        SupportTicketPriority.High => Color.Warning,
        SupportTicketPriority.Normal => Color.Primary,
        _ => Color.Default,
    };

    public void Dispose()
    {
        // The flag is set before unsubscribing, so a handler already awaiting its load sees it and
        // skips the re-render.
        _disposed = true;
        ActiveGym.Changed -= OnActiveGymChanged;
    }
}
