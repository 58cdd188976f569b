/*
 * Shows the active gym's club events as a list of cards and lets the user register for, or cancel
 * registration for, each event. The events are loaded once on init through the API client and
 * sorted by start time. Rendering is hand-built: the `BuildRenderTree` method shows a prompt when
 * no gym is selected, a progress bar while loading, an empty state when nothing came back, or one
 * card per event. The register and cancel handlers call the API, report the outcome in a snackbar,
 * and on success reload the whole list so the counts and the user's own status reflect the server.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Club;

public class ClubEventsBrowse : ComponentBase
{
    /// <summary>
    /// SVG path markup passed to the `EmptyState` component as its icon when the event list is
    /// empty.
    /// </summary>
    private const string EventIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 12h-5v5h5v-5zM16 1v2H8V1H6v2H5c-1.11 0-1.99.9-1.99 2L3 19c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2h-1V1h-2zm3 18H5V8h14v11z\"/>";

    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IActiveGymState ActiveOrg { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;

    /// <summary>
    /// Filled only by `ReloadAsync`, which clears it first, so each reload replaces the list rather
    /// than appending to it.
    /// </summary>
    private readonly List<ClubEventDto> _events = [];
    /// <summary>
    /// Starts true so the first render, which happens before `OnInitializedAsync` finishes, shows
    /// the progress bar instead of the empty state.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Checked before the loading flag, so with no gym selected the alert shows whatever state
        // `_loading` is in.
        if (ActiveOrg.ActiveGymId is null)
        {
            builder.OpenComponent<MudAlert>(0);
            builder.AddAttribute(1, "Severity", Severity.Info);
            builder.AddAttribute(2, "ChildContent",
                (RenderFragment)(content => content.AddContent(3, CL["ClubSelectClub"].Value)));
            builder.CloseComponent();
            return;
        }

        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(4);
            builder.AddAttribute(5, "Indeterminate", true);
            builder.AddAttribute(6, "Color", Color.Primary);
            builder.CloseComponent();
            return;
        }

        if (_events.Count == 0)
        {
            builder.OpenComponent<EmptyState>(7);
            builder.AddAttribute(8, "Icon", EventIcon);
            builder.AddAttribute(9, "Message", CL["ClubNoUpcomingEvents"].Value);
            builder.CloseComponent();
            return;
        }

        // Every card is added with sequence number 10; each card's content is its own
        // `RenderFragment`, so its inner numbers are scoped to that fragment.
        foreach (var e in _events)
        {
            builder.AddContent(10, Card(e));
        }
    }

    protected override async Task OnInitializedAsync()
        => await ReloadAsync();

    private async Task ReloadAsync()
    {
        _loading = true;
        _events.Clear();
        // With no active gym, no API call is made and the list stays empty, but the no-gym alert
        // is what gets rendered.
        if (ActiveOrg.ActiveGymId is { } org)
        {
            // Passes the current UTC time to the API; the events that come back are then ordered
            // by `StartsAt` ascending on the client.
            var upcoming = await Api.GetOrgClubEventsAsync(org, DateTimeOffset.UtcNow);
            _events.AddRange(upcoming.OrderBy(e => e.StartsAt));
        }
        _loading = false;
        // Explicit re-render, because `ReloadAsync` is also awaited from the button handlers after
        // a snackbar has already been shown.
        StateHasChanged();
    }

    /// <summary>
    /// Builds one outlined card with two parts: a growing left column holding the title, time and
    /// location, optional description, and counts; and a right column holding the user's status
    /// chip with a cancel button, or a register button.
    /// </summary>
    private RenderFragment Card(ClubEventDto e) => builder =>
    {
        builder.OpenComponent<MudPaper>(11);
        builder.AddAttribute(12, "Outlined", true);
        builder.AddAttribute(13, "Class", "pa-4 mb-3");
        builder.AddAttribute(14, "data-testid", "club-event-card");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenElement(16, "div");
            paper.AddAttribute(17, "class", "d-flex align-center flex-wrap gap-3");

            paper.OpenElement(18, "div");
            paper.AddAttribute(19, "class", "flex-grow-1");

            paper.OpenComponent<MudText>(20);
            paper.AddAttribute(21, "Typo", Typo.h6);
            paper.AddAttribute(22, "ChildContent", (RenderFragment)(title => title.AddContent(23, e.Title)));
            paper.CloseComponent();

            paper.OpenComponent<MudText>(25);
            paper.AddAttribute(26, "Typo", Typo.body2);
            paper.AddAttribute(27, "Class", "mud-text-secondary");
            paper.AddAttribute(28, "ChildContent", (RenderFragment)(when =>
            {
                // `StartsAt` is converted to the viewer's local time before formatting, as day
                // name, day, month, then 24-hour time.
                when.AddContent(29, e.StartsAt.ToLocalTime().ToString("ddd dd MMM · HH:mm"));
                when.AddContent(30, e.Location is null ? "" : " · " + e.Location);
            }));
            paper.CloseComponent();

            if (!string.IsNullOrWhiteSpace(e.Description))
            {
                paper.OpenComponent<MudText>(31);
                paper.AddAttribute(32, "Typo", Typo.body2);
                paper.AddAttribute(33, "Class", "mt-1");
                paper.AddAttribute(34, "ChildContent", (RenderFragment)(text => text.AddContent(35, e.Description)));
                paper.CloseComponent();
            }

            paper.OpenComponent<MudText>(36);
            paper.AddAttribute(37, "Typo", Typo.caption);
            paper.AddAttribute(38, "Class", "mud-text-secondary mt-1");
            paper.AddAttribute(39, "ChildContent", (RenderFragment)(counts =>
            {
                // With a capacity, the localized text receives both the registered count and the
                // cap, for example 12 and 20; with no capacity, only the count is passed to the
                // unlimited variant.
                counts.AddContent(40, e.Capacity is { } cap
                    ? CL["ClubRegistered", e.RegisteredCount, cap].Value
                    : CL["ClubRegisteredUnlimited", e.RegisteredCount].Value);
                counts.AddMarkupContent(41, " ");
                // The waitlist suffix is added only when someone is waitlisted; a count of 0 adds
                // an empty string.
                counts.AddContent(42, e.WaitlistCount > 0 ? CL["ClubWaitlistedSuffix", e.WaitlistCount].Value : "");
            }));
            paper.CloseComponent();

            paper.CloseElement();

            paper.OpenElement(44, "div");
            paper.AddAttribute(45, "class", "d-flex flex-column align-end gap-2");

            // A null status or a `Cancelled` status falls through to the register button, so a
            // user who cancelled can register again.
            if (e.MyStatus is { } status && status != EventRegistrationStatus.Cancelled)
            {
                paper.OpenComponent<MudChip<string>>(46);
                paper.AddAttribute(47, "Size", Size.Small);
                // `Registered` gets the success colour; every other non-cancelled status, such as
                // `Waitlisted`, gets the warning colour.
                paper.AddAttribute(48, "Color", status == EventRegistrationStatus.Registered ? Color.Success : Color.Warning);
                paper.AddAttribute(49, "Variant", Variant.Outlined);
                // A waitlisted user with a known position sees the position text, for example
                // position 3; otherwise the label comes from a resource key built from the enum
                // name, such as `StatusRegistered`.
                paper.AddAttribute(50, "ChildContent", (RenderFragment)(chip =>
                    chip.AddContent(51, status == EventRegistrationStatus.Waitlisted
                        ? (e.MyWaitlistPosition is { } pos ? CL["ClubWaitlistPosition", pos].Value : CL[$"Status{status}"].Value)
                        : CL[$"Status{status}"].Value)));
                paper.CloseComponent();

                paper.OpenComponent<MudButton>(53);
                paper.AddAttribute(54, "Size", Size.Small);
                paper.AddAttribute(55, "Variant", Variant.Outlined);
                paper.AddAttribute(56, "Color", Color.Error);
                paper.AddAttribute(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CancelAsync(e)));
                paper.AddAttribute(58, "data-testid", "club-event-cancel");
                paper.AddAttribute(59, "ChildContent", (RenderFragment)(label => label.AddContent(60, CL["ClubCancelRsvp"].Value)));
                paper.CloseComponent();
            }
            else
            {
                paper.OpenComponent<MudButton>(61);
                paper.AddAttribute(62, "Size", Size.Small);
                paper.AddAttribute(63, "Variant", Variant.Filled);
                paper.AddAttribute(64, "Color", Color.Primary);
                paper.AddAttribute(65, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RegisterAsync(e)));
                paper.AddAttribute(66, "data-testid", "club-event-register");
                // Full is judged from the cached counts. With capacity 20, a registered count of
                // 20 shows the join-waitlist label and 19 shows the register label; with no
                // capacity, the label is always register.
                paper.AddAttribute(67, "ChildContent", (RenderFragment)(label =>
                    label.AddContent(68, e.Capacity is { } cap && e.RegisteredCount >= cap
                        ? CL["ClubJoinWaitlist"].Value
                        : CL["ClubRegister"].Value)));
                paper.CloseComponent();
            }

            paper.CloseElement();
            paper.CloseElement();
        }));
        builder.CloseComponent();
    };

    private async Task RegisterAsync(ClubEventDto e)
    {
        var res = await Api.RegisterForClubEventAsync(e.Id);
        // A null result is treated as failure: an error snackbar is shown and the list is not
        // reloaded, so the card keeps its previous state.
        if (res is null)
        {
            Snackbar.Add(CL["ClubRegisterFailed"], Severity.Error);
            return;
        }
        // The server's returned status decides the message, so the user learns whether they got a
        // place or were put on the waitlist.
        Snackbar.Add(res.Status == EventRegistrationStatus.Waitlisted
            ? CL["ClubAddedToWaitlist"]
            : CL["ClubYouAreRegistered"], Severity.Success);

        // Reloads to pick up the new registered and waitlist counts and the user's status from the
        // server.
        await ReloadAsync();
    }

    private async Task CancelAsync(ClubEventDto e)
    {
        // Same pattern as registering: a null result means failure, and there is no reload.
        var res = await Api.CancelClubEventRegistrationAsync(e.Id);
        if (res is null)
        {
            Snackbar.Add(CL["ClubRsvpCancelFailed"], Severity.Error);
            return;
        }
        Snackbar.Add(CL["ClubRsvpCancelled"], Severity.Success);

        await ReloadAsync();
    }
}
