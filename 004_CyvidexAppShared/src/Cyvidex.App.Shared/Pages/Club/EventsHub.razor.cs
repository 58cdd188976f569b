/*
 * Renders the member Club page, with a page title and a PageShell around a MudTabs control whose
 * selected panel is kept in _tab. OnInitialized picks the first tab from the "tab" query value
 * before the first render. OnInitializedAsync then fetches club stats into _stats. Three panels
 * each host a child component with no parameters. The My Club panel is built here from _stats and
 * shows an empty state while _stats is null.
 */
#pragma warning disable CA1416
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Calendar;
using Cyvidex.App.Shared.Components.Club;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Club;

/// <summary>
/// US-2048: member Club Events hub. Four tabs in one <c>/events</c> route:
/// Calendar, Events (browse), My RSVPs and My Club — the last being the Team
/// page folded in so a member has a single "Club" home page.
/// <para>
/// Only the My Club tab needs page-owned state here (club stats +
/// member count); the other three cover themselves. The club stats are
/// loaded once when the page initialises.
/// </para>
/// </summary>
[Route("/events")]
public class EventsHub : ComponentBase
{
    /// <summary>
    /// Raw SVG markup for each panel's Icon parameter; MyClubIcon is also used by the My Club empty
    /// state.
    /// </summary>
    private const string CalendarIcon =
        "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18h-2v-2h2V18z\"/></g>";

    private const string EventsIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 12h-5v5h5v-5zM16 1v2H8V1H6v2H5c-1.11 0-1.99.9-1.99 2L3 19c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2h-1V1h-2zm3 18H5V8h14v11z\"/>";

    private const string RsvpsIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\" fill-rule=\"evenodd\"/><g fill-rule=\"evenodd\"><path d=\"M9 17l3-2.94c-.39-.04-.68-.06-1-.06-2.67 0-8 1.34-8 4v2h9l-3-3zm2-5c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4\"/><path d=\"M15.47 20.5L12 17l1.4-1.41 2.07 2.08 5.13-5.17 1.4 1.41z\"/></g>";

    private const string MyClubIcon =
        "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M12,12.75c1.63,0,3.07,0.39,4.24,0.9c1.08,0.48,1.76,1.56,1.76,2.73L18,18H6l0-1.61c0-1.18,0.68-2.26,1.76-2.73 C8.93,13.14,10.37,12.75,12,12.75z M4,13c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C2,12.1,2.9,13,4,13z M5.13,14.1 C4.76,14.04,4.39,14,4,14c-0.99,0-1.93,0.21-2.78,0.58C0.48,14.9,0,15.62,0,16.43V18l4.5,0v-1.61C4.5,15.56,4.73,14.78,5.13,14.1z M20,13c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C18,12.1,18.9,13,20,13z M24,16.43c0-0.81-0.48-1.53-1.22-1.85 C21.93,14.21,20.99,14,20,14c-0.39,0-0.76,0.04-1.13,0.1c0.4,0.68,0.63,1.46,0.63,2.29V18l4.5,0V16.43z M12,6c1.66,0,3,1.34,3,3 c0,1.66-1.34,3-3,3s-3-1.34-3-3C9,7.34,10.34,6,12,6z\"/></g>";

    [Inject] private ILogger<EventsHub> Logger { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;

    /// <summary>Active tab (0 Calendar, 1 Events, 2 RSVPs, 3 My Club). Query-driven.</summary>
    private int _tab;

    /// <summary>
    /// Null until GetClubStatsAsync completes, and it stays null if the API returns null;
    /// RenderMyClub branches on this.
    /// </summary>
    private ClubStatsDto? _stats;

    /// <summary>
    /// Sequence numbers are fixed per source position so Blazor's diff can match frames between
    /// renders; PageTitle uses 0–1 and PageShell uses 2–4.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(0, CL["AppTitle"].Value);
            title.AddContent(1, " — ");
            title.AddContent(2, CL["NavClub"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(2);
        builder.AddComponentParameter(3, "Title", CL["NavClub"].Value);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderTabs);
        builder.CloseComponent();
    }

    private void RenderTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabs>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Rounded", true);
        builder.AddComponentParameter(3, "ApplyEffectsToContainer", true);
        builder.AddComponentParameter(4, "ActivePanelIndex", _tab);
        // Writes the user's tab choice back into _tab; creating the callback with this as receiver
        // makes the page re-render, so ActivePanelIndex stays in step.
        builder.AddComponentParameter(5, "ActivePanelIndexChanged",
            EventCallback.Factory.Create<int>(this, value => _tab = value));
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)RenderPanels);
        builder.CloseComponent();
    }

    private void RenderPanels(RenderTreeBuilder builder)
    {
        // The second argument becomes the region sequence for the panel, and the last is a method
        // group converted to a RenderFragment.
        RenderTabPanel(builder, 0, CL["Calendar"].Value, CalendarIcon, "events-tab-calendar",
            RenderComponent<UnifiedCalendarView>);
        RenderTabPanel(builder, 1, CL["NavEvents"].Value, EventsIcon, "events-tab-events",
            RenderComponent<ClubEventsBrowse>);
        RenderTabPanel(builder, 2, CL["ClubMyRsvps"].Value, RsvpsIcon, "events-tab-rsvps",
            RenderComponent<MyRegistrationsView>);
        RenderTabPanel(builder, 3, CL["NavMyClub"].Value, MyClubIcon, "events-tab-myclub",
            RenderMyClub);
    }

    private static void RenderTabPanel(RenderTreeBuilder builder, int sequence, string text, string icon,
        string testId, RenderFragment content)
    {
        // The region gives each panel its own sequence-number scope, so every panel can reuse
        // sequence numbers 0–4 without clashing.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTabPanel>(0);
        builder.AddComponentParameter(1, "Text", text);
        builder.AddComponentParameter(2, "Icon", icon);
        builder.AddComponentParameter(3, "data-testid", testId);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(panel =>
        {
            panel.OpenElement(0, "div");
            panel.AddAttribute(1, "class", "pt-4");
            // A RenderFragment passed to AddContent is rendered in place, inside the padded div.
            panel.AddContent(2, content);
            panel.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Emits the component with no parameters, so each child tab loads its own data.
    /// </summary>
    private static void RenderComponent<TComponent>(RenderTreeBuilder builder) where TComponent : IComponent
    {
        builder.OpenComponent<TComponent>(0);
        builder.CloseComponent();
    }

    private void RenderMyClub(RenderTreeBuilder builder)
    {
        // A local copy lets the nested lambdas capture a reference already checked as non-null.
        var stats = _stats;
        if (stats is null)
        {
            // The empty-state branch uses sequence numbers 0–2 and the paper branch uses 3–6, so
            // switching branches after stats arrive is diffed as a replacement rather than a
            // mismatched update.
            builder.OpenComponent<EmptyState>(0);
            builder.AddComponentParameter(1, "Icon", MyClubIcon);
            builder.AddComponentParameter(2, "Message", CL["ClubSelectToSeeDetails"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudPaper>(3);
        builder.AddComponentParameter(4, "Outlined", true);
        builder.AddComponentParameter(5, "Class", "pa-4");
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudText>(0);
            paper.AddComponentParameter(1, "Typo", Typo.h6);
            paper.AddComponentParameter(2, "ChildContent",
                (RenderFragment)(text => text.AddContent(0, stats.OrganizationName)));
            paper.CloseComponent();

            paper.OpenComponent<MudText>(3);
            paper.AddComponentParameter(4, "Typo", Typo.body2);
            paper.AddComponentParameter(5, "Class", "mud-text-secondary mt-1");
            paper.AddComponentParameter(6, "ChildContent",
                (RenderFragment)(text => text.AddContent(0, CL["ClubMemberCount", stats.MemberCount].Value)));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs before OnInitializedAsync, so the logged Tab value already reflects the query. For
    /// example, "?tab=RSVPs" lowercases to "rsvps" and gives 2. An unknown value, including an
    /// empty one, gives 0. With no tab key, _tab keeps its default of 0.
    /// </summary>
    protected override void OnInitialized()
    {
        // Query is either empty or starts with '?', which ParseTab trims.
        if (ParseTab(Nav.ToAbsoluteUri(Nav.Uri).Query) is { } tab)
        {
            _tab = tab.ToLowerInvariant() switch
            {
                "events" => 1,
                "rsvps" => 2,
                "myclub" => 3,
                _ => 0
            };
        }
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The first render happens while this await is pending, so My Club shows the empty
            // state until the stats arrive and the page re-renders.
            _stats = await Api.GetClubStatsAsync();
            Logger.LogInformation(
                "Club.EventsHub.Page loaded club stats HasStats={HasStats} Tab={Tab}",
                _stats is not null, _tab);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Club.EventsHub.Page failed to load club stats");
            // Rethrowing after logging keeps the failure from being swallowed and lets it reach
            // the framework.
            throw;
        }
    }

    /// <summary>
    /// Returns the unescaped value of the first "tab" key, matched case-insensitively. For example,
    /// "?a=1&amp;TAB=my%63lub" skips "a=1" and returns "myclub". Returns null when the query is
    /// empty or has no "tab=" part.
    /// </summary>
    private static string? ParseTab(string? query)
    {
        if (string.IsNullOrEmpty(query)) return null;
        foreach (var part in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var eq = part.IndexOf('=');
            // A part with no '=' uses the whole part as its key. If that key is "tab", the eq < 0
            // check skips it, because it carries no value.
            var key = eq >= 0 ? part[..eq] : part;
            if (!key.Equals("tab", StringComparison.OrdinalIgnoreCase) || eq < 0) continue;
            // "tab=" returns an empty string, which the switch maps to the Calendar tab.
            return Uri.UnescapeDataString(part[(eq + 1)..]);
        }
        return null;
    }
}
