/*
 * Serves /sessions as a two-panel MudTabs page, and the selected panel is held in _tab. The query
 * string picks the starting panel once, at initialization. After that, tab clicks and a finished
 * booking change _tab and trigger a rerender, and the URL is never rewritten. The browser title
 * and shell heading follow whichever panel is selected.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Pt;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Layout;

namespace Cyvidex.App.Shared.Pages.My;

/// <summary>
/// Member personal-training hub, the target of <c>/my/pt</c> and <c>/my/pt-sessions</c>. Two tabs in one
/// <c>/sessions</c> route, chosen by <c>?tab=mypt|sessions</c>: book with a trainer, and my PT sessions.
/// </summary>
[Route("/sessions")]
public class SessionsHub : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<AppNav> NL { get; set; } = null!;

    /// <summary>Active tab (0 My trainer, 1 Sessions). Query-driven.</summary>
    private int _tab;

    /// <summary>
    /// Any query that contains tab=sessions, in any letter case, opens panel 1, so
    /// /sessions?TAB=Sessions gives 1. No query, ?tab=mypt or any other value opens panel 0.
    /// </summary>
    protected override void OnInitialized() =>
        _tab = Nav.ToAbsoluteUri(Nav.Uri).Query.Contains("tab=sessions", StringComparison.OrdinalIgnoreCase) ? 1 : 0;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The title is computed on every render, so the browser title and the heading change with
        // the selected tab.
        var title = _tab == 0 ? NL["NavMyTrainer"].Value : NL["NavPtSessions"].Value;
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(0, $"{CL["AppTitle"].Value} — {title}")));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(2);
        builder.AddComponentParameter(3, "Title", title);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(shell =>
        {
            shell.OpenComponent<MudTabs>(0);
            shell.AddComponentParameter(1, "Elevation", 0);
            shell.AddComponentParameter(2, "Rounded", true);
            shell.AddComponentParameter(3, "ActivePanelIndex", _tab);
            // Binding _tab back from MudTabs keeps the title in step with clicks. The callback's
            // receiver is this component, so it rerenders after the change.
            shell.AddComponentParameter(4, "ActivePanelIndexChanged", EventCallback.Factory.Create<int>(this, value => _tab = value));
            shell.AddComponentParameter(5, "ChildContent", (RenderFragment)(tabs =>
            {
                Panel(tabs, 0, NL["NavMyTrainer"].Value, "sessions-tab-mypt", b =>
                {
                    b.OpenComponent<PtBookingView>(0);
                    // When PtBookingView raises OnBooked, the page switches to the sessions panel.
                    b.AddComponentParameter(1, "OnBooked", EventCallback.Factory.Create(this, () => _tab = 1));
                    b.CloseComponent();
                });
                Panel(tabs, 1, NL["NavPtSessions"].Value, "sessions-tab-sessions", b =>
                {
                    b.OpenComponent<PtSessionsView>(0);
                    b.CloseComponent();
                });
            }));
            shell.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each panel is wrapped in a region at the caller's sequence number. Because of this, both
    /// panels reuse inner sequence numbers 0 to 3 without clashing in the render diff.
    /// </summary>
    private static void Panel(RenderTreeBuilder builder, int sequence, string text, string testId, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTabPanel>(0);
        builder.AddComponentParameter(1, "Text", text);
        builder.AddComponentParameter(2, "data-testid", testId);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(panel =>
        {
            panel.OpenElement(0, "div");
            panel.AddAttribute(1, "class", "pt-4");
            panel.AddContent(2, content);
            panel.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
