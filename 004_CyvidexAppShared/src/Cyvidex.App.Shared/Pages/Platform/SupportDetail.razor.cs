/*
 * Renders the handler view of one support ticket by hand-building a Blazor render tree: a loading
 * view, a not-found state, or the ticket with its message thread, reply box and action sidebar.
 * LoadAsync fetches the ticket detail and the current user, then copies status, priority and
 * assignee into local edit fields that the dropdowns and the assign button change. Sending a reply
 * or saving posts to the API and then calls LoadAsync again, which replaces all local edits with
 * the server's values. Every render method reads _detail, so each one depends on LoadAsync having
 * filled it before the ticket branch of RenderBody runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.Platform;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Platform;

/// <summary>
///     Handler ticket detail. Threaded conversation (public replies and internal notes),
///     status + priority dropdowns, an "Assign to me" button that sets the current user as
///     assignee, and a save action. Pinned to <c>/platform/support/{id}</c>.
/// </summary>
[Route("/platform/support/{TicketId:guid}")]
public class SupportDetail : ComponentBase
{
    /// <summary>
    /// SVG path markup passed as the Icon, EndIcon or StartIcon parameter of MudBlazor components;
    /// the strings are handed on as they are.
    /// </summary>
    private const string ErrorIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>";
    private const string EscalatedIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 12l1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8z\"/>";
    private const string SendIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M2.01 21L23 12 2.01 3 2 10l15 2-15 2z\"/>";
    private const string AssignIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm-9-2V7H4v3H1v2h3v3h2v-3h3v-2H6zm9 4c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>";
    /// <summary>
    /// Shared by every MudPaper on the page, so all cards keep the same corner rounding.
    /// </summary>
    private const string PaperStyle = "border-radius: 16px;";

    /// <summary>
    /// The injected properties are filled by dependency injection before any lifecycle method runs;
    /// the null! initialisers only silence nullable warnings until then.
    /// </summary>
    [Inject] private ILogger<SupportDetail> Logger { get; set; } = null!;
    /// <summary>
    /// CL resolves strings from the shared Common resources, while L resolves strings specific to
    /// this page.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Pages.Platform.SupportDetail> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Bound from the route segment; the guid constraint means a non-guid segment never reaches
    /// this component.
    /// </summary>
    [Parameter] public Guid TicketId { get; set; }

    /// <summary>
    /// Null before the first load, after a failed load, or when the API returns no ticket;
    /// RenderBody shows the not-found state in each of those cases.
    /// </summary>
    private SupportTicketDetailDto? _detail;
    /// <summary>
    /// Starts true so the first render shows the progress bar instead of the not-found state before
    /// LoadAsync has finished.
    /// </summary>
    private bool _loading = true;
    private string _reply = string.Empty;
    private bool _isInternal;
    private bool _saving;
    private bool _sending;

    /// <summary>
    /// Edit copies of the server values, seeded in LoadAsync and compared with the loaded ticket in
    /// SaveAsync to decide which fields to send.
    /// </summary>
    private SupportTicketStatus _newStatus;
    private SupportTicketPriority _newPriority;
    private Guid? _assignee;
    /// <summary>
    /// Null until the current user is resolved, or if resolving fails; while it is null AssignToMe
    /// does nothing.
    /// </summary>
    private Guid? _myUserId;

    /// <summary>
    /// The HasValue check keeps an unassigned ticket from counting as assigned to me when the user
    /// id is also unknown, since two null Guid? values compare equal.
    /// </summary>
    private bool _assignedToMe => _assignee.HasValue && _assignee == _myUserId;

    /// <summary>
    /// Sequence numbers are fixed literals so the Blazor diff can match frames between renders; the
    /// whole page is passed to PlatformGuard as its child content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PlatformGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    /// <summary>
    /// Chooses one of three states: loading, not found (which also covers a load that threw), or
    /// the loaded ticket.
    /// </summary>
    private void RenderBody(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(2);
            builder.AddComponentParameter(3, "Indeterminate", true);
            builder.AddComponentParameter(4, "Color", Color.Primary);
            builder.AddComponentParameter(5, "Class", "mb-4");
            builder.CloseComponent();
            builder.OpenComponent<MudSkeleton>(7);
            builder.AddComponentParameter(8, "Height", "200px");
            builder.AddComponentParameter(9, "SkeletonType", SkeletonType.Rectangle);
            builder.CloseComponent();
            // Returning here keeps the not-found and ticket branches from running while a load is
            // still in progress.
            return;
        }

        if (_detail is null)
        {
            builder.OpenComponent<EmptyState>(10);
            builder.AddComponentParameter(11, "Icon", ErrorIcon);
            builder.AddComponentParameter(12, "Message", L["TicketNotFound"].Value);
            // The call to action is a single outlined button that links back to the support list.
            builder.AddAttribute(13, "Cta", (RenderFragment)(cta =>
            {
                cta.OpenComponent<MudButton>(14);
                cta.AddComponentParameter(15, "Href", "/platform/support");
                cta.AddComponentParameter(16, "Variant", Variant.Outlined);
                cta.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(18, CL["Support"].Value)));
                cta.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        var ticket = _detail.Ticket;
        builder.OpenComponent<PageShell>(19);
        // With ticket number 42 and subject "Login", the title reads "#42 — Login".
        builder.AddComponentParameter(20, "Title", $"#{ticket.TicketNumber} — {ticket.Subject}");
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(shell => RenderTicket(shell, ticket)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out a header row of back link and chips, an optional escalation banner, and a grid that
    /// puts the conversation in 8 of 12 columns and the sidebar in 4 from md up, stacking both full
    /// width on narrow screens.
    /// </summary>
    private void RenderTicket(RenderTreeBuilder builder, SupportTicketDto ticket)
    {
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "d-flex align-center mb-4 gap-2 flex-wrap");

        builder.OpenComponent<PageBackLink>(24);
        builder.AddComponentParameter(25, "Href", "/platform/support");
        builder.AddComponentParameter(26, "Label", CL["BackToSupportOverview"].Value);
        builder.AddComponentParameter(27, "IconOnly", true);
        builder.CloseComponent();

        builder.OpenComponent<MudChip<string>>(29);
        // MudChip takes nullable Color, Variant and Size parameters, so the values are cast to the
        // nullable types to match the parameter types.
        builder.AddComponentParameter(30, "Color", (Color?)StatusColor(ticket.Status));
        builder.AddComponentParameter(31, "Variant", (Variant?)Variant.Filled);
        builder.AddComponentParameter(32, "Size", (Size?)Size.Small);
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(chip => chip.AddContent(34, StatusLabel(ticket.Status))));
        builder.CloseComponent();

        builder.OpenComponent<MudChip<string>>(36);
        builder.AddComponentParameter(37, "Color", (Color?)PriorityColor(ticket.Priority));
        builder.AddComponentParameter(38, "Variant", (Variant?)Variant.Outlined);
        builder.AddComponentParameter(39, "Size", (Size?)Size.Small);
        // Priority is shown by its raw enum name, while status goes through the localised
        // StatusLabel.
        builder.AddAttribute(40, "ChildContent", (RenderFragment)(chip => chip.AddContent(41, ticket.Priority.ToString())));
        builder.CloseComponent();

        builder.CloseElement();

        if (ticket.IsEscalated)
        {
            builder.OpenComponent<MudAlert>(42);
            builder.AddComponentParameter(43, "Severity", Severity.Warning);
            builder.AddComponentParameter(44, "Dense", true);
            builder.AddComponentParameter(45, "Class", "mb-4");
            builder.AddComponentParameter(46, "Icon", EscalatedIcon);
            builder.AddComponentParameter(47, "data-testid", "ticket-escalated-banner");
            // A missing originating organisation name is passed to the format string as an empty
            // string instead of null.
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(alert =>
                alert.AddContent(49, L["EscalatedFrom", ticket.EscalatedFromOrgName ?? string.Empty].Value)));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudGrid>(50);
        builder.AddComponentParameter(51, "Spacing", 3);
        builder.AddAttribute(52, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(53);
            grid.AddComponentParameter(54, "xs", 12);
            grid.AddComponentParameter(55, "md", 8);
            grid.AddAttribute(56, "ChildContent", (RenderFragment)RenderConversation);
            grid.CloseComponent();

            // Sequence numbers jump from 56 to 138 here because frames 57 to 137 belong to
            // RenderConversation and RenderReplyBox, which render into their own builders.
            grid.OpenComponent<MudItem>(138);
            grid.AddComponentParameter(139, "xs", 12);
            grid.AddComponentParameter(140, "md", 4);
            grid.AddAttribute(141, "ChildContent", (RenderFragment)(side => RenderSidebar(side, ticket)));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The null-forgiving operator relies on RenderBody having already returned for a null _detail
    /// before this fragment is built.
    /// </summary>
    private void RenderConversation(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(57);
        builder.AddComponentParameter(58, "Elevation", 2);
        builder.AddComponentParameter(59, "Class", "pa-4 mb-4");
        builder.AddComponentParameter(60, "Style", PaperStyle);
        builder.AddAttribute(61, "ChildContent", (RenderFragment)RenderMessages);
        builder.CloseComponent();

        // The reply box is rendered only when the server reports that the viewer may reply; the
        // thread is always shown.
        if (_detail!.ViewerCanReply)
        {
            builder.OpenComponent<MudPaper>(96);
            builder.AddComponentParameter(97, "Elevation", 2);
            builder.AddComponentParameter(98, "Class", "pa-4");
            builder.AddComponentParameter(99, "Style", PaperStyle);
            builder.AddAttribute(100, "ChildContent", (RenderFragment)RenderReplyBox);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Messages appear in the order the API returns them; each one becomes a block with a header
    /// row (avatar, author, optional internal chip, timestamp) and the body below it.
    /// </summary>
    private void RenderMessages(RenderTreeBuilder builder)
    {
        foreach (var msg in _detail!.Messages)
        {
            var isInternal = msg.IsInternal;

            builder.OpenElement(62, "div");
            // Internal notes get an extra CSS class, a warning-tinted background and a separate
            // test id, so tests and styles can tell them apart from public messages.
            builder.AddAttribute(63, "class", "mb-4 pa-3 " + (isInternal ? "ticket-internal-note" : string.Empty));
            builder.AddAttribute(64, "style", isInternal ? "background: var(--mud-palette-warning-hover); border-radius: 12px;" : string.Empty);
            builder.AddAttribute(65, "data-testid", isInternal ? "ticket-message-internal" : "ticket-message");

            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "d-flex align-center gap-2 mb-1 flex-wrap");

            builder.OpenComponent<MudAvatar>(68);
            builder.AddComponentParameter(69, "Size", Size.Small);
            // The viewer's own messages get a primary-coloured avatar; everyone else's use the
            // default colour.
            builder.AddComponentParameter(70, "Color", msg.IsMine ? Color.Primary : Color.Default);
            builder.AddAttribute(71, "ChildContent", (RenderFragment)(avatar => avatar.AddContent(72, Initial(msg.AuthorName))));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(74);
            builder.AddComponentParameter(75, "Typo", Typo.subtitle2);
            builder.AddAttribute(76, "ChildContent", (RenderFragment)(text => text.AddContent(77, msg.AuthorName)));
            builder.CloseComponent();

            if (isInternal)
            {
                builder.OpenComponent<MudChip<string>>(78);
                builder.AddComponentParameter(79, "Size", (Size?)Size.Small);
                builder.AddComponentParameter(80, "Color", (Color?)Color.Warning);
                builder.AddComponentParameter(81, "Variant", (Variant?)Variant.Filled);
                builder.AddAttribute(82, "ChildContent", (RenderFragment)(chip => chip.AddContent(83, L["InternalNote"].Value)));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudText>(84);
            builder.AddComponentParameter(85, "Typo", Typo.caption);
            builder.AddComponentParameter(86, "Class", "mud-text-secondary");
            builder.AddAttribute(87, "ChildContent", (RenderFragment)(text =>
                text.AddContent(88, msg.CreatedAt.ToLocalTime().ToString("MMM d, yyyy HH:mm"))));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenComponent<MudText>(90);
            builder.AddComponentParameter(91, "Typo", Typo.body2);
            // pre-wrap keeps the line breaks and spacing the author typed in the message body.
            builder.AddComponentParameter(92, "Style", "white-space: pre-wrap;");
            builder.AddComponentParameter(93, "Class", "ml-9");
            builder.AddAttribute(94, "ChildContent", (RenderFragment)(text => text.AddContent(95, msg.Body)));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Two-way binds the reply text and the public/internal toggle to _reply and _isInternal;
    /// nothing is sent until the send button runs SendAsync.
    /// </summary>
    private void RenderReplyBox(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(101);
        builder.AddComponentParameter(102, "Label", L["ReplyLabel"].Value);
        builder.AddComponentParameter(103, "Placeholder", L["ReplyPlaceholder"].Value);
        builder.AddComponentParameter(104, "Lines", 3);
        builder.AddComponentParameter(105, "Variant", Variant.Outlined);
        builder.AddComponentParameter(106, "Class", "mb-3");
        builder.AddComponentParameter(107, "data-testid", "ticket-reply-input");
        builder.AddComponentParameter(108, "Value", _reply);
        // Creating the callback with this as the receiver makes Blazor re-render the component
        // after the value changes, which updates the send button's disabled state.
        builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _reply = value));
        builder.CloseComponent();

        builder.OpenElement(111, "div");
        builder.AddAttribute(112, "class", "d-flex align-center justify-space-between flex-wrap gap-2");

        // The toggle maps false to a public reply and true to an internal note, matching the value
        // that SendAsync passes as the internal flag.
        builder.OpenComponent<MudToggleGroup<bool>>(113);
        builder.AddComponentParameter(114, "Size", Size.Small);
        builder.AddComponentParameter(115, "CheckMark", false);
        builder.AddComponentParameter(116, "data-testid", "ticket-reply-internal-toggle");
        builder.AddComponentParameter(117, "Value", _isInternal);
        builder.AddComponentParameter(118, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => _isInternal = value));
        builder.AddAttribute(119, "ChildContent", (RenderFragment)(group =>
        {
            group.OpenComponent<MudToggleItem<bool>>(120);
            group.AddComponentParameter(121, "Value", false);
            group.AddComponentParameter(122, "Text", L["PublicReply"].Value);
            group.CloseComponent();

            group.OpenComponent<MudToggleItem<bool>>(124);
            group.AddComponentParameter(125, "Value", true);
            group.AddComponentParameter(126, "Text", L["InternalNote"].Value);
            group.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(128);
        builder.AddComponentParameter(129, "Color", Color.Primary);
        builder.AddComponentParameter(130, "Variant", Variant.Filled);
        builder.AddComponentParameter(131, "EndIcon", SendIcon);
        builder.AddComponentParameter(132, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendAsync));
        // The button stays disabled while a send is running or while the reply is empty or
        // whitespace, which blocks double submits from the UI.
        builder.AddComponentParameter(133, "Disabled", _sending || string.IsNullOrWhiteSpace(_reply));
        builder.AddComponentParameter(134, "data-testid", "ticket-reply-send");
        builder.AddAttribute(135, "ChildContent", (RenderFragment)(button => button.AddContent(136, L["Send"].Value)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Shows the actions card first, then a card with the requester and, when present, the
    /// assignee.
    /// </summary>
    private void RenderSidebar(RenderTreeBuilder builder, SupportTicketDto ticket)
    {
        builder.OpenComponent<MudPaper>(142);
        builder.AddComponentParameter(143, "Class", "pa-5");
        builder.AddComponentParameter(144, "Elevation", 2);
        builder.AddComponentParameter(145, "Style", PaperStyle);
        builder.AddAttribute(146, "ChildContent", (RenderFragment)RenderActions);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(198);
        builder.AddComponentParameter(199, "Class", "pa-5 mt-3");
        builder.AddComponentParameter(200, "Elevation", 2);
        builder.AddComponentParameter(201, "Style", PaperStyle);
        builder.AddAttribute(202, "ChildContent", (RenderFragment)(info =>
        {
            info.OpenComponent<MudText>(203);
            info.AddComponentParameter(204, "Typo", Typo.subtitle2);
            info.AddComponentParameter(205, "Class", "mb-2 mud-text-secondary");
            info.AddAttribute(206, "ChildContent", (RenderFragment)(text => text.AddContent(207, CL["Requester"].Value)));
            info.CloseComponent();

            info.OpenComponent<MudText>(209);
            info.AddComponentParameter(210, "Typo", Typo.body2);
            info.AddAttribute(211, "ChildContent", (RenderFragment)(text => text.AddContent(212, ticket.RequesterName)));
            info.CloseComponent();

            // This reads the server's assignee name, not _assignee, so a pending "assign to me"
            // shows here only after a save and reload.
            if (ticket.AssignedToName is not null)
            {
                info.OpenComponent<MudDivider>(213);
                info.AddComponentParameter(214, "Class", "my-2");
                info.CloseComponent();

                info.OpenComponent<MudText>(216);
                info.AddComponentParameter(217, "Typo", Typo.subtitle2);
                info.AddComponentParameter(218, "Class", "mb-1 mud-text-secondary");
                info.AddAttribute(219, "ChildContent", (RenderFragment)(text => text.AddContent(220, L["AssignedTo"].Value)));
                info.CloseComponent();

                info.OpenComponent<MudText>(222);
                info.AddComponentParameter(223, "Typo", Typo.body2);
                info.AddAttribute(224, "ChildContent", (RenderFragment)(text => text.AddContent(225, ticket.AssignedToName)));
                info.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The status select, priority select and assign button change only local fields; SaveAsync is
    /// the one path that sends them to the server.
    /// </summary>
    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(147);
        builder.AddComponentParameter(148, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(149, "Class", "mb-3 mud-text-secondary");
        builder.AddAttribute(150, "ChildContent", (RenderFragment)(text => text.AddContent(151, L["TicketActions"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudSelect<SupportTicketStatus>>(153);
        builder.AddComponentParameter(154, "Label", CL["Status"].Value);
        builder.AddComponentParameter(155, "Class", "mb-3");
        builder.AddComponentParameter(156, "Variant", Variant.Outlined);
        builder.AddComponentParameter(157, "Value", _newStatus);
        builder.AddComponentParameter(158, "ValueChanged", EventCallback.Factory.Create<SupportTicketStatus>(this, (SupportTicketStatus value) => _newStatus = value));
        builder.AddAttribute(159, "ChildContent", (RenderFragment)(items =>
        {
            // Every value of the enum is offered, each labelled through StatusLabel, so a new enum
            // member appears in the list with its raw name until it gets a localised label.
            foreach (var status in Enum.GetValues<SupportTicketStatus>())
            {
                items.OpenComponent<MudSelectItem<SupportTicketStatus>>(160);
                items.AddComponentParameter(161, "Value", status);
                items.AddAttribute(162, "ChildContent", (RenderFragment)(item => item.AddContent(163, StatusLabel(status))));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudSelect<SupportTicketPriority>>(165);
        builder.AddComponentParameter(166, "Label", CL["Priority"].Value);
        builder.AddComponentParameter(167, "Class", "mb-3");
        builder.AddComponentParameter(168, "Variant", Variant.Outlined);
        builder.AddComponentParameter(169, "Value", _newPriority);
        builder.AddComponentParameter(170, "ValueChanged", EventCallback.Factory.Create<SupportTicketPriority>(this, (SupportTicketPriority value) => _newPriority = value));
        builder.AddAttribute(171, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var priority in Enum.GetValues<SupportTicketPriority>())
            {
                items.OpenComponent<MudSelectItem<SupportTicketPriority>>(172);
                items.AddComponentParameter(173, "Value", priority);
                // Priority options use the enum name, the same text as the header chip.
                items.AddAttribute(174, "ChildContent", (RenderFragment)(item => item.AddContent(175, priority.ToString())));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(177);
        builder.AddComponentParameter(178, "Variant", Variant.Outlined);
        builder.AddComponentParameter(179, "Color", Color.Primary);
        builder.AddComponentParameter(180, "FullWidth", true);
        builder.AddComponentParameter(181, "StartIcon", AssignIcon);
        builder.AddComponentParameter(182, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AssignToMe));
        builder.AddComponentParameter(183, "Class", "mb-4");
        builder.AddComponentParameter(184, "data-testid", "ticket-assign-me");
        builder.AddAttribute(185, "ChildContent", (RenderFragment)(button =>
            button.AddContent(186, _assignedToMe ? L["AssignedToMe"].Value : L["AssignToMe"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(188);
        builder.AddComponentParameter(189, "Color", Color.Primary);
        builder.AddComponentParameter(190, "Variant", Variant.Filled);
        builder.AddComponentParameter(191, "FullWidth", true);
        builder.AddComponentParameter(192, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        builder.AddComponentParameter(193, "Disabled", _saving);
        builder.AddComponentParameter(194, "data-testid", "ticket-save");
        builder.AddAttribute(195, "ChildContent", (RenderFragment)(button =>
            button.AddContent(196, _saving ? CL["Loading"].Value : CL["Save"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on first render and again whenever the route parameter changes, so moving to another
    /// ticket id with the same component instance reloads the data.
    /// </summary>
    protected override async Task OnParametersSetAsync() => await LoadAsync();

    /// <summary>
    /// Loads the ticket and, only when a ticket came back, seeds the edit fields and resolves the
    /// current user id.
    /// </summary>
    private async Task LoadAsync()
    {
        _loading = true;
        try
        {
            _detail = await Api.GetHandlerTicketDetailAsync(true, TicketId);
        }
        catch (Exception ex)
        {
            // A failed fetch is logged as a warning and ends in the not-found view; the edit
            // fields and _myUserId keep whatever values they held before.
            Logger.LogWarning(ex, "Support.HandlerTicketDetail.Load failed ticketId={TicketId}", TicketId);
            _detail = null;
            _loading = false;
            return;
        }

        if (_detail is not null)
        {
            _newStatus = _detail.Ticket.Status;
            _newPriority = _detail.Ticket.Priority;
            _assignee = _detail.Ticket.AssignedToUserId;

            // Resolving the user runs in its own try so a failure here still leaves the ticket
            // visible; only AssignToMe and the assigned-to-me label depend on it.
            try
            {
                var me = await Me.GetMeAsync();
                // A null result from GetMeAsync leaves _myUserId null.
                _myUserId = me?.User.Id;
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, "Support.HandlerTicketDetail.ResolveMe failed ticketId={TicketId}", TicketId);
            }
        }

        _loading = false;
    }

    /// <summary>
    /// Changes only the local assignee; the change reaches the server when SaveAsync runs.
    /// </summary>
    private void AssignToMe()
    {
        if (_myUserId.HasValue)
        {
            _assignee = _myUserId;
        }
    }

    private async Task SendAsync()
    {
        // Repeats the button's disabled rule, so a click that slips through with empty text sends
        // nothing.
        if (string.IsNullOrWhiteSpace(_reply))
        {
            return;
        }

        _sending = true;
        try
        {
            var msg = await Api.PostHandlerTicketMessageAsync(true, TicketId, new TicketMessageCreateDto(_reply, _isInternal));
            // A null result is shown as an error and the typed reply is kept, so the user can
            // retry.
            if (msg is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            Logger.LogInformation("Support.HandlerTicketReply.Send ok ticketId={TicketId} internal={Internal}", TicketId, _isInternal);
            // After a successful post the text is cleared and the toggle returns to a public
            // reply, so the next message does not stay internal by accident.
            _reply = string.Empty;
            _isInternal = false;
            // Reloading fetches the thread with the new message and also resets status, priority
            // and assignee edits to the server's values.
            await LoadAsync();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Support.HandlerTicketReply.Send failed ticketId={TicketId}", TicketId);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            // Runs on every exit path, including the early return for a null result, so the send
            // button never stays locked.
            _sending = false;
        }
    }

    /// <summary>
    /// Sends a partial update built from the difference between the local edit fields and the
    /// loaded ticket, then reloads so the page shows the stored state.
    /// </summary>
    private async Task SaveAsync()
    {
        _saving = true;
        try
        {
            // A field matching the loaded ticket is sent as null; for example, changing only the
            // status from Open to Resolved sends Status Resolved with Priority and
            // AssignedToUserId null. Since AssignToMe is the only way to change _assignee, the
            // assignee field can only differ by becoming the current user's id.
            var dto = new SupportTicketUpdateDto
            {
                Status = _newStatus != _detail!.Ticket.Status ? _newStatus : null,
                Priority = _newPriority != _detail.Ticket.Priority ? _newPriority : null,
                AssignedToUserId = _assignee != _detail.Ticket.AssignedToUserId ? _assignee : null,
            };
            await Api.UpdateHandlerTicketAsync(true, TicketId, dto);
            // The logged values are the DTO fields, so unchanged fields appear as null in the log.
            Logger.LogInformation("Support.HandlerTicketUpdate.Save ok ticketId={TicketId} status={Status} priority={Priority} assignee={Assignee}",
                TicketId, dto.Status, dto.Priority, dto.AssignedToUserId);
            await LoadAsync();
        }
        catch (Exception ex)
        {
            // On failure the local edits are kept and an error snackbar is shown; no reload
            // happens.
            Logger.LogError(ex, "Support.HandlerTicketUpdate.Save failed ticketId={TicketId}", TicketId);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            _saving = false;
        }
    }

    /// <summary>
    /// Gives the avatar letter: a null, empty or whitespace name gives "?", and "  anna" gives "A"
    /// after trimming and upper-casing.
    /// </summary>
    private static string Initial(string name) => string.IsNullOrWhiteSpace(name) ? "?" : name.Trim().Substring(0, 1).ToUpperInvariant();

    /// <summary>
    /// Maps each known status to its localised label; any value not listed falls back to the enum
    /// name.
    /// </summary>
    private string StatusLabel(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => L["StatusOpen"],
        SupportTicketStatus.InProgress => L["StatusInProgress"],
        SupportTicketStatus.WaitingForCustomer => L["StatusWaiting"],
        SupportTicketStatus.Resolved => L["StatusResolved"],
        SupportTicketStatus.Closed => L["StatusClosed"],
        _ => status.ToString(),
    };

    /// <summary>
    /// Chip colours for the status badge: open tickets stand out in the warning colour, resolved
    /// ones show success, and closed or unknown values use the default colour.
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
    /// Chip colours rise with urgency, from default for Low through primary and warning to error
    /// for Urgent; unknown values use the default colour.
    /// </summary>
    private static Color PriorityColor(SupportTicketPriority priority) => priority switch
    {
        SupportTicketPriority.Low => Color.Default,
        SupportTicketPriority.Normal => Color.Primary,
        SupportTicketPriority.High => Color.Warning,
        SupportTicketPriority.Urgent => Color.Error,
        _ => Color.Default,
    };
}
