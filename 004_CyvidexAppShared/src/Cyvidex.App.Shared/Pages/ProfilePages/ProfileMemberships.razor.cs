/*
 * Shows the signed-in user's organization memberships as cards, with the page built in C# through
 * RenderTreeBuilder calls rather than markup. OnInitializedAsync loads the list from the API
 * client. Until it finishes, the content area shows a progress bar, and an empty list shows a
 * message instead. Each card's action area is chosen from its status, subscription flag and
 * scheduled-leave date, and two nullable ids mark which card has a confirmation open. The action
 * handlers set _busy and call the API, then either edit the list in place or reload it, and report
 * the result in a snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using ProfileMembershipsResource = Cyvidex.App.Shared.Resources.Pages.ProfilePages.ProfileMemberships;

namespace Cyvidex.App.Shared.Pages.ProfilePages;

[Route("/profile/memberships")]
public class ProfileMemberships : ComponentBase
{
    /// <summary>
    /// Injected localizers: CL supplies only the app title here, while L supplies every page
    /// string, including keys built from enum names.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<ProfileMembershipsResource> L { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts empty, so a render before loading finishes never sees null. A load or refresh
    /// replaces it, and an immediate leave removes from it in place.
    /// </summary>
    private List<ProfileMembershipDto> _rows = new();
    /// <summary>
    /// Starts true so the first render shows the progress bar. The finally block in
    /// OnInitializedAsync clears it whether or not the load succeeded.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// True while any action call is in flight. It disables the confirm-leave, confirm-schedule and
    /// undo buttons, but not the Leave, Schedule leave or Cancel buttons.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// OrganizationId of the card whose confirmation is open, or null when none is. Setting a new
    /// id moves the confirmation to that card, so at most one card per field shows it. The two
    /// fields are independent, and each card reads only the field for its own branch.
    /// </summary>
    private Guid? _confirmingLeave;
    private Guid? _confirmingSchedule;

    /// <summary>
    /// Sequence numbers are fixed literals tied to each source position, which Blazor's diffing
    /// relies on. The page title is the app title and the page title joined by a dash, and the body
    /// goes inside PageShell.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"]);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, L["PageTitle"]);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(5);
        builder.AddComponentParameter(6, "Title", L["PageTitle"].Value);
        builder.AddComponentParameter(7, "Subtitle", L["Intro"].Value);
        // Passed as a delegate, so RenderContent runs whenever PageShell renders its child content
        // and reads the component's state at that moment.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // The loading check must come first because _rows starts empty, so reversing the checks
        // would flash the empty message before the data arrives.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(10);
            builder.AddComponentParameter(11, "Indeterminate", true);
            builder.AddComponentParameter(12, "Color", Color.Primary);
            builder.AddComponentParameter(13, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // Also reached when the initial load threw, since the catch leaves _rows empty, so a
        // failed load looks the same as having no memberships.
        if (_rows.Count == 0)
        {
            builder.OpenComponent<MudText>(14);
            builder.AddComponentParameter(15, "Typo", Typo.body1);
            builder.AddComponentParameter(16, "Class", "mud-text-secondary");
            builder.AddComponentParameter(17, "data-testid", "memberships-empty");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, L["Empty"])));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudList<ProfileMembershipDto>>(20);
        builder.AddComponentParameter(21, "Class", "pa-0");
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(list =>
        {
            // Each iteration's lambda captures its own row, so every list item renders its own
            // membership when the fragment runs later.
            foreach (var row in _rows)
            {
                list.OpenComponent<MudListItem<ProfileMembershipDto>>(23);
                list.AddComponentParameter(24, "Class", "pa-0 mb-3");
                list.AddAttribute(25, "ChildContent", (RenderFragment)(item => RenderRow(item, row)));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void RenderRow(RenderTreeBuilder builder, ProfileMembershipDto row)
    {
        builder.OpenComponent<MudPaper>(30);
        builder.AddComponentParameter(31, "Class", "x-elevated pa-4");
        builder.AddComponentParameter(32, "Elevation", 0);
        builder.AddComponentParameter(33, "Style", "border-radius:16px;");
        builder.AddComponentParameter(34, "data-testid", "membership-row");
        builder.AddAttribute(35, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenElement(36, "div");
            paper.AddAttribute(37, "class", "d-flex align-center justify-space-between flex-wrap gap-2");

            paper.OpenElement(38, "div");

            paper.OpenComponent<MudText>(39);
            paper.AddComponentParameter(40, "Typo", Typo.subtitle1);
            paper.AddComponentParameter(41, "Style", "font-weight:700;");
            paper.AddAttribute(42, "ChildContent", (RenderFragment)(text => text.AddContent(43, row.OrgName)));
            paper.CloseComponent();

            paper.OpenElement(44, "div");
            paper.AddAttribute(45, "class", "d-flex align-center gap-2 mt-1 flex-wrap");
            paper.OpenComponent<MudChip<string>>(46);
            paper.AddComponentParameter(47, "Size", Size.Small);
            paper.AddComponentParameter(48, "Color", Color.Default);
            // The resource key is built from the enum name, for example a Kind value named Gym
            // gives "Kind_Gym", so every enum member needs a matching resource entry or the lookup
            // falls back to the key text.
            paper.AddAttribute(49, "ChildContent", (RenderFragment)(chip => chip.AddContent(50, L["Kind_" + row.Kind])));
            paper.CloseComponent();
            paper.OpenComponent<MudChip<string>>(51);
            paper.AddComponentParameter(52, "Size", Size.Small);
            // Only Active memberships get a green status chip, and every other status uses the
            // default colour.
            paper.AddComponentParameter(53, "Color", row.Status == MembershipStatus.Active ? Color.Success : Color.Default);
            paper.AddAttribute(54, "ChildContent", (RenderFragment)(chip => chip.AddContent(55, L["Status_" + row.Status])));
            paper.CloseComponent();
            paper.CloseElement();

            paper.OpenComponent<MudText>(56);
            paper.AddComponentParameter(57, "Typo", Typo.caption);
            paper.AddComponentParameter(58, "Class", "mud-text-secondary mt-1");
            paper.AddAttribute(59, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(60, L["RoleLabel"]);
                text.AddContent(61, ": ");
                // One label for each role flag that is set, joined with commas. For example,
                // Member plus Administrator gives "Member, Administrator" after localization. If
                // no listed flag is set, nothing follows the colon.
                text.AddContent(62, string.Join(", ", RoleFlags(row.Role)));
            }));
            paper.CloseComponent();

            paper.OpenComponent<MudText>(63);
            paper.AddComponentParameter(64, "Typo", Typo.caption);
            paper.AddComponentParameter(65, "Class", "mud-text-secondary");
            paper.AddAttribute(66, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(67, L["JoinedLabel"]);
                text.AddContent(68, ": ");
                // "d" is the short date pattern of the current culture.
                text.AddContent(69, row.JoinedAt.ToString("d"));
            }));
            paper.CloseComponent();

            paper.CloseElement();

            paper.OpenElement(70, "div");
            paper.AddAttribute(71, "class", "d-flex align-center gap-2 flex-wrap");
            RenderActions(paper, row);
            paper.CloseElement();

            paper.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void RenderActions(RenderTreeBuilder builder, ProfileMembershipDto row)
    {
        // Non-active memberships fall through every branch and get no actions. The scheduled-leave
        // branch has to come before the last branch, because that branch's condition also holds
        // when a leave is already scheduled.
        var active = row.Status == MembershipStatus.Active;

        if (active && !row.HasActiveSubscription)
        {
            // Comparing the nullable Guid with the card's id is true only when this card's id is
            // the one stored, and null never matches.
            if (_confirmingLeave == row.OrganizationId)
            {
                builder.OpenComponent<MudText>(80);
                builder.AddComponentParameter(81, "Typo", Typo.subtitle2);
                builder.AddAttribute(82, "ChildContent", (RenderFragment)(text => text.AddContent(83, L["ConfirmLeaveTitle"])));
                builder.CloseComponent();

                builder.OpenComponent<MudText>(84);
                builder.AddComponentParameter(85, "Typo", Typo.body2);
                builder.AddComponentParameter(86, "Class", "mud-text-secondary");
                // The organization name fills the first placeholder of the localized format
                // string.
                builder.AddAttribute(87, "ChildContent", (RenderFragment)(text => text.AddContent(88, string.Format(L["ConfirmLeaveBody"], row.OrgName))));
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(89);
                builder.AddComponentParameter(90, "Variant", Variant.Filled);
                builder.AddComponentParameter(91, "Color", Color.Error);
                builder.AddComponentParameter(92, "Disabled", _busy);
                // EventCallback created with this component as receiver re-renders the page after
                // the handler's task completes, so the result of ExecuteLeaveAsync shows without
                // calling StateHasChanged explicitly.
                builder.AddComponentParameter(93, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExecuteLeaveAsync(row)));
                builder.AddComponentParameter(94, "data-testid", "membership-leave");
                builder.AddAttribute(95, "ChildContent", (RenderFragment)(text => text.AddContent(96, L["ConfirmLeave"])));
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(97);
                builder.AddComponentParameter(98, "Variant", Variant.Outlined);
                builder.AddComponentParameter(99, "Color", Color.Default);
                // Cancelling only clears the stored id, and the automatic re-render then brings
                // back the plain Leave button.
                builder.AddComponentParameter(100, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _confirmingLeave = null; }));
                builder.AddAttribute(101, "ChildContent", (RenderFragment)(text => text.AddContent(102, L["Cancel"])));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudButton>(103);
                builder.AddComponentParameter(104, "Variant", Variant.Outlined);
                builder.AddComponentParameter(105, "Color", Color.Error);
                // Storing this card's id makes the next render show the confirmation title, body
                // and buttons in place of this button.
                builder.AddComponentParameter(106, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _confirmingLeave = row.OrganizationId; }));
                builder.AddComponentParameter(107, "data-testid", "membership-leave");
                builder.AddAttribute(108, "ChildContent", (RenderFragment)(text => text.AddContent(109, L["Leave"])));
                builder.CloseComponent();
            }
        }
        else if (active && row.HasActiveSubscription && row.LeaveScheduledAt.HasValue)
        {
            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "d-flex flex-column align-end gap-1");

            builder.OpenComponent<MudText>(112);
            builder.AddComponentParameter(113, "Typo", Typo.body2);
            builder.AddComponentParameter(114, "Color", Color.Warning);
            builder.AddComponentParameter(115, "data-testid", "membership-leaving-on");
            builder.AddAttribute(116, "ChildContent", (RenderFragment)(text =>
            {
                // LeaveEffectiveAt can be absent even when a leave is scheduled. In that case the
                // resource text is shown as it is, without a formatted date.
                string leavingOn = row.LeaveEffectiveAt is { } effectiveAt
                    ? string.Format(L["LeavingOn"], effectiveAt.ToString("d"))
                    : L["LeavingOn"].Value;
                text.AddContent(117, leavingOn);
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(118);
            builder.AddComponentParameter(119, "Variant", Variant.Outlined);
            builder.AddComponentParameter(120, "Color", Color.Primary);
            builder.AddComponentParameter(121, "Disabled", _busy);
            // Undo runs straight away with no confirmation step, and it is disabled while another
            // action call is running.
            builder.AddComponentParameter(122, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UndoScheduledLeaveAsync(row)));
            builder.AddComponentParameter(123, "data-testid", "membership-cancel-scheduled-leave");
            builder.AddAttribute(124, "ChildContent", (RenderFragment)(text => text.AddContent(125, L["UndoLeave"])));
            builder.CloseComponent();

            builder.CloseElement();
        }
        else if (active && row.HasActiveSubscription)
        {
            // Same confirmation pattern as the immediate leave, but it records its id in
            // _confirmingSchedule and calls ExecuteScheduleLeaveAsync.
            if (_confirmingSchedule == row.OrganizationId)
            {
                builder.OpenElement(130, "div");
                builder.AddAttribute(131, "class", "d-flex flex-column align-end gap-1");

                builder.OpenComponent<MudText>(132);
                builder.AddComponentParameter(133, "Typo", Typo.subtitle2);
                builder.AddAttribute(134, "ChildContent", (RenderFragment)(text => text.AddContent(135, L["ConfirmScheduleLeaveTitle"])));
                builder.CloseComponent();

                builder.OpenComponent<MudText>(136);
                builder.AddComponentParameter(137, "Typo", Typo.body2);
                builder.AddComponentParameter(138, "Class", "mud-text-secondary");
                builder.AddAttribute(139, "ChildContent", (RenderFragment)(text => text.AddContent(140, string.Format(L["ConfirmScheduleLeaveBody"], row.OrgName))));
                builder.CloseComponent();

                builder.OpenElement(141, "div");
                builder.AddAttribute(142, "class", "d-flex gap-2");

                builder.OpenComponent<MudButton>(143);
                builder.AddComponentParameter(144, "Variant", Variant.Filled);
                builder.AddComponentParameter(145, "Color", Color.Error);
                builder.AddComponentParameter(146, "Disabled", _busy);
                builder.AddComponentParameter(147, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExecuteScheduleLeaveAsync(row)));
                builder.AddComponentParameter(148, "data-testid", "membership-schedule-leave");
                builder.AddAttribute(149, "ChildContent", (RenderFragment)(text => text.AddContent(150, L["ConfirmScheduleLeave"])));
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(151);
                builder.AddComponentParameter(152, "Variant", Variant.Outlined);
                builder.AddComponentParameter(153, "Color", Color.Default);
                builder.AddComponentParameter(154, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _confirmingSchedule = null; }));
                builder.AddAttribute(155, "ChildContent", (RenderFragment)(text => text.AddContent(156, L["Cancel"])));
                builder.CloseComponent();

                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(160, "div");
                builder.AddAttribute(161, "class", "d-flex flex-column align-end gap-1");

                builder.OpenElement(162, "div");
                builder.AddAttribute(163, "class", "d-flex gap-2");

                builder.OpenComponent<MudButton>(164);
                builder.AddComponentParameter(165, "Variant", Variant.Outlined);
                builder.AddComponentParameter(166, "Color", Color.Primary);
                // Subscription management happens on a separate route. This page only offers to
                // schedule a leave for subscribed memberships.
                builder.AddComponentParameter(167, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Nav.NavigateTo("/membership"); }));
                builder.AddComponentParameter(168, "data-testid", "membership-manage-sub");
                builder.AddAttribute(169, "ChildContent", (RenderFragment)(text => text.AddContent(170, L["ManageSubscription"])));
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(171);
                builder.AddComponentParameter(172, "Variant", Variant.Outlined);
                builder.AddComponentParameter(173, "Color", Color.Error);
                builder.AddComponentParameter(174, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _confirmingSchedule = row.OrganizationId; }));
                builder.AddComponentParameter(175, "data-testid", "membership-schedule-leave");
                builder.AddAttribute(176, "ChildContent", (RenderFragment)(text => text.AddContent(177, L["ScheduleLeave"])));
                builder.CloseComponent();

                builder.CloseElement();

                builder.OpenComponent<MudText>(178);
                builder.AddComponentParameter(179, "Typo", Typo.caption);
                builder.AddComponentParameter(180, "Class", "mud-text-secondary");
                builder.AddAttribute(181, "ChildContent", (RenderFragment)(text => text.AddContent(182, L["ManageSubHint"])));
                builder.CloseComponent();

                builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// Blazor renders once when this method first awaits, showing the progress bar, and again once
    /// it completes, showing the list or the empty message.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // ToList copies the result into a mutable List, which ExecuteLeaveAsync relies on for
            // RemoveAll.
            var rows = await Api.GetMembershipsAsync().ConfigureAwait(false);
            _rows = rows.ToList();
        }
        catch
        {
            // Silently ignore so the rest of the page still renders.
        }
        finally
        {
            _loading = false;
        }
    }

    private async Task ExecuteLeaveAsync(ProfileMembershipDto m)
    {
        // _busy is set and the confirmation cleared before the await. The render Blazor does while
        // the call is pending therefore already shows the card without its confirmation.
        _busy = true;
        _confirmingLeave = null;
        try
        {
            var outcome = await Api.LeaveOrganizationAsync(m.OrganizationId).ConfigureAwait(false);
            // Only Success changes the list. LastAdmin gets its own warning and keeps the
            // membership, and any other outcome falls to the generic failure message.
            switch (outcome)
            {
                case LeaveOrgOutcome.Success:
                    // The card is removed locally without reloading, and RemoveAll also drops any
                    // duplicate rows for the same organization.
                    _rows.RemoveAll(r => r.OrganizationId == m.OrganizationId);
                    Snackbar.Add(string.Format(L["LeftSuccess"], m.OrgName), Severity.Success);
                    break;
                case LeaveOrgOutcome.LastAdmin:
                    Snackbar.Add(L["LastAdminError"], Severity.Warning);
                    break;
                default:
                    Snackbar.Add(L["LeaveFailed"], Severity.Error);
                    break;
            }
        }
        catch
        {
            // An exception from the call gets the same message as an unrecognised outcome.
            Snackbar.Add(L["LeaveFailed"], Severity.Error);
        }
        finally
        {
            // Runs on every path, including exceptions, so the buttons that depend on _busy are
            // always enabled again.
            _busy = false;
        }
    }

    private async Task ExecuteScheduleLeaveAsync(ProfileMembershipDto m)
    {
        _busy = true;
        // Clears the schedule confirmation before the call, so the card does not keep showing it
        // whatever the outcome.
        _confirmingSchedule = null;
        try
        {
            var ok = await Api.ScheduleLeaveAsync(m.OrganizationId).ConfigureAwait(false);
            // A false result leaves the list unchanged. Only a successful call triggers the reload
            // that moves the card into the scheduled-leave branch.
            if (ok)
            {
                // Refresh to show leavingOn on the membership card.
                var rows = await Api.GetMembershipsAsync().ConfigureAwait(false);
                _rows = rows.ToList();
                Snackbar.Add(string.Format(L["ScheduleLeaveSuccess"], m.OrgName), Severity.Success);
            }
            else
            {
                Snackbar.Add(L["ScheduleLeaveFailed"], Severity.Error);
            }
        }
        catch
        {
            Snackbar.Add(L["ScheduleLeaveFailed"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Touches neither confirmation field, because undo has no confirmation step. A successful undo
    /// reloads the list so the card drops back to the Manage subscription and Schedule leave
    /// buttons.
    /// </summary>
    private async Task UndoScheduledLeaveAsync(ProfileMembershipDto m)
    {
        _busy = true;
        try
        {
            var ok = await Api.CancelScheduledLeaveAsync(m.OrganizationId).ConfigureAwait(false);
            if (ok)
            {
                // The list is reloaded rather than edited locally, so the card's scheduled-leave
                // and effective dates come from the server.
                var rows = await Api.GetMembershipsAsync().ConfigureAwait(false);
                _rows = rows.ToList();
                Snackbar.Add(string.Format(L["UndoLeaveSuccess"], m.OrgName), Severity.Success);
            }
            else
            {
                Snackbar.Add(L["UndoLeaveFailed"], Severity.Error);
            }
        }
        catch
        {
            Snackbar.Add(L["UndoLeaveFailed"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Each of the six flags is tested separately against the combined role value, so several
    /// labels can come back. The output order is always the order of these checks, and the method
    /// is lazy, so string.Join is what drives it.
    /// </summary>
    private IEnumerable<string> RoleFlags(OrgRole role)
    {
        if ((role & OrgRole.Member) != 0) yield return L["Role_Member"];
        if ((role & OrgRole.Trainer) != 0) yield return L["Role_Trainer"];
        if ((role & OrgRole.Administrator) != 0) yield return L["Role_Administrator"];
        if ((role & OrgRole.Therapist) != 0) yield return L["Role_Therapist"];
        if ((role & OrgRole.Stylist) != 0) yield return L["Role_Stylist"];
        if ((role & OrgRole.Practitioner) != 0) yield return L["Role_Practitioner"];
    }
}
