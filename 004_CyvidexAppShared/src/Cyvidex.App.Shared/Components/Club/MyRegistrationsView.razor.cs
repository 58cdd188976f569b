/*
 * Lists the registrations returned by GetMyClubEventsAsync under upcoming and past headings and
 * lets the user cancel an upcoming one. ReloadAsync is the single load path. It clears and refills
 * the two lists, sorted by start time, then requests a render. BuildRenderTree turns that state
 * into a progress bar, an empty state or headed rows. Each upcoming row's button calls
 * CancelAsync, which confirms in a dialog, calls the API, reports the result in a snackbar and, on
 * success, runs ReloadAsync again so the lists match the server.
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

public class MyRegistrationsView : ComponentBase
{
    /// <summary>
    /// SVG markup passed unchanged as the empty state's Icon parameter.
    /// </summary>
    private const string EmptyIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 12h-5v5h5v-5zM16 1v2H8V1H6v2H5c-1.11 0-1.99.9-1.99 2L3 19c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2h-1V1h-2zm3 18H5V8h14v11z\"/>";

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;

    private readonly List<MyEventRegistrationDto> _upcoming = [];
    private readonly List<MyEventRegistrationDto> _past = [];
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddAttribute(1, nameof(MudProgressLinear.Indeterminate), true);
            builder.AddAttribute(2, nameof(MudProgressLinear.Color), MudBlazor.Color.Primary);
            builder.CloseComponent();
            return;
        }
        // The empty state shows only when both lists are empty; otherwise an empty section gets a
        // localized placeholder line.
        if (_upcoming.Count == 0 && _past.Count == 0)
        {
            builder.OpenComponent<EmptyState>(3);
            builder.AddAttribute(4, nameof(EmptyState.Icon), EmptyIcon);
            builder.AddAttribute(5, nameof(EmptyState.Message), (string)CL["ClubNoRsvpsYet"]);
            builder.CloseComponent();
            return;
        }
        // The section headings reuse the calendar's ApptUpcoming and ApptPast keys, while the
        // placeholders use club-specific keys.
        builder.AddContent(6, Text(Typo.h6, "mt-2 mb-2", CL["ApptUpcoming"]));
        if (_upcoming.Count == 0)
            builder.AddContent(7, Text(Typo.body2, "mud-text-secondary mb-4", CL["ClubNoUpcomingEvents"]));
        else
            foreach (var r in _upcoming)
                builder.AddContent(8, Row(r, true));
        builder.AddContent(9, Text(Typo.h6, "mt-6 mb-2", CL["ApptPast"]));
        if (_past.Count == 0)
        {
            builder.AddContent(10, Text(Typo.body2, "mud-text-secondary", CL["ClubNoPastEvents"]));
            return;
        }
        foreach (var r in _past)
            builder.AddContent(11, Row(r, false));
    }

    private static RenderFragment Text(Typo typo, string cssClass, string text) => b =>
    {
        b.OpenComponent<MudText>(0);
        b.AddAttribute(1, nameof(MudText.Typo), typo);
        b.AddAttribute(2, nameof(MudText.Class), cssClass);
        b.AddAttribute(3, nameof(MudText.ChildContent), (RenderFragment)(c => c.AddContent(0, text)));
        b.CloseComponent();
    };

    /// <summary>
    /// Runs the same path that CancelAsync uses after a successful cancel.
    /// </summary>
    protected override async Task OnInitializedAsync() => await ReloadAsync();

    /// <summary>
    /// Clears both lists before awaiting the fetch, so old and new rows never mix. If
    /// GetMyClubEventsAsync throws, the lists stay empty and _loading stays true.
    /// </summary>
    private async Task ReloadAsync()
    {
        _loading = true;
        _upcoming.Clear();
        _past.Clear();
        var now = DateTimeOffset.UtcNow;
        // Only StartsAt decides the list, so status never moves a registration between sections.
        // Example: at 12:00, events at 10:00, 14:00 and 18:00 give upcoming 14:00, 18:00 and past
        // 10:00.
        foreach (var e in (await Api.GetMyClubEventsAsync()).OrderBy(r => r.StartsAt))
            (e.StartsAt >= now ? _upcoming : _past).Add(e);
        // Reversed so the most recent past event comes first.
        _past.Reverse();
        _loading = false;
        // Requests a render of the refreshed lists as soon as the load finishes.
        StateHasChanged();
    }

    /// <summary>
    /// The upcoming flag decides whether the card gets a cancel button; past rows only display.
    /// </summary>
    private RenderFragment Row(MyEventRegistrationDto r, bool upcoming) => b =>
    {
        b.OpenComponent<MudPaper>(0);
        b.AddAttribute(1, nameof(MudPaper.Outlined), true);
        b.AddAttribute(2, nameof(MudPaper.Class), "pa-3 mb-2");
        b.AddAttribute(3, "data-testid", "club-rsvp-row");
        b.AddAttribute(4, nameof(MudPaper.ChildContent), (RenderFragment)(c =>
        {
            c.OpenElement(0, "div");
            c.AddAttribute(1, "class", "d-flex align-center flex-wrap gap-3");
            c.OpenElement(2, "div");
            c.AddAttribute(3, "class", "flex-grow-1");
            c.OpenComponent<MudText>(4);
            c.AddAttribute(5, nameof(MudText.Typo), Typo.body1);
            c.AddAttribute(6, nameof(MudText.ChildContent), (RenderFragment)(cc => cc.AddContent(0, r.StartsAt.ToLocalTime().ToString("ddd dd MMM · HH:mm"))));
            c.CloseComponent();
            c.AddMarkupContent(7, "\r\n                    ");
            c.OpenComponent<MudText>(8);
            c.AddAttribute(9, nameof(MudText.Typo), Typo.subtitle2);
            c.AddAttribute(10, nameof(MudText.ChildContent), (RenderFragment)(cc => cc.AddContent(0, r.Title)));
            c.CloseComponent();
            c.AddMarkupContent(11, "\r\n                    ");
            c.OpenComponent<MudText>(12);
            c.AddAttribute(13, nameof(MudText.Typo), Typo.caption);
            c.AddAttribute(14, nameof(MudText.Class), "mud-text-secondary");
            c.AddAttribute(15, nameof(MudText.ChildContent), (RenderFragment)(cc =>
            {
                cc.AddContent(0, r.OrganizationName);
                cc.AddContent(1, r.Location != null ? " · " + r.Location : "");
            }));
            c.CloseComponent();
            c.CloseElement();
            c.AddMarkupContent(16, "\r\n                ");
            c.OpenComponent(17, typeof(MudChip<string>));
            c.AddAttribute(18, nameof(MudChip<string>.Size), MudBlazor.Size.Small);
            c.AddAttribute(19, nameof(MudChip<string>.Color), StatusColor(r.Status));
            c.AddAttribute(20, nameof(MudChip<string>.Variant), MudBlazor.Variant.Outlined);
            // A waitlisted registration with a known position shows ClubWaitlistPosition formatted
            // with that number, e.g. 3. A waitlisted one without a position, and any other status,
            // uses "Status" plus the enum name, such as StatusRegistered.
            c.AddAttribute(21, nameof(MudChip<string>.ChildContent), (RenderFragment)(cc =>
                cc.AddContent(0, r.Status == EventRegistrationStatus.Waitlisted && r.WaitlistPosition is { } p
                    ? CL["ClubWaitlistPosition", p]
                    : CL[$"Status{r.Status}"])));
            c.CloseComponent();
            // Sequences 22 to 28 belong to this conditional block alone, so rows with and without
            // the button keep stable positions when diffed.
            if (upcoming)
            {
                c.OpenComponent(22, typeof(MudButton));
                c.AddAttribute(23, nameof(MudButton.Size), MudBlazor.Size.Small);
                c.AddAttribute(24, nameof(MudButton.Variant), MudBlazor.Variant.Outlined);
                c.AddAttribute(25, nameof(MudButton.Color), MudBlazor.Color.Error);
                // The lambda captures this row's registration, so each button cancels its own
                // event. Creating the callback with this as receiver re-renders the component
                // after the handler completes.
                c.AddAttribute(26, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => CancelAsync(r)));
                c.AddAttribute(27, "data-testid", "club-rsvp-cancel");
                c.AddAttribute(28, nameof(MudButton.ChildContent), (RenderFragment)(cc => cc.AddContent(0, CL["Cancel"])));
                c.CloseComponent();
            }
            c.CloseElement();
        }));
        b.CloseComponent();
    };

    /// <summary>
    /// Only Registered and Waitlisted get their own colours; every other status renders Default.
    /// </summary>
    private static MudBlazor.Color StatusColor(EventRegistrationStatus s) => s switch
    {
        EventRegistrationStatus.Registered => MudBlazor.Color.Success,
        EventRegistrationStatus.Waitlisted => MudBlazor.Color.Warning,
        _ => MudBlazor.Color.Default,
    };

    private async Task CancelAsync(MyEventRegistrationDto r)
    {
        var confirmed = await DialogService.ShowMessageBoxAsync(
            CL["ClubCancelRsvpTitle"], CL["ClubCancelRsvpBody"],
            yesText: CL["ClubCancelRsvpConfirm"], cancelText: CL["ClubCancelRsvpKeep"]);
        // ShowMessageBoxAsync returns a nullable bool, so any result other than true, including
        // null from the cancel button, leaves the registration alone.
        if (confirmed != true) return;
        var updated = await Api.CancelClubEventRegistrationAsync(r.ClubEventId);
        // A null result counts as failure: an error snackbar shows and the lists are not reloaded,
        // so the row stays as it was.
        if (updated is null) { Snackbar.Add(CL["ClubRsvpCancelFailed"], Severity.Error); return; }
        Snackbar.Add(CL["ClubRsvpCancelled"], Severity.Success);
        // Refetches so the lists reflect the server's state after the cancel, not a local edit.
        await ReloadAsync();
    }
}
