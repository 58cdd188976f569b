/*
 * Shows one support ticket, chosen by the GUID in the route, as an admin page whose markup is
 * built by hand in BuildRenderTree. OnParametersSetAsync runs LoadAsync, which fetches the ticket
 * detail through the API client, copies its status, priority and assignee into editable fields,
 * and looks up the current user's id. The render tree shows one of three states: a loading
 * skeleton, a not-found message, or the full page with header, message thread, reply form, action
 * sidebar and an optional escalation card. SendAsync, SaveAsync and EscalateAsync each call the
 * API, report the outcome in a snackbar and reload through LoadAsync on success, so the page
 * always redraws from server data. One busy flag per action disables that action's button while
 * its call is running.
 */
using Microsoft.AspNetCore.Components;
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
using SupportTicketDetailRes = Cyvidex.App.Shared.Resources.Pages.Admin.SupportTicketDetail;

namespace Cyvidex.App.Shared.Pages.Admin;

/// <summary>
/// Supportfall — részletek, thread, státusz/prioritás/assignee módosítás,
/// platform escalation.
/// </summary>
[Route("/admin/support-tickets/{TicketId:guid}")]
public class SupportTicketDetail : ComponentBase
{
    /// <summary>
    /// Bound from the {TicketId:guid} route segment, so only URLs whose segment parses as a GUID
    /// reach this page. When the value changes and the component is reused, OnParametersSetAsync
    /// loads the new ticket.
    /// </summary>
    [Parameter] public Guid TicketId { get; set; }

    /// <summary>
    /// CL supplies strings shared across pages (Status, Save, ErrorOccurred and similar), while L
    /// supplies keys specific to this page.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SupportTicketDetailRes> L { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService Dialogs { get; set; } = default!;
    /// <summary>
    /// Used only in LoadAsync to learn the current user's id for the assign-to-me button.
    /// </summary>
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts true so that the first render, which happens before OnParametersSetAsync finishes,
    /// shows the progress bar instead of the not-found state, since _detail is still null at that
    /// point.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Null both before the first load completes and when the API returns no ticket. Once _loading
    /// is false, null means the ticket was not found.
    /// </summary>
    private SupportTicketDetailDto? _detail;

    /// <summary>
    /// One flag per API action. Each is set before its call and cleared in a finally block, and
    /// each disables only its own button: _sending disables Send, _saving disables Save and
    /// _escalating disables Escalate.
    /// </summary>
    private bool _saving, _sending, _escalating;

    // Válasz kártya
    private string _reply = string.Empty;
    /// <summary>
    /// Bound to the toggle group. False posts a public reply and true posts an internal note. It is
    /// reset to false after each successful send.
    /// </summary>
    private bool _isInternal;

    // Módosítás kártya
    private SupportTicketStatus _newStatus;
    private SupportTicketPriority _newPriority;
    /// <summary>
    /// The pending assignee, where null means unassigned. AssignToMe changes it locally, and the
    /// change persists only when the user saves.
    /// </summary>
    private Guid? _assignee;
    /// <summary>
    /// Stays null when GetMeAsync returns null or throws on the first load. In that case AssignToMe
    /// does nothing and _assignedToMe stays false.
    /// </summary>
    private Guid? _myUserId;
    /// <summary>
    /// The HasValue checks matter because two null Guid? values compare equal with ==. Without
    /// them, an unassigned ticket seen by an unknown user would read "assigned to me". The property
    /// reflects the pending _assignee, so the button label flips as soon as AssignToMe runs, before
    /// anything is saved.
    /// </summary>
    private bool _assignedToMe => _assignee.HasValue && _myUserId.HasValue && _assignee == _myUserId;

    /// <summary>
    /// The integer sequence numbers are fixed per source position, and Blazor's diffing relies on
    /// them staying stable between renders. Inside loops the same numbers repeat for each item,
    /// which is expected. Every Open call must be matched by a Close in the same order, or the
    /// frame tree becomes unbalanced.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The whole page is passed to AdminGuard as its ChildContent fragment. That fragment reads
        // the current fields each time it runs, so field changes show up on the next render.
        builder.OpenComponent<AdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            // The three states are mutually exclusive and chosen in this order: loading first,
            // then not found, then the full page. The early returns leave the builder balanced
            // because each component opened in a branch is closed before the return.
            if (_loading)
            {
                content.OpenComponent<MudProgressLinear>(2);
                content.AddComponentParameter(3, "Indeterminate", true);
                content.AddComponentParameter(4, "Color", Color.Primary);
                content.AddComponentParameter(5, "Class", "mb-4");
                content.CloseComponent();
                content.OpenComponent<MudSkeleton>(7);
                content.AddComponentParameter(8, "Height", "200px");
                content.AddComponentParameter(9, "SkeletonType", SkeletonType.Rectangle);
                content.CloseComponent();
                return;
            }

            if (_detail is null)
            {
                content.OpenComponent<EmptyState>(10);
                content.AddComponentParameter(11, "Icon",
                    "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>");
                // .Value passes a plain string, because AddComponentParameter takes an object and
                // would otherwise pass the LocalizedString itself to a string parameter.
                content.AddComponentParameter(12, "Message", L["TicketNotFound"].Value);
                content.AddAttribute(13, "Cta", (RenderFragment)(cta =>
                {
                    cta.OpenComponent<MudButton>(14);
                    cta.AddComponentParameter(15, "Href", "/admin/support-tickets");
                    cta.AddComponentParameter(16, "Variant", Variant.Outlined);
                    cta.AddAttribute(17, "ChildContent", (RenderFragment)(b => b.AddContent(18, CL["SupportTickets"].Value)));
                    cta.CloseComponent();
                }));
                content.CloseComponent();
                return;
            }

            // Captured once per render. All nested fragments below read this local instead of
            // dereferencing _detail again.
            var ticket = _detail.Ticket;

            // Fejléc
            content.OpenElement(19, "div");
            content.AddAttribute(20, "class", "d-flex align-center mb-4 gap-2 flex-wrap");

            content.OpenComponent<MudIconButton>(21);
            content.AddComponentParameter(22, "Icon",
                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>");
            content.AddComponentParameter(23, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/admin/support-tickets")));
            content.CloseComponent();

            content.OpenComponent<MudText>(25);
            content.AddComponentParameter(26, "Typo", Typo.h5);
            content.AddComponentParameter(27, "Class", "flex-grow-1");
            content.AddAttribute(28, "ChildContent", (RenderFragment)(b =>
            {
                // Renders a title such as "#42 — Login fails". The dash goes in as raw markup,
                // while the ticket number and subject go through AddContent, which HTML-encodes
                // them.
                b.AddContent(29, "#");
                b.AddContent(30, ticket.TicketNumber);
                b.AddMarkupContent(31, " — ");
                b.AddContent(32, ticket.Subject);
            }));
            content.CloseComponent();

            content.OpenComponent<MudChip<string>>(34);
            // StatusColor picks the chip color, so for example a Resolved ticket gets
            // Color.Success. The label comes from StatusLabel, which localizes it.
            content.AddComponentParameter(35, "Color", (Color?)StatusColor(ticket.Status));
            content.AddComponentParameter(36, "Variant", (Variant?)Variant.Filled);
            content.AddComponentParameter(37, "Size", (Size?)Size.Small);
            content.AddAttribute(38, "ChildContent", (RenderFragment)(b => b.AddContent(39, StatusLabel(ticket.Status))));
            content.CloseComponent();

            content.OpenComponent<MudChip<string>>(41);
            content.AddComponentParameter(42, "Color", (Color?)PriorityColor(ticket.Priority));
            content.AddComponentParameter(43, "Variant", (Variant?)Variant.Outlined);
            content.AddComponentParameter(44, "Size", (Size?)Size.Small);
            // The priority chip shows the raw enum name, not a localized label, unlike the status
            // chip.
            content.AddAttribute(45, "ChildContent", (RenderFragment)(b => b.AddContent(46, ticket.Priority.ToString())));
            content.CloseComponent();

            content.CloseElement();

            // Shown only for escalated tickets. When HandledBy is Platform the banner says the
            // ticket went to the platform. Otherwise it uses the EscalatedFromOrg text, formatted
            // with the requester's name.
            if (ticket.IsEscalated)
            {
                content.OpenComponent<MudAlert>(47);
                content.AddComponentParameter(48, "Severity", Severity.Warning);
                content.AddComponentParameter(49, "Dense", true);
                content.AddComponentParameter(50, "Class", "mb-4");
                content.AddComponentParameter(51, "Icon",
                    "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 12l1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8z\"/>");
                content.AddComponentParameter(52, "data-testid", "ticket-escalated-banner");
                content.AddAttribute(53, "ChildContent", (RenderFragment)(b => b.AddContent(54,
                    ticket.HandledBy == SupportTicketHandler.Platform
                        ? L["EscalatedToPlatform"].Value
                        : L["EscalatedFromOrg", ticket.RequesterName].Value)));
                content.CloseComponent();
            }

            content.OpenComponent<MudGrid>(55);
            content.AddComponentParameter(56, "Spacing", 3);
            // On small screens both columns take the full width (xs 12) and stack. From md upward
            // they split 8 and 4 into the thread column and the sidebar.
            content.AddAttribute(57, "ChildContent", (RenderFragment)(grid =>
            {
                // Thread + válasz
                grid.OpenComponent<MudItem>(58);
                grid.AddComponentParameter(59, "xs", 12);
                grid.AddComponentParameter(60, "md", 8);
                grid.AddAttribute(61, "ChildContent", (RenderFragment)(left =>
                {
                    left.OpenComponent<MudPaper>(62);
                    left.AddComponentParameter(63, "Elevation", 2);
                    left.AddComponentParameter(64, "Class", "pa-4 mb-4");
                    left.AddComponentParameter(65, "Style", "border-radius: 16px;");
                    left.AddAttribute(66, "ChildContent", (RenderFragment)(thread =>
                    {
                        // Messages render in the order the DTO lists them; no sorting is done
                        // here.
                        foreach (var msg in _detail.Messages)
                        {
                            var isInternal = msg.IsInternal;
                            thread.OpenElement(67, "div");
                            // Internal notes get an extra class, a warning-hover background and a
                            // separate test id. Public messages get an empty class suffix and
                            // style, so the two kinds can be told apart both visually and in
                            // tests.
                            thread.AddAttribute(68, "class", "mb-4 pa-3 " + (isInternal ? "ticket-internal-note" : string.Empty));
                            thread.AddAttribute(69, "style", isInternal ? "background: var(--mud-palette-warning-hover); border-radius: 12px;" : string.Empty);
                            thread.AddAttribute(70, "data-testid", isInternal ? "ticket-message-internal" : "ticket-message");

                            thread.OpenElement(71, "div");
                            thread.AddAttribute(72, "class", "d-flex align-center gap-2 mb-1 flex-wrap");

                            thread.OpenComponent<MudAvatar>(73);
                            thread.AddComponentParameter(74, "Size", Size.Small);
                            // The avatar is primary-colored for the viewer's own messages (IsMine)
                            // and default-colored for everyone else's.
                            thread.AddComponentParameter(75, "Color", msg.IsMine ? Color.Primary : Color.Default);
                            thread.AddAttribute(76, "ChildContent", (RenderFragment)(b => b.AddContent(77, Initial(msg.AuthorName))));
                            thread.CloseComponent();

                            thread.OpenComponent<MudText>(79);
                            thread.AddComponentParameter(80, "Typo", Typo.subtitle2);
                            thread.AddAttribute(81, "ChildContent", (RenderFragment)(b => b.AddContent(82, msg.AuthorName)));
                            thread.CloseComponent();

                            if (isInternal)
                            {
                                thread.OpenComponent<MudChip<string>>(83);
                                thread.AddComponentParameter(84, "Size", (Size?)Size.Small);
                                thread.AddComponentParameter(85, "Color", (Color?)Color.Warning);
                                thread.AddComponentParameter(86, "Variant", (Variant?)Variant.Filled);
                                thread.AddAttribute(87, "ChildContent", (RenderFragment)(b => b.AddContent(88, L["InternalNote"].Value)));
                                thread.CloseComponent();
                            }

                            thread.OpenComponent<MudText>(89);
                            thread.AddComponentParameter(90, "Typo", Typo.caption);
                            thread.AddComponentParameter(91, "Class", "mud-text-secondary");
                            thread.AddAttribute(92, "ChildContent", (RenderFragment)(b =>
                                b.AddContent(93, msg.CreatedAt.ToLocalTime().ToString("MMM d, yyyy HH:mm"))));
                            thread.CloseComponent();

                            thread.CloseElement();

                            thread.OpenComponent<MudText>(95);
                            thread.AddComponentParameter(96, "Typo", Typo.body2);
                            // pre-wrap keeps the line breaks and repeated spaces typed into the
                            // message body.
                            thread.AddComponentParameter(97, "Style", "white-space: pre-wrap;");
                            thread.AddComponentParameter(98, "Class", "ml-9");
                            thread.AddAttribute(99, "ChildContent", (RenderFragment)(b => b.AddContent(100, msg.Body)));
                            thread.CloseComponent();

                            thread.CloseElement();
                        }
                    }));
                    left.CloseComponent();

                    // The reply card is rendered only when the server reports ViewerCanReply, so
                    // users who cannot reply never see the input.
                    if (_detail.ViewerCanReply)
                    {
                        left.OpenComponent<MudPaper>(101);
                        left.AddComponentParameter(102, "Elevation", 2);
                        left.AddComponentParameter(103, "Class", "pa-4");
                        left.AddComponentParameter(104, "Style", "border-radius: 16px;");
                        left.AddAttribute(105, "ChildContent", (RenderFragment)(reply =>
                        {
                            reply.OpenComponent<MudTextField<string>>(106);
                            reply.AddComponentParameter(107, "Label", L["ReplyLabel"].Value);
                            reply.AddComponentParameter(108, "Placeholder", L["ReplyPlaceholder"].Value);
                            reply.AddComponentParameter(109, "Lines", 3);
                            reply.AddComponentParameter(110, "Variant", Variant.Outlined);
                            reply.AddComponentParameter(111, "Class", "mb-3");
                            reply.AddComponentParameter(112, "data-testid", "ticket-reply-input");
                            reply.AddComponentParameter(113, "Value", _reply);
                            // This is two-way binding written by hand. Because the callback is
                            // created with this as receiver, the component re-renders after each
                            // change, which keeps the Send button's disabled state in step with
                            // the text.
                            reply.AddComponentParameter(114, "ValueChanged",
                                EventCallback.Factory.Create<string>(this, value => _reply = value));
                            reply.CloseComponent();

                            reply.OpenElement(116, "div");
                            reply.AddAttribute(117, "class", "d-flex align-center justify-space-between flex-wrap gap-2");

                            // The two items carry false and true, so the selected item writes
                            // straight into _isInternal through ValueChanged.
                            reply.OpenComponent<MudToggleGroup<bool>>(118);
                            reply.AddComponentParameter(119, "Size", Size.Small);
                            reply.AddComponentParameter(120, "CheckMark", false);
                            reply.AddComponentParameter(121, "data-testid", "ticket-reply-internal-toggle");
                            reply.AddComponentParameter(122, "Value", _isInternal);
                            reply.AddComponentParameter(123, "ValueChanged",
                                EventCallback.Factory.Create<bool>(this, value => _isInternal = value));
                            reply.AddAttribute(124, "ChildContent", (RenderFragment)(toggle =>
                            {
                                toggle.OpenComponent<MudToggleItem<bool>>(125);
                                toggle.AddComponentParameter(126, "Value", false);
                                toggle.AddComponentParameter(127, "Text", L["PublicReply"].Value);
                                toggle.CloseComponent();

                                toggle.OpenComponent<MudToggleItem<bool>>(129);
                                toggle.AddComponentParameter(130, "Value", true);
                                toggle.AddComponentParameter(131, "Text", L["InternalNote"].Value);
                                toggle.CloseComponent();
                            }));
                            reply.CloseComponent();

                            reply.OpenComponent<MudButton>(133);
                            reply.AddComponentParameter(134, "Color", Color.Primary);
                            reply.AddComponentParameter(135, "Variant", Variant.Filled);
                            reply.AddComponentParameter(136, "EndIcon",
                                "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M2.01 21L23 12 2.01 3 2 10l15 2-15 2z\"/>");
                            reply.AddComponentParameter(137, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendAsync));
                            // Send is disabled while a send is running or while the reply is empty
                            // or whitespace only. SendAsync repeats the whitespace check in case
                            // it is reached another way.
                            reply.AddComponentParameter(138, "Disabled", _sending || string.IsNullOrWhiteSpace(_reply));
                            reply.AddComponentParameter(139, "data-testid", "ticket-reply-send");
                            reply.AddAttribute(140, "ChildContent", (RenderFragment)(b => b.AddContent(141, L["Send"].Value)));
                            reply.CloseComponent();

                            reply.CloseElement();
                        }));
                        left.CloseComponent();
                    }
                }));
                grid.CloseComponent();

                // Oldalsáv
                grid.OpenComponent<MudItem>(143);
                grid.AddComponentParameter(144, "xs", 12);
                grid.AddComponentParameter(145, "md", 4);
                grid.AddAttribute(146, "ChildContent", (RenderFragment)(right =>
                {
                    right.OpenComponent<MudPaper>(147);
                    right.AddComponentParameter(148, "Class", "pa-5");
                    right.AddComponentParameter(149, "Elevation", 2);
                    right.AddComponentParameter(150, "Style", "border-radius: 16px;");
                    right.AddAttribute(151, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudText>(152);
                        actions.AddComponentParameter(153, "Typo", Typo.subtitle2);
                        actions.AddComponentParameter(154, "Class", "mb-3 mud-text-secondary");
                        actions.AddAttribute(155, "ChildContent", (RenderFragment)(b => b.AddContent(156, L["TicketActions"].Value)));
                        actions.CloseComponent();

                        actions.OpenComponent<MudSelect<SupportTicketStatus>>(158);
                        actions.AddComponentParameter(159, "Label", CL["Status"].Value);
                        actions.AddComponentParameter(160, "Class", "mb-3");
                        actions.AddComponentParameter(161, "Variant", Variant.Outlined);
                        // Options come from Enum.GetValues, so any new status member appears here
                        // automatically. Its label falls back to the enum name through
                        // StatusLabel's default arm.
                        actions.AddComponentParameter(162, "Value", _newStatus);
                        actions.AddComponentParameter(163, "ValueChanged",
                            EventCallback.Factory.Create<SupportTicketStatus>(this, value => _newStatus = value));
                        actions.AddAttribute(164, "ChildContent", (RenderFragment)(items =>
                        {
                            foreach (var status in Enum.GetValues<SupportTicketStatus>())
                            {
                                items.OpenComponent<MudSelectItem<SupportTicketStatus>>(165);
                                items.AddComponentParameter(166, "Value", status);
                                items.AddAttribute(167, "ChildContent", (RenderFragment)(b => b.AddContent(168, StatusLabel(status))));
                                items.CloseComponent();
                            }
                        }));
                        actions.CloseComponent();

                        actions.OpenComponent<MudSelect<SupportTicketPriority>>(170);
                        actions.AddComponentParameter(171, "Label", CL["Priority"].Value);
                        actions.AddComponentParameter(172, "Class", "mb-3");
                        actions.AddComponentParameter(173, "Variant", Variant.Outlined);
                        actions.AddComponentParameter(174, "Value", _newPriority);
                        actions.AddComponentParameter(175, "ValueChanged",
                            EventCallback.Factory.Create<SupportTicketPriority>(this, value => _newPriority = value));
                        actions.AddAttribute(176, "ChildContent", (RenderFragment)(items =>
                        {
                            foreach (var priority in Enum.GetValues<SupportTicketPriority>())
                            {
                                items.OpenComponent<MudSelectItem<SupportTicketPriority>>(177);
                                items.AddComponentParameter(178, "Value", priority);
                                items.AddAttribute(179, "ChildContent", (RenderFragment)(b => b.AddContent(180, priority.ToString())));
                                items.CloseComponent();
                            }
                        }));
                        actions.CloseComponent();

                        actions.OpenComponent<MudButton>(182);
                        actions.AddComponentParameter(183, "Variant", Variant.Outlined);
                        actions.AddComponentParameter(184, "Color", Color.Primary);
                        actions.AddComponentParameter(185, "FullWidth", true);
                        actions.AddComponentParameter(186, "StartIcon",
                            "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm-9-2V7H4v3H1v2h3v3h2v-3h3v-2H6zm9 4c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>");
                        // AssignToMe only sets _assignee on the page. The assignee stays unchanged
                        // on the server until Save is clicked, although the label switches
                        // immediately.
                        actions.AddComponentParameter(187, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AssignToMe));
                        actions.AddComponentParameter(188, "Class", "mb-4");
                        actions.AddComponentParameter(189, "data-testid", "ticket-assign-me");
                        actions.AddAttribute(190, "ChildContent", (RenderFragment)(b =>
                            b.AddContent(191, _assignedToMe ? L["AssignedToMe"].Value : L["AssignToMe"].Value)));
                        actions.CloseComponent();

                        actions.OpenComponent<MudButton>(193);
                        actions.AddComponentParameter(194, "Color", Color.Primary);
                        actions.AddComponentParameter(195, "Variant", Variant.Filled);
                        actions.AddComponentParameter(196, "FullWidth", true);
                        actions.AddComponentParameter(197, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
                        // Save stays disabled, and its label reads Loading, from the moment
                        // SaveAsync starts until its finally block runs.
                        actions.AddComponentParameter(198, "Disabled", _saving);
                        actions.AddComponentParameter(199, "data-testid", "ticket-save");
                        actions.AddAttribute(200, "ChildContent", (RenderFragment)(b =>
                            b.AddContent(201, _saving ? CL["Loading"].Value : CL["Save"].Value)));
                        actions.CloseComponent();
                    }));
                    right.CloseComponent();

                    right.OpenComponent<MudPaper>(203);
                    right.AddComponentParameter(204, "Class", "pa-5 mt-3");
                    right.AddComponentParameter(205, "Elevation", 2);
                    right.AddComponentParameter(206, "Style", "border-radius: 16px;");
                    right.AddAttribute(207, "ChildContent", (RenderFragment)(people =>
                    {
                        people.OpenComponent<MudText>(208);
                        people.AddComponentParameter(209, "Typo", Typo.subtitle2);
                        people.AddComponentParameter(210, "Class", "mb-2 mud-text-secondary");
                        people.AddAttribute(211, "ChildContent", (RenderFragment)(b => b.AddContent(212, CL["Requester"].Value)));
                        people.CloseComponent();

                        people.OpenComponent<MudText>(214);
                        people.AddComponentParameter(215, "Typo", Typo.body2);
                        people.AddAttribute(216, "ChildContent", (RenderFragment)(b => b.AddContent(217, ticket.RequesterName)));
                        people.CloseComponent();

                        // This block shows the assignee name saved on the server, not the pending
                        // _assignee, so it changes only after a save and reload.
                        if (ticket.AssignedToName != null)
                        {
                            people.OpenComponent<MudDivider>(218);
                            people.AddComponentParameter(219, "Class", "my-2");
                            people.CloseComponent();

                            people.OpenComponent<MudText>(221);
                            people.AddComponentParameter(222, "Typo", Typo.subtitle2);
                            people.AddComponentParameter(223, "Class", "mb-1 mud-text-secondary");
                            people.AddAttribute(224, "ChildContent", (RenderFragment)(b => b.AddContent(225, L["AssignedTo"].Value)));
                            people.CloseComponent();

                            people.OpenComponent<MudText>(227);
                            people.AddComponentParameter(228, "Typo", Typo.body2);
                            people.AddAttribute(229, "ChildContent", (RenderFragment)(b => b.AddContent(230, ticket.AssignedToName)));
                            people.CloseComponent();
                        }
                    }));
                    right.CloseComponent();

                    // The escalation card appears only when the server reports ViewerCanEscalate.
                    if (_detail.ViewerCanEscalate)
                    {
                        right.OpenComponent<MudPaper>(231);
                        right.AddComponentParameter(232, "Class", "pa-5 mt-3");
                        right.AddComponentParameter(233, "Elevation", 2);
                        right.AddComponentParameter(234, "Style", "border-radius: 16px;");
                        right.AddAttribute(235, "ChildContent", (RenderFragment)(escalate =>
                        {
                            escalate.OpenComponent<MudText>(236);
                            escalate.AddComponentParameter(237, "Typo", Typo.subtitle2);
                            escalate.AddComponentParameter(238, "Class", "mb-2 mud-text-secondary");
                            escalate.AddAttribute(239, "ChildContent", (RenderFragment)(b => b.AddContent(240, L["EscalateTitle"].Value)));
                            escalate.CloseComponent();

                            escalate.OpenComponent<MudText>(242);
                            escalate.AddComponentParameter(243, "Typo", Typo.caption);
                            escalate.AddComponentParameter(244, "Class", "mud-text-secondary d-block mb-3");
                            escalate.AddAttribute(245, "ChildContent", (RenderFragment)(b => b.AddContent(246, L["EscalateHint"].Value)));
                            escalate.CloseComponent();

                            escalate.OpenComponent<MudButton>(248);
                            escalate.AddComponentParameter(249, "Color", Color.Error);
                            escalate.AddComponentParameter(250, "Variant", Variant.Outlined);
                            escalate.AddComponentParameter(251, "FullWidth", true);
                            escalate.AddComponentParameter(252, "StartIcon",
                                "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 12l1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8z\"/>");
                            escalate.AddComponentParameter(253, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EscalateAsync));
                            escalate.AddComponentParameter(254, "Disabled", _escalating);
                            escalate.AddComponentParameter(255, "data-testid", "ticket-escalate");
                            escalate.AddAttribute(256, "ChildContent", (RenderFragment)(b => b.AddContent(257, L["EscalateToPlatform"].Value)));
                            escalate.CloseComponent();
                        }));
                        right.CloseComponent();
                    }
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on first render and again whenever parameters change, so moving to another ticket id
    /// while the component stays in place reloads the data.
    /// </summary>
    protected override async Task OnParametersSetAsync() => await LoadAsync();

    /// <summary>
    /// Loads the ticket with platform set to false. Setting _loading first means that, when Blazor
    /// re-renders at the first await, the skeleton replaces the page. This includes reloads started
    /// from Send, Save or Escalate.
    /// </summary>
    private async Task LoadAsync()
    {
        _loading = true;
        _detail = await Api.GetHandlerTicketDetailAsync(platform: false, TicketId);
        if (_detail is not null)
        {
            // Seeding these fields discards any unsaved select changes or assign-to-me click, so
            // after a successful action the form matches the server.
            _newStatus = _detail.Ticket.Status;
            _newPriority = _detail.Ticket.Priority;
            _assignee = _detail.Ticket.AssignedToUserId;
            // A failure in GetMeAsync is swallowed, so the page still renders. _myUserId keeps its
            // earlier value, which on the first load is null.
            try
            {
                var me = await Me.GetMeAsync();
                _myUserId = me?.User.Id;
            }
            catch { }
        }
        _loading = false;
    }

    /// <summary>
    /// Has no effect when the user id is unknown. Otherwise it only changes the pending assignee
    /// and makes no API call.
    /// </summary>
    private void AssignToMe()
    {
        if (_myUserId is not null) _assignee = _myUserId;
    }

    /// <summary>
    /// Posts the reply text with the internal flag. A null result shows an error and keeps the text
    /// so the user can retry. On success it clears the text, switches the toggle back to public and
    /// reloads the thread. Any exception shows the same error, and _sending is always cleared.
    /// </summary>
    private async Task SendAsync()
    {
        if (string.IsNullOrWhiteSpace(_reply)) return;
        _sending = true;
        try
        {
            var created = await Api.PostHandlerTicketMessageAsync(platform: false, TicketId,
                new TicketMessageCreateDto(_reply, IsInternal: _isInternal));
            if (created is null)
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            else
            {
                _reply = string.Empty;
                _isInternal = false;
                await LoadAsync();
            }
        }
        catch
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally { _sending = false; }
    }

    /// <summary>
    /// Sends status, priority and assignee together in one update, even if only one of them
    /// changed; a null assignee is sent as null. Success shows Updated and reloads, while a null
    /// result shows a generic error.
    /// </summary>
    private async Task SaveAsync()
    {
        if (_detail is null) return;
        _saving = true;
        try
        {
            var updated = await Api.UpdateHandlerTicketAsync(platform: false, TicketId,
                new SupportTicketUpdateDto(_newStatus, _newPriority, AssignedToUserId: _assignee));
            if (updated is not null)
            {
                Snackbar.Add(CL["Updated"], Severity.Success);
                await LoadAsync();
            }
            else
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        catch (InvalidOperationException)
        {
            Snackbar.Add(L["RefreshAndRetry"], Severity.Warning);
        }
        catch
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally { _saving = false; }
    }

    /// <summary>
    /// Opens the escalation dialog and waits for it to close. It proceeds only when the dialog was
    /// not cancelled and returned a non-blank string reason. _escalating is set only after the
    /// dialog closes, so the button is not disabled while the dialog is open.
    /// </summary>
    private async Task EscalateAsync()
    {
        var dialog = await Dialogs.ShowAsync<EscalateTicketDialog>(L["EscalateToPlatform"]);
        var result = await dialog.Result;
        if (result is null || result.Canceled || result.Data is not string reason || string.IsNullOrWhiteSpace(reason))
            return;

        _escalating = true;
        try
        {
            // Unlike the other API calls, this one has no platform argument and returns a bool.
            // False shows a generic error, and true shows a success message and reloads.
            var ok = await Api.EscalateSupportTicketAsync(TicketId, new TicketEscalateDto(reason));
            if (ok)
            {
                Snackbar.Add(L["EscalateSuccess"], Severity.Success);
                await LoadAsync();
            }
            else
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        catch
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally { _escalating = false; }
    }

    /// <summary>
    /// Trims the name and returns its first character in upper case, so " x-ray team" becomes "X".
    /// Null, empty or whitespace-only names become "?". After that check the trimmed string has at
    /// least one character, so the range slice does not throw.
    /// </summary>
    private static string Initial(string name) =>
        string.IsNullOrWhiteSpace(name) ? "?" : name.Trim()[..1].ToUpperInvariant();

    /// <summary>
    /// Maps each status to its localizer key; note that WaitingForCustomer uses the key
    /// StatusWaiting. Any unmapped value falls back to the enum name, and each LocalizedString
    /// converts to a string implicitly.
    /// </summary>
    private string StatusLabel(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => L["StatusOpen"],
        SupportTicketStatus.InProgress => L["StatusInProgress"],
        SupportTicketStatus.WaitingForCustomer => L["StatusWaiting"],
        SupportTicketStatus.Resolved => L["StatusResolved"],
        SupportTicketStatus.Closed => L["StatusClosed"],
        _ => status.ToString()
    };

    /// <summary>
    /// Sets the header chip color per status, such as Warning for Open and Success for Resolved.
    /// Closed and any unmapped status use Default.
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
    /// Urgent maps to Error, High to Warning and Normal to Primary. Every other priority value
    /// falls through to Default.
    /// </summary>
    private static Color PriorityColor(SupportTicketPriority priority) => priority switch
    {
        SupportTicketPriority.Urgent => Color.Error,
        SupportTicketPriority.High => Color.Warning,
        SupportTicketPriority.Normal => Color.Primary,
        _ => Color.Default
    };
}
