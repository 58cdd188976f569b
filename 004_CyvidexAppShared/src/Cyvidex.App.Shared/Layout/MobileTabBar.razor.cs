/*
 * Renders a bottom navigation bar as a hand-written render tree. It emits one NavLink per entry
 * that MemberTabs.For returns for the current Kind, and then a fixed More button. Labels and aria
 * text come from the MainLayout string resources. Pressing More raises the OnMore callback for the
 * parent to handle.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources.Layout;
using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Layout;

public class MobileTabBar : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute to the nav, button and span elements so that component-scoped
    /// CSS selectors match them.
    /// </summary>
    private const string ScopeAttribute = "b-094qzi9e3a";

    /// <summary>
    /// Raw SVG path markup passed as MudIcon's Icon parameter.
    /// </summary>
    private const string MoreIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 10c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm12 0c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm-6 0c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2z\"/>";

    [Parameter]
    public OrganizationKind? Kind { get; set; }

    /// <summary>Raised when the More tab is pressed.</summary>
    [Parameter]
    public EventCallback OnMore { get; set; }

    [Inject]
    private IStringLocalizer<Resources.Layout.MainLayout> L { get; set; } = default!;

    /// <summary>
    /// Forwards the click to whatever the parent bound to OnMore.
    /// </summary>
    private Task OnMoreClicked() => OnMore.InvokeAsync();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position, so each loop pass reuses 5 to 18 and the
        // diff matches tabs by position.
        builder.OpenElement(0, "nav");
        builder.AddAttribute(1, "class", "x-tabbar x-glass-hi");
        builder.AddAttribute(2, "aria-label", (string)L["PrimaryNavigation"]);
        builder.AddAttribute(3, "data-testid", "mobile-tabbar");
        builder.AddAttribute(4, ScopeAttribute);

        // MemberTabs.For decides which tabs appear and in what order; the More button follows
        // them.
        foreach (var tab in MemberTabs.For(Kind))
        {
            builder.OpenComponent<NavLink>(5);
            builder.AddComponentParameter(6, "href", tab.Href);
            // With All, the link is active only on its exact URL; with Prefix, it also stays
            // active on sub-pages.
            builder.AddComponentParameter(7, "Match", tab.ExactMatch ? NavLinkMatch.All : NavLinkMatch.Prefix);
            builder.AddComponentParameter(8, "class", "x-tab");
            // For example, "/settings/profile/" becomes "tab-settings-profile": the outer slashes
            // are trimmed and the inner ones become dashes.
            builder.AddComponentParameter(9, "data-testid", "tab-" + tab.Href.Trim('/').Replace('/', '-'));
            // The fragment captures this iteration's tab, so each link renders its own icon and
            // label.
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudIcon>(11);
                content.AddComponentParameter(12, "Icon", tab.Icon);
                content.AddComponentParameter(13, "Size", Size.Medium);
                content.CloseComponent();
                content.AddMarkupContent(14, "\r\n            ");
                content.OpenElement(15, "span");
                content.AddAttribute(16, "class", "x-tab-label");
                content.AddAttribute(17, ScopeAttribute);
                content.AddContent(18, (string)L[tab.LabelKey]);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.OpenElement(19, "button");
        builder.AddAttribute(20, "type", "button");
        builder.AddAttribute(21, "class", "x-tab");
        builder.AddAttribute(22, "aria-label", (string)L["OpenMenu"]);
        builder.AddAttribute(23, "data-testid", "tab-more");
        // Passing this as receiver re-renders the bar after the handler completes.
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnMoreClicked));
        builder.AddAttribute(25, ScopeAttribute);
        builder.OpenComponent<MudIcon>(26);
        builder.AddComponentParameter(27, "Icon", MoreIcon);
        builder.AddComponentParameter(28, "Size", Size.Medium);
        builder.CloseComponent();
        // Matches the whitespace between icon and label inside each tab.
        builder.AddMarkupContent(29, "\r\n        ");
        builder.OpenElement(30, "span");
        builder.AddAttribute(31, "class", "x-tab-label");
        builder.AddAttribute(32, ScopeAttribute);
        builder.AddContent(33, (string)L["More"]);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
