/*
 * Shows support tickets as status filter chips above a server-paged data grid, all rendered inside
 * PlatformGuard and PageShell. OnInitialized builds the chip list of (status key, label) pairs,
 * and clicking a chip stores that key in _activeStatus. The grid is keyed on _activeStatus, so a
 * new selection replaces it. Its Load delegate, LoadPageAsync, turns the key into a
 * SupportTicketStatus through ActiveStatusFilter and passes it with the paging request to the API
 * client. The desktop columns and the mobile row template both use StatusLabel and StatusColor for
 * the status chip, and clicking a row opens that ticket's page.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Data;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.Platform;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Platform;

/// <summary>
/// Platform-admin support ticket triage page: a paged ticket grid with status filter chips,
/// wrapped client-side in PlatformGuard.
/// </summary>
[Route("/platform/support")]
public class Support : ComponentBase
{
    /// <summary>
    /// Raw SVG inner markup, handed unchanged as the Icon parameter of the escalation chips in both
    /// the desktop and mobile layouts.
    /// </summary>
    private const string EscalatedIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 12l1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8z\"/>";
    /// <summary>
    /// SVG markup for the EmptyState icon, shown when the grid has no tickets.
    /// </summary>
    private const string EmptyIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\" opacity=\".1\"/><path d=\"M12 1c-4.97 0-9 4.03-9 9v7c0 1.66 1.34 3 3 3h3v-8H5v-2c0-3.87 3.13-7 7-7s7 3.13 7 7v2h-4v8h4v1h-7v2h6c1.66 0 3-1.34 3-3V10c0-4.97-4.03-9-9-9z\"/>";

    /// <summary>
    /// Injected services are assigned by the framework before OnInitialized runs; default! only
    /// silences the nullable warning until then.
    /// </summary>
    [Inject] private ILogger<Support> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Platform.Support> L { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    // Status filter chips: canonical status key (null = all) + localized label.
    private List<(string?, string)> _statusFilters = new();
    /// <summary>
    /// Null means no status filter. Null is also the starting value, so the page opens unfiltered
    /// with the "all" chip highlighted.
    /// </summary>
    private string? _activeStatus;

    /// <summary>Builds the status filter chips with their localized labels.</summary>
    protected override void OnInitialized()
    {
        // The first element of each tuple must match a string in the ActiveStatusFilter switch;
        // any other key falls through to null and shows every ticket. Labels are resolved once
        // here and stored, not looked up on each render.
        _statusFilters = new()
        {
            ((string?)null, ((IStringLocalizer<Common>)CL)["FilterAll"].Value), ("Open", ((IStringLocalizer<Resources.Pages.Platform.Support>)L)["Open"].Value),
            ("InProgress", ((IStringLocalizer<Resources.Pages.Platform.Support>)L)["InProgress"].Value),
            ("WaitingForCustomer", ((IStringLocalizer<Resources.Pages.Platform.Support>)L)["WaitingForCustomer"].Value),
            ("Resolved", ((IStringLocalizer<Resources.Pages.Platform.Support>)L)["Resolved"].Value),
            ("Closed", ((IStringLocalizer<Resources.Pages.Platform.Support>)L)["Closed"].Value)
        };
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Everything the page draws is passed to PlatformGuard as its ChildContent, so the guard
        // decides whether it appears.
        builder.OpenComponent<PlatformGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            // The cast uses LocalizedString's implicit string conversion to pass the resolved
            // text.
            guard.AddComponentParameter(3, "Title", (string)CL["Support"]);
            guard.AddComponentParameter(4, "Subtitle", (string)L["SupportPlatformSubtitle"]);
            // The page body is passed as a method group, so RenderContent runs each time PageShell
            // renders its child content.
            guard.AddAttribute(5, "ChildContent", (RenderFragment)RenderContent);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>Renders the filter chips and the tickets grid; the grid is keyed on the active status so a filter change reloads it.</summary>
    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex gap-2 flex-wrap mb-4");
        // All chips share sequence number 8. That is normal for a loop, because the diff compares
        // them by position.
        foreach (var (key, label) in _statusFilters)
        {
            builder.OpenComponent<MudChip<string>>(8);
            // A chip is highlighted when its key equals the current selection. At start both are
            // null, so only the first ("all") chip is Primary and Filled, and every other chip is
            // Default and Outlined.
            builder.AddComponentParameter(9, "Color", (Color?)(_activeStatus == key ? Color.Primary : Color.Default));
            builder.AddComponentParameter(10, "Variant", (Variant?)(_activeStatus == key ? Variant.Filled : Variant.Outlined));
            // The foreach deconstruction gives each iteration its own key variable, so each chip's
            // lambda passes its own status rather than the last one.
            builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetStatus(key)));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(chip => chip.AddContent(13, label)));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenComponent<CyvidexDataGrid<SupportTicketDto>>(15);
        // The grid calls this delegate for each page it needs, passing its paging request and a
        // cancellation token.
        builder.AddComponentParameter(16, "Load", new Func<PagedRequest, CancellationToken, Task<PagedResult<SupportTicketDto>>>(LoadPageAsync));
        builder.AddComponentParameter(17, "RowClick", EventCallback.Factory.Create<SupportTicketDto>(this, OnRowClick));
        builder.AddComponentParameter(18, "TestId", "platform-tickets-grid");
        builder.AddAttribute(19, "Columns", (RenderFragment)RenderColumns);
        // Sequence numbers jump to 79 and 118 so they stay clear of the literals used in
        // RenderColumns and RenderMobileRow.
        builder.AddAttribute(79, "MobileTemplate", (RenderFragment<SupportTicketDto>)RenderMobileRow);
        builder.AddAttribute(118, "EmptyContent", (RenderFragment)(empty =>
        {
            empty.OpenComponent<EmptyState>(119);
            empty.AddComponentParameter(120, "Icon", EmptyIcon);
            empty.AddComponentParameter(121, "Message", CL["NoTicketsYet"].Value);
            empty.CloseComponent();
        }));
        // When the key changes, Blazor discards this grid instance and creates a new one instead
        // of updating it. The replacement starts with fresh state and loads its first page using
        // the new ActiveStatusFilter value.
        builder.SetKey(_activeStatus);
        builder.CloseComponent();
    }

    private void RenderColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<SupportTicketDto>>(20);
        builder.AddComponentParameter(21, "Title", "#");
        // SortBy takes a Func returning object, so the ticket number is boxed for comparison.
        builder.AddComponentParameter(22, "SortBy", new Func<SupportTicketDto, object>(t => t.TicketNumber));
        builder.AddAttribute(23, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.OpenComponent<MudText>(24);
            cell.AddComponentParameter(25, "Typo", Typo.body2);
            cell.AddComponentParameter(26, "data-testid", "support-ticket-row");
            cell.AddAttribute(27, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(28, "#");
                // The literal "#" and the ticket number are added as separate content, for example
                // "#" then 42 gives "#42".
                text.AddContent(29, context.Item.TicketNumber);
            }));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<SupportTicketDto>>(31);
        builder.AddComponentParameter(32, "Title", CL["Subject"].Value);
        // The Subject column sorts on the subject text only, even though its cell may also show an
        // escalation chip.
        builder.AddComponentParameter(33, "SortBy", new Func<SupportTicketDto, object>(t => t.Subject));
        builder.AddAttribute(34, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.OpenElement(35, "div");
            cell.AddAttribute(36, "class", "d-flex align-center gap-2");
            cell.OpenComponent<MudText>(37);
            cell.AddComponentParameter(38, "Typo", Typo.body2);
            cell.AddAttribute(39, "ChildContent", (RenderFragment)(text => text.AddContent(40, context.Item.Subject)));
            cell.CloseComponent();
            // The escalation chip appears only for escalated tickets, next to the subject, inside
            // the same flex row.
            if (context.Item.IsEscalated)
            {
                cell.OpenComponent<MudChip<string>>(41);
                cell.AddComponentParameter(42, "Size", (Size?)Size.Small);
                cell.AddComponentParameter(43, "Color", (Color?)Color.Error);
                cell.AddComponentParameter(44, "Variant", (Variant?)Variant.Filled);
                cell.AddComponentParameter(45, "Icon", EscalatedIcon);
                // The localizer formats the "EscalatedFrom" resource with the requester name as
                // its argument.
                cell.AddAttribute(46, "ChildContent", (RenderFragment)(chip =>
                    chip.AddContent(47, (string)L["EscalatedFrom", context.Item.RequesterName])));
                cell.CloseComponent();
            }
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SupportTicketDto, string>>(49);
        // This column's display comes from the Property expression; SortBy is passed separately
        // for sorting.
        builder.AddComponentParameter(50, "Property", (Expression<Func<SupportTicketDto, string>>)(t => t.RequesterName));
        builder.AddComponentParameter(51, "Title", CL["Requester"].Value);
        builder.AddComponentParameter(52, "SortBy", new Func<SupportTicketDto, object>(t => t.RequesterName));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<SupportTicketDto>>(54);
        builder.AddComponentParameter(55, "Title", CL["Status"].Value);
        builder.AddComponentParameter(56, "SortBy", new Func<SupportTicketDto, object>(t => t.Status));
        builder.AddAttribute(57, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.OpenComponent<MudChip<string>>(58);
            cell.AddComponentParameter(59, "Size", (Size?)Size.Small);
            // StatusColor and StatusLabel are shared with the mobile template, so both layouts
            // show the same colour and text for a status.
            cell.AddComponentParameter(60, "Color", (Color?)StatusColor(context.Item.Status));
            cell.AddComponentParameter(61, "Variant", (Variant?)Variant.Filled);
            cell.AddAttribute(62, "ChildContent", (RenderFragment)(chip => chip.AddContent(63, StatusLabel(context.Item.Status))));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<SupportTicketDto>>(65);
        builder.AddComponentParameter(66, "Title", CL["Priority"].Value);
        builder.AddComponentParameter(67, "SortBy", new Func<SupportTicketDto, object>(t => t.Priority));
        builder.AddAttribute(68, "CellTemplate", (RenderFragment<CellContext<SupportTicketDto>>)(context => cell =>
        {
            cell.OpenComponent<MudChip<string>>(69);
            cell.AddComponentParameter(70, "Size", (Size?)Size.Small);
            cell.AddComponentParameter(71, "Color", (Color?)PriorityColor(context.Item.Priority));
            cell.AddComponentParameter(72, "Variant", (Variant?)Variant.Outlined);
            // Priority is shown as the enum name itself, not a localized label. Only its colour is
            // mapped.
            cell.AddAttribute(73, "ChildContent", (RenderFragment)(chip => chip.AddContent(74, context.Item.Priority.ToString())));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<SupportTicketDto, string>>(76);
        // The date is converted with ToLocalTime, so it shows in the time zone of the process
        // doing the rendering, formatted like "Mar 5, 2024".
        builder.AddComponentParameter(77, "Property", (Expression<Func<SupportTicketDto, string>>)(t => t.CreatedAt.ToLocalTime().ToString("MMM d, yyyy")));
        builder.AddComponentParameter(78, "Title", CL["Created"].Value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns a fragment that closes over one ticket; the grid uses it as the MobileTemplate for
    /// each item.
    /// </summary>
    private RenderFragment RenderMobileRow(SupportTicketDto ticket) => builder =>
    {
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "d-flex flex-column gap-1");

        // The header row puts the number and subject on the left and the status chip on the right.
        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "d-flex align-center justify-space-between gap-2");
        builder.OpenComponent<MudText>(84);
        builder.AddComponentParameter(85, "Typo", Typo.body1);
        builder.AddComponentParameter(86, "Style", "font-weight:600;");
        builder.AddAttribute(87, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(88, "#");
            text.AddContent(89, ticket.TicketNumber);
            text.AddContent(90, " ");
            text.AddContent(91, ticket.Subject);
        }));
        builder.CloseComponent();
        builder.OpenComponent<MudChip<string>>(93);
        builder.AddComponentParameter(94, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(95, "Color", (Color?)StatusColor(ticket.Status));
        builder.AddComponentParameter(96, "Variant", (Variant?)Variant.Filled);
        builder.AddAttribute(97, "ChildContent", (RenderFragment)(chip => chip.AddContent(98, StatusLabel(ticket.Status))));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudText>(100);
        builder.AddComponentParameter(101, "Typo", Typo.caption);
        builder.AddComponentParameter(102, "Class", "mud-text-secondary");
        // Requester and creation date share one caption line, separated by " · ", with the same
        // date format as the desktop column.
        builder.AddAttribute(103, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(104, (string)CL["Requester"]);
            text.AddContent(105, ": ");
            text.AddContent(106, ticket.RequesterName);
            text.AddContent(107, " · ");
            text.AddContent(108, (string)CL["Created"]);
            text.AddContent(109, ": ");
            text.AddContent(110, ticket.CreatedAt.ToLocalTime().ToString("MMM d, yyyy"));
        }));
        builder.CloseComponent();

        // Mirrors the desktop escalation chip, using the same icon and localized text, but placed
        // below the caption.
        if (ticket.IsEscalated)
        {
            builder.OpenComponent<MudChip<string>>(111);
            builder.AddComponentParameter(112, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(113, "Color", (Color?)Color.Error);
            builder.AddComponentParameter(114, "Variant", (Variant?)Variant.Filled);
            builder.AddComponentParameter(115, "Icon", EscalatedIcon);
            builder.AddAttribute(116, "ChildContent", (RenderFragment)(chip =>
                chip.AddContent(117, (string)L["EscalatedFrom", ticket.RequesterName])));
            builder.CloseComponent();
        }

        builder.CloseElement();
    };

    /// <summary>Selects one ticket status (null = all); the grid is keyed on it and reloads.</summary>
    private void SetStatus(string? status)
    {
        // Only the field changes here. The EventCallback was created with this component as its
        // receiver, so the component re-renders after the click, and the new key on the grid
        // triggers the reload.
        _activeStatus = status;
    }

    /// <summary>Maps the selected status key onto the typed status filter.</summary>
    private SupportTicketStatus? ActiveStatusFilter => _activeStatus switch
    {
        "Open" => SupportTicketStatus.Open,
        "InProgress" => SupportTicketStatus.InProgress,
        "WaitingForCustomer" => SupportTicketStatus.WaitingForCustomer,
        "Resolved" => SupportTicketStatus.Resolved,
        "Closed" => SupportTicketStatus.Closed,
        _ => null
    };

    /// <summary>Server load closure for the tickets grid — folds the status switch into the API call.</summary>
    private async Task<PagedResult<SupportTicketDto>> LoadPageAsync(PagedRequest request, CancellationToken ct)
    {
        // ActiveStatusFilter is read at call time, so each page request uses the status selected
        // when the grid asks for data.
        try
        {
            return await Api.GetPlatformSupportTicketsPagedAsync(request, ActiveStatusFilter, ct);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Non-cancellation failures are logged before being rethrown.
            Logger.LogWarning(ex, "Platform.Support.Load failed status={Status}", ActiveStatusFilter);
            // A bare throw keeps the original stack trace, and the grid receives the same
            // exception.
            throw;
        }
    }

    private void OnRowClick(SupportTicketDto ticket)
    {
        // Navigates to the route that AppRoutes builds from the clicked ticket's Id.
        Nav.NavigateTo(AppRoutes.Platform.SupportTicket(ticket.Id));
    }

    /// <summary>Returns the localized status label for a `SupportTicketStatus` value.</summary>
    private string StatusLabel(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => ((IStringLocalizer<Resources.Pages.Platform.Support>)L)["Open"],
        SupportTicketStatus.InProgress => ((IStringLocalizer<Resources.Pages.Platform.Support>)L)["InProgress"],
        SupportTicketStatus.WaitingForCustomer => ((IStringLocalizer<Resources.Pages.Platform.Support>)L)["WaitingForCustomer"],
        SupportTicketStatus.Resolved => ((IStringLocalizer<Resources.Pages.Platform.Support>)L)["Resolved"],
        SupportTicketStatus.Closed => ((IStringLocalizer<Resources.Pages.Platform.Support>)L)["Closed"],
        _ => status.ToString(),
    };

    /// <summary>Maps `SupportTicketStatus` onto the MudBlazor color used by the status chips.</summary>
    private static Color StatusColor(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => Color.Warning,
        SupportTicketStatus.InProgress => Color.Info,
        SupportTicketStatus.WaitingForCustomer => Color.Primary,
        SupportTicketStatus.Resolved => Color.Success,
        SupportTicketStatus.Closed => Color.Default,
        _ => Color.Default,
    };

    /// <summary>Maps `SupportTicketPriority` onto a chip color (Critical → Error, High → Warning, Normal → Primary, Low → Default).</summary>
    private static Color PriorityColor(SupportTicketPriority priority) => priority switch
    {
        SupportTicketPriority.Urgent => Color.Error,
        SupportTicketPriority.High => Color.Warning,
        SupportTicketPriority.Normal => Color.Primary,
        _ => Color.Default,
    };
}
