/*
 * Shows one support ticket's message thread for the signed-in user and lets them post a reply.
 * OnParametersSetAsync runs LoadAsync, which fetches the ticket detail into _detail and toggles
 * _loading. BuildRenderTree then picks one of three views from those two fields: a progress bar, a
 * not-found panel, or the thread with a reply form. The reply box writes into _reply, and the send
 * button calls SendAsync, which posts the draft, clears it on success and reloads the whole detail
 * so the new message comes from the server's copy. _sending and _reply together decide whether the
 * send button is enabled.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Support;

/// <summary>
/// One support ticket and its conversation, loaded through
/// <see cref="ICyvidexApiClient.GetMyTicketDetailAsync"/>; replies are posted through
/// <see cref="ICyvidexApiClient.PostMyTicketMessageAsync"/>.
/// </summary>
[Route("/support/{TicketId:guid}")]
public class TicketThread : ComponentBase
{
    /// <summary>
    /// Inline SVG markup passed as the Icon of the not-found EmptyState panel.
    /// </summary>
    private const string HelpIconSvg =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11 18h2v-2h-2v2zm1-16C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm0-14c-2.21 0-4 1.79-4 4h2c0-1.1.9-2 2-2s2 .9 2 2c0 2-3 1.75-3 5h2c0-2.25 3-2.5 3-5 0-2.21-1.79-4-4-4z\"/>";

    /// <summary>
    /// Inline SVG markup used as the send button's EndIcon.
    /// </summary>
    private const string SendIconSvg =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M2.01 21L23 12 2.01 3 2 10l15 2-15 2z\"/>";

    /// <summary>
    /// Bound from the route's guid segment, so a malformed id never reaches this page; each new
    /// value re-runs OnParametersSetAsync and so a fresh load.
    /// </summary>
    [Parameter]
    public Guid TicketId { get; set; }

    [Inject]
    private ILogger<TicketThread> Logger { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Resources.Common> CL { get; set; } = default!;

    [Inject]
    private IStringLocalizer<Resources.Pages.Support.TicketThread> L { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Null both when the API returns nothing and when the load throws, so either case renders the
    /// same not-found panel.
    /// </summary>
    private SupportTicketDetailDto? _detail;
    /// <summary>
    /// Starts true so the first render, made before the fetch completes, shows the progress bar
    /// rather than briefly showing the not-found panel.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Current reply draft, kept in step with the text field through ValueChanged; cleared only
    /// after a successful post.
    /// </summary>
    private string _reply = string.Empty;
    /// <summary>
    /// True while a post is in flight; it feeds the send button's Disabled state so a second click
    /// cannot start another post.
    /// </summary>
    private bool _sending;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, (string)CL["AppTitle"]);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, (string)CL["Support"]);
        }));
        builder.CloseComponent();

        // While loading, only the page title and the progress bar render; the early return skips
        // everything below.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(5);
            builder.AddComponentParameter(6, "Indeterminate", true);
            builder.AddComponentParameter(7, "Color", Color.Primary);
            builder.AddComponentParameter(8, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // Loading has finished with no detail, either because the API returned null or because
        // LoadAsync caught an exception; a back link to the support list is offered.
        if (_detail is null)
        {
            builder.OpenComponent<MudPaper>(9);
            builder.AddComponentParameter(10, "Class", "x-glass pa-5 mb-4");
            builder.AddComponentParameter(11, "Elevation", 0);
            builder.AddComponentParameter(12, "Style", "border-radius: 20px;");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<EmptyState>(14);
                paper.AddComponentParameter(15, "Icon", HelpIconSvg);
                paper.AddComponentParameter(16, "Message", L["NotFound"].Value);
                paper.CloseComponent();

                paper.OpenElement(18, "div");
                paper.AddAttribute(19, "class", "d-flex justify-center mt-3");
                paper.OpenComponent<PageBackLink>(20);
                paper.AddComponentParameter(21, "Href", "/support");
                paper.AddComponentParameter(22, "Label", (string)L["BackToSupport"]);
                paper.CloseComponent();
                paper.CloseElement();
            }));
            builder.CloseComponent();
            return;
        }

        var ticket = _detail.Ticket;

        builder.OpenComponent<PageBackLink>(23);
        builder.AddComponentParameter(24, "Href", "/support");
        builder.AddComponentParameter(25, "Label", (string)L["BackToSupport"]);
        builder.AddComponentParameter(26, "Class", "mb-3");
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(27);
        // The title is the ticket number with a leading '#', so TicketNumber 1042 shows as
        // "#1042", and the subject becomes the subtitle.
        builder.AddComponentParameter(28, "Title", $"#{ticket.TicketNumber}");
        builder.AddComponentParameter(29, "Subtitle", ticket.Subject);
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(shell =>
        {
            shell.OpenElement(31, "div");
            shell.AddAttribute(32, "class", "d-flex align-center gap-2 mb-4 flex-wrap");
            shell.OpenComponent<MudChip<string>>(33);
            shell.AddComponentParameter(34, "Size", (Size?)Size.Small);
            // StatusColor and StatusLabel map each known status to a colour and a localized text;
            // any other enum value falls back to Color.Default and the value's enum name.
            shell.AddComponentParameter(35, "Color", (Color?)StatusColor(ticket.Status));
            shell.AddComponentParameter(36, "Variant", (Variant?)Variant.Filled);
            shell.AddAttribute(37, "ChildContent", (RenderFragment)(chip =>
                chip.AddContent(38, StatusLabel(ticket.Status))));
            shell.CloseComponent();
            shell.CloseElement();

            shell.OpenComponent<MudPaper>(40);
            shell.AddComponentParameter(41, "Elevation", 1);
            shell.AddComponentParameter(42, "Class", "pa-4 mb-4");
            shell.AddComponentParameter(43, "Style", "border-radius: 16px;");
            shell.AddAttribute(44, "ChildContent", (RenderFragment)(paper =>
            {
                // One block per message, in the order the API returns them; an empty list leaves
                // the paper empty.
                foreach (var msg in _detail.Messages)
                {
                    paper.OpenElement(45, "div");
                    paper.AddAttribute(46, "class", "mb-4");
                    paper.AddAttribute(47, "data-testid", "ticket-message");

                    paper.OpenElement(48, "div");
                    paper.AddAttribute(49, "class", "d-flex align-center gap-2 mb-1");

                    paper.OpenComponent<MudAvatar>(50);
                    paper.AddComponentParameter(51, "Size", Size.Small);
                    // Messages flagged IsMine get the primary colour and all others the default,
                    // which sets the user's own replies apart.
                    paper.AddComponentParameter(52, "Color", msg.IsMine ? Color.Primary : Color.Default);
                    paper.AddAttribute(53, "ChildContent", (RenderFragment)(avatar =>
                        avatar.AddContent(54, Initial(msg.AuthorName))));
                    paper.CloseComponent();

                    paper.OpenComponent<MudText>(56);
                    paper.AddComponentParameter(57, "Typo", Typo.subtitle2);
                    paper.AddAttribute(58, "ChildContent", (RenderFragment)(author =>
                        author.AddContent(59, msg.AuthorName)));
                    paper.CloseComponent();

                    paper.OpenComponent<MudText>(61);
                    paper.AddComponentParameter(62, "Typo", Typo.caption);
                    paper.AddComponentParameter(63, "Class", "mud-text-secondary");
                    paper.AddAttribute(64, "ChildContent", (RenderFragment)(when =>
                        when.AddContent(65, msg.CreatedAt.ToLocalTime().ToString("MMM d, yyyy HH:mm"))));
                    paper.CloseComponent();

                    paper.CloseElement();

                    paper.OpenComponent<MudText>(67);
                    paper.AddComponentParameter(68, "Typo", Typo.body2);
                    // pre-wrap keeps the line breaks and spacing the author typed in the body.
                    paper.AddComponentParameter(69, "Style", "white-space: pre-wrap;");
                    paper.AddComponentParameter(70, "Class", "ml-9");
                    paper.AddAttribute(71, "ChildContent", (RenderFragment)(body =>
                        body.AddContent(72, msg.Body)));
                    paper.CloseComponent();

                    paper.CloseElement();
                }
            }));
            shell.CloseComponent();

            // The hint appears only for resolved or closed tickets, but the reply form below is
            // rendered for every status.
            if (ticket.Status is SupportTicketStatus.Resolved or SupportTicketStatus.Closed)
            {
                shell.OpenComponent<MudAlert>(73);
                shell.AddComponentParameter(74, "Severity", Severity.Info);
                shell.AddComponentParameter(75, "Dense", true);
                shell.AddComponentParameter(76, "Class", "mb-2");
                shell.AddAttribute(77, "ChildContent", (RenderFragment)(alert =>
                    alert.AddContent(78, (string)L["ReopenHint"])));
                shell.CloseComponent();
            }

            shell.OpenComponent<MudTextField<string>>(79);
            shell.AddComponentParameter(80, "Label", (string)L["ReplyLabel"]);
            shell.AddComponentParameter(81, "Placeholder", (string)L["ReplyPlaceholder"]);
            shell.AddComponentParameter(82, "Lines", 3);
            shell.AddComponentParameter(83, "Variant", Variant.Outlined);
            shell.AddComponentParameter(84, "Class", "mb-2");
            shell.AddAttribute(85, "data-testid", "ticket-reply-input");
            shell.AddComponentParameter(86, "Value", _reply);
            shell.AddComponentParameter(87, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => { _reply = value; }));
            shell.CloseComponent();

            shell.OpenElement(89, "div");
            shell.AddAttribute(90, "class", "d-flex justify-end");
            shell.OpenComponent<MudButton>(91);
            shell.AddComponentParameter(92, "Color", Color.Primary);
            shell.AddComponentParameter(93, "Variant", Variant.Filled);
            shell.AddComponentParameter(94, "EndIcon", SendIconSvg);
            shell.AddComponentParameter(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendAsync));
            // Disabled while a post is in flight or while the draft is empty or whitespace-only;
            // SendAsync repeats the whitespace check as a second guard.
            shell.AddComponentParameter(96, "Disabled", _sending || string.IsNullOrWhiteSpace(_reply));
            shell.AddAttribute(97, "data-testid", "ticket-reply-send");
            shell.AddAttribute(98, "ChildContent", (RenderFragment)(button =>
                button.AddContent(99, (string)L["Send"])));
            shell.CloseComponent();
            shell.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on first render and each time parameters are set, so moving from one ticket route to
    /// another reuses this instance and loads the new TicketId.
    /// </summary>
    protected override async Task OnParametersSetAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        // Reset to true so that a reload starts from the loading state, whether it comes from a
        // parameter change or from SendAsync.
        _loading = true;
        try
        {
            _detail = await Api.GetMyTicketDetailAsync(TicketId);
        }
        catch (Exception ex) // safety-net: API failure → detail stays null (not-found state), logged
        {
            // The exception is logged with the ticket id and then swallowed; the page shows the
            // not-found panel instead of failing.
            Logger.LogWarning(ex, "Support.MyTicketDetail.Load failed ticketId={TicketId}", TicketId);
            _detail = null;
        }

        // Reached after both the success path and the failure path, so the progress bar never
        // stays on after a load attempt ends.
        _loading = false;
    }

    private async Task SendAsync()
    {
        // An empty or whitespace-only draft is ignored without calling the API.
        if (string.IsNullOrWhiteSpace(_reply))
            return;

        _sending = true;
        try
        {
            // Replies from this page are always posted with IsInternal set to false.
            var post = await Api.PostMyTicketMessageAsync(
                TicketId, new TicketMessageCreateDto(_reply, IsInternal: false));
            // A null result counts as a failed send; returning here skips clearing _reply, so the
            // draft stays for a retry.
            if (post is null)
            {
                Snackbar.Add(L["SendError"], Severity.Error);
                return;
            }

            // The draft is cleared only after the post has been accepted.
            Logger.LogInformation("Support.MyTicketReply.Send ok ticketId={TicketId}", TicketId);
            _reply = string.Empty;
            // The whole detail is reloaded rather than the message appended locally, so the thread
            // and the status chip match the server afterwards.
            await LoadAsync();
        }
        catch (Exception ex) // safety-net: send failure logged + generic snackbar; reply draft preserved
        {
            Logger.LogError(ex, "Support.MyTicketReply.Send failed ticketId={TicketId}", TicketId);
            Snackbar.Add(L["SendError"], Severity.Error);
        }
        finally
        {
            // Runs on every exit path, including the null-result return and the exception path, so
            // the button is always enabled again.
            _sending = false;
        }
    }

    /// <summary>First-letter avatar initial for an author name.</summary>
    private static string Initial(string name)
        => string.IsNullOrWhiteSpace(name) ? "?" : name.Trim()[..1].ToUpperInvariant();

    /// <summary>Localized badge label for a ticket lifecycle status.</summary>
    private string StatusLabel(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => L["StatusOpen"],
        SupportTicketStatus.InProgress => L["StatusInProgress"],
        SupportTicketStatus.Resolved => L["StatusResolved"],
        SupportTicketStatus.Closed => L["StatusClosed"],
        SupportTicketStatus.WaitingForCustomer => L["StatusWaiting"],
        _ => status.ToString(),
    };

    /// <summary>Badge colour for a ticket lifecycle status.</summary>
    private static Color StatusColor(SupportTicketStatus status) => status switch
    {
        SupportTicketStatus.Open => Color.Warning,
        SupportTicketStatus.InProgress => Color.Info,
        SupportTicketStatus.Resolved => Color.Success,
        SupportTicketStatus.Closed => Color.Default,
        SupportTicketStatus.WaitingForCustomer => Color.Primary,
        _ => Color.Default,
    };
}
