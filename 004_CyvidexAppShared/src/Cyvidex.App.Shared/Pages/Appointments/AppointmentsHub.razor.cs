/*
 * Routes /appointments to a four-tab page (calendar, booking wizard, appointment history,
 * membership) inside a page shell, with a localized browser title. The starting tab comes from the
 * tab query value, read once in OnInitialized: ParseTab pulls the raw value out of the query
 * string, and a switch maps it to a panel index. That index is bound two ways to MudTabs, so tab
 * clicks update _tab and later renders keep the chosen panel, but the URL is not rewritten.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Calendar;
using Cyvidex.App.Shared.Pages.Booking;
using Cyvidex.App.Shared.Pages.My;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Pages.Appointments;

[Route("/appointments")]
public class AppointmentsHub : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;

    /// <summary>
    /// Zero-based index of the active tab panel. Its numbering must match the panel order in
    /// BuildRenderTree (0 calendar, 1 book, 2 history, 3 membership). It stays 0 when no tab value
    /// is given.
    /// </summary>
    private int _tab;

    /// <summary>
    /// Inner SVG markup for each tab's icon, passed as the Icon parameter of a tab panel.
    /// </summary>
    private const string CalendarIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18h-2v-2h2V18z\"/></g>";
    private const string BookIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16.53 11.06L15.47 10l-4.88 4.88-2.12-2.12-1.06 1.06L10.59 17l5.94-5.94zM19 3h-1V1h-2v2H8V1H6v2H5c-1.11 0-1.99.9-1.99 2L3 19c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 16H5V8h14v11z\"/>";
    private const string HistoryIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M13 3c-4.97 0-9 4.03-9 9H1l3.89 3.89.07.14L9 12H6c0-3.87 3.13-7 7-7s7 3.13 7 7-3.13 7-7 7c-1.93 0-3.68-.79-4.94-2.06l-1.42 1.42C8.27 19.99 10.51 21 13 21c4.97 0 9-4.03 9-9s-4.03-9-9-9zm-1 5v5l4.28 2.54.72-1.21-3.5-2.08V8H12z\"/>";
    private const string MembershipIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 2H4c-1.11 0-2 .89-2 2v11c0 1.11.89 2 2 2h4v5l4-2 4 2v-5h4c1.11 0 2-.89 2-2V4c0-1.11-.89-2-2-2zm0 13H4v-2h16v2zm0-5H4V4h16v6z\"/>";

    /// <summary>
    /// Runs once per component instance, so a query change while this page stays mounted does not
    /// move the tab.
    /// </summary>
    protected override void OnInitialized()
    {
        // The query from the absolute URI carries a leading '?', or is empty when there is none,
        // and ParseTab handles both.
        var tab = ParseTab(Nav.ToAbsoluteUri(Nav.Uri).Query);
        if (tab is not null)
        {
            // Matching ignores case, so ?tab=History gives 2. Any other value, including the empty
            // one from ?tab=, falls back to the calendar tab at 0.
            _tab = tab.ToLowerInvariant() switch
            {
                "book" => 1,
                "history" => 2,
                "membership" => 3,
                _ => 0
            };
        }
    }

    /// <summary>
    /// Returns the decoded value of the first tab key that has an equals sign, or null when the
    /// query is empty or has no such key. Example: ?x=1&amp;tab&amp;TAB=book skips x=1, skips the
    /// bare tab, and returns "book".
    /// </summary>
    private static string? ParseTab(string query)
    {
        if (string.IsNullOrEmpty(query)) return null;
        // TrimStart drops the '?', and RemoveEmptyEntries skips empty segments such as those from
        // && or a trailing &.
        foreach (var pair in query.TrimStart('?')
                     .Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var eq = pair.IndexOf('=');
            var key = eq < 0 ? pair : pair[..eq];
            // A bare key with no '=' is skipped rather than read as an empty value, so a later
            // tab=... pair can still match.
            if (!string.Equals(key, "tab", StringComparison.OrdinalIgnoreCase) || eq < 0) continue;
            // Everything after the first '=' is the value, so further '=' signs stay in it.
            // UnescapeDataString decodes percent escapes but leaves '+' as it is.
            return Uri.UnescapeDataString(pair[(eq + 1)..]);
        }
        return null;
    }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can diff frames reliably. New content
    /// needs its own unused number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["NavAppointments"].Value);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");

        builder.OpenComponent<PageShell>(6);
        builder.AddComponentParameter(7, "Title", CL["NavAppointments"].Value);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(shell =>
        {
            shell.OpenComponent<MudTabs>(9);
            shell.AddComponentParameter(10, "Elevation", 0);
            shell.AddComponentParameter(11, "Rounded", true);
            shell.AddComponentParameter(12, "ApplyEffectsToContainer", true);
            // Together with the Changed callback this is a two-way binding: the first value comes
            // from the query, and each tab click writes the new index back to _tab so re-renders
            // do not reset it.
            shell.AddComponentParameter(13, "ActivePanelIndex", _tab);
            shell.AddComponentParameter(14, "ActivePanelIndexChanged",
                EventCallback.Factory.Create<int>(this, value => _tab = value));
            shell.AddAttribute(15, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<MudTabPanel>(16);
                tabs.AddComponentParameter(17, "Text", CL["Calendar"].Value);
                tabs.AddComponentParameter(18, "Icon", CalendarIcon);
                // Test hook for this panel; the other three panels follow the same pattern with
                // their own ids.
                tabs.AddComponentParameter(19, "data-testid", "tab-calendar");
                tabs.AddAttribute(20, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenElement(21, "div");
                    panel.AddAttribute(22, "class", "pt-4");
                    // Each panel body is a child component with no parameters, wrapped in a div
                    // with top padding.
                    panel.OpenComponent<UnifiedCalendarView>(23);
                    panel.CloseComponent();
                    panel.CloseElement();
                }));
                tabs.CloseComponent();
                tabs.AddMarkupContent(24, "\r\n            ");

                tabs.OpenComponent<MudTabPanel>(25);
                tabs.AddComponentParameter(26, "Text", CL["NavBookAppointment"].Value);
                tabs.AddComponentParameter(27, "Icon", BookIcon);
                tabs.AddComponentParameter(28, "data-testid", "tab-book");
                tabs.AddAttribute(29, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenElement(30, "div");
                    panel.AddAttribute(31, "class", "pt-4");
                    panel.OpenComponent<BookingWizard>(32);
                    panel.CloseComponent();
                    panel.CloseElement();
                }));
                tabs.CloseComponent();
                tabs.AddMarkupContent(33, "\r\n            ");

                tabs.OpenComponent<MudTabPanel>(34);
                tabs.AddComponentParameter(35, "Text", CL["NavMyAppointments"].Value);
                tabs.AddComponentParameter(36, "Icon", HistoryIcon);
                tabs.AddComponentParameter(37, "data-testid", "tab-history");
                tabs.AddAttribute(38, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenElement(39, "div");
                    panel.AddAttribute(40, "class", "pt-4");
                    panel.OpenComponent<MyAppointments>(41);
                    panel.CloseComponent();
                    panel.CloseElement();
                }));
                tabs.CloseComponent();
                tabs.AddMarkupContent(42, "\r\n            ");

                tabs.OpenComponent<MudTabPanel>(43);
                tabs.AddComponentParameter(44, "Text", CL["NavMyMembership"].Value);
                tabs.AddComponentParameter(45, "Icon", MembershipIcon);
                tabs.AddComponentParameter(46, "data-testid", "tab-membership");
                tabs.AddAttribute(47, "ChildContent", (RenderFragment)(panel =>
                {
                    panel.OpenElement(48, "div");
                    panel.AddAttribute(49, "class", "pt-4");
                    panel.OpenComponent<MyMembership>(50);
                    panel.CloseComponent();
                    panel.CloseElement();
                }));
                tabs.CloseComponent();
            }));
            shell.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
