/*
 * Renders the /legal hub: a tab title, then a PageShell holding a grid of four cards, each linking
 * to one legal document. Each card repeats one pattern: a MudItem cell wraps a LegalLinkCard,
 * which receives an icon, a localized title and description, a target path and the shared Open
 * label. Only strings, icons and paths differ between cards, so adding a document means copying
 * one MudItem block and giving it fresh sequence numbers. Text is resolved through the injected
 * localizers on every render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using LegalStrings = Cyvidex.App.Shared.Resources.Pages.Legal;
using Common = Cyvidex.App.Shared.Resources.Common;

namespace Cyvidex.App.Shared.Pages.Legal;

/// <summary>
/// Hub page listing the public legal documents.
/// </summary>
[Route("/legal")]
public class Index : ComponentBase
{
    /// <summary>
    /// Common resources supply the app name for the tab title. L supplies every visible string on
    /// the page.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<LegalStrings.Index> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The tab title is the app name, a literal dash separator and this page's Title, for
        // example "AppName — Title".
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, L["Title"].Value);
        }));
        builder.CloseComponent();

        // PageShell gets the heading and intro text as parameters and the card grid as its child
        // content.
        builder.OpenComponent<PageShell>(5);
        builder.AddComponentParameter(6, "Title", L["Title"].Value);
        builder.AddComponentParameter(7, "Subtitle", L["Intro"].Value);
        builder.AddComponentParameter(8, "Measure", true);
        // Runs when PageShell renders its child content, using PageShell's builder.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(shell =>
        {
            shell.OpenComponent<MudGrid>(10);
            // Spacing sets the gap between the grid cells.
            shell.AddComponentParameter(11, "Spacing", 4);
            shell.AddAttribute(12, "ChildContent", (RenderFragment)(grid =>
            {
                // Breakpoint widths are out of MudGrid's 12 columns. xs 12 gives one card per row,
                // sm 6 gives two, and md 4 gives three, so on medium and wider screens the four
                // cards form a row of three followed by a row holding one.
                grid.OpenComponent<MudItem>(13);
                grid.AddComponentParameter(14, "xs", 12);
                grid.AddComponentParameter(15, "sm", 6);
                grid.AddComponentParameter(16, "md", 4);
                grid.AddAttribute(17, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<LegalLinkCard>(18);
                    // Inline SVG markup, passed through unchanged as the card's Icon parameter.
                    item.AddComponentParameter(19, "Icon",
                        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M14 2H6c-1.1 0-1.99.9-1.99 2L4 20c0 1.1.89 2 1.99 2H18c1.1 0 2-.9 2-2V8l-6-6zm2 16H8v-2h8v2zm0-4H8v-2h8v2zm-3-5V3.5L18.5 9H13z\"/>");
                    item.AddComponentParameter(20, "Title", L["SiteNoticeTitle"].Value);
                    item.AddComponentParameter(21, "Description", L["SiteNoticeDescription"].Value);
                    // Hrefs are literal paths. This one and the next two equal the Route
                    // attributes on SiteNotice, Privacy and Terms, so changing one of those routes
                    // means changing it here too.
                    item.AddComponentParameter(22, "Href", "/legal/site-notice");
                    item.AddComponentParameter(23, "OpenLabel", L["Open"].Value);
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                // Sequence numbers keep rising across the cards (13, 24, 35, 46), so no two frames
                // in this method share a number. A copied block must get new ones.
                grid.OpenComponent<MudItem>(24);
                grid.AddComponentParameter(25, "xs", 12);
                grid.AddComponentParameter(26, "sm", 6);
                grid.AddComponentParameter(27, "md", 4);
                grid.AddAttribute(28, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<LegalLinkCard>(29);
                    item.AddComponentParameter(30, "Icon",
                        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 1L3 5v6c0 5.55 3.84 10.74 9 12 5.16-1.26 9-6.45 9-12V5l-9-4z\"/>");
                    item.AddComponentParameter(31, "Title", L["PrivacyTitle"].Value);
                    item.AddComponentParameter(32, "Description", L["PrivacyDescription"].Value);
                    item.AddComponentParameter(33, "Href", "/legal/privacy");
                    item.AddComponentParameter(34, "OpenLabel", L["Open"].Value);
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(35);
                grid.AddComponentParameter(36, "xs", 12);
                grid.AddComponentParameter(37, "sm", 6);
                grid.AddComponentParameter(38, "md", 4);
                grid.AddAttribute(39, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<LegalLinkCard>(40);
                    item.AddComponentParameter(41, "Icon",
                        "<g><rect fill=\"none\" height=\"24\" width=\"24\" x=\"0\"/></g><g><g><rect height=\"20\" transform=\"matrix(0.7075 -0.7067 0.7067 0.7075 -5.6854 13.7194)\" width=\"4\" x=\"11.73\" y=\"3.73\"/><rect height=\"8\" transform=\"matrix(0.707 -0.7072 0.7072 0.707 0.3157 11.246)\" width=\"4\" x=\"11.73\" y=\"1.24\"/><rect height=\"8\" transform=\"matrix(0.7071 -0.7071 0.7071 0.7071 -8.1722 7.7256)\" width=\"4\" x=\"3.24\" y=\"9.73\"/><rect height=\"2\" width=\"12\" x=\"1\" y=\"21\"/></g></g>");
                    item.AddComponentParameter(42, "Title", L["TermsTitle"].Value);
                    item.AddComponentParameter(43, "Description", L["TermsDescription"].Value);
                    item.AddComponentParameter(44, "Href", "/legal/terms");
                    item.AddComponentParameter(45, "OpenLabel", L["Open"].Value);
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(46);
                grid.AddComponentParameter(47, "xs", 12);
                grid.AddComponentParameter(48, "sm", 6);
                grid.AddComponentParameter(49, "md", 4);
                grid.AddAttribute(50, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<LegalLinkCard>(51);
                    item.AddComponentParameter(52, "Icon",
                        "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M14,8c0-2.21-1.79-4-4-4S6,5.79,6,8s1.79,4,4,4S14,10.21,14,8z M17,10v2h6v-2H17z M2,18v2h16v-2c0-2.66-5.33-4-8-4 S2,15.34,2,18z\"/></g>");
                    // Same card pattern with the account-deletion strings. All four cards reuse
                    // L["Open"] as their action label.
                    item.AddComponentParameter(53, "Title", L["AccountDeletionTitle"].Value);
                    item.AddComponentParameter(54, "Description", L["AccountDeletionDescription"].Value);
                    item.AddComponentParameter(55, "Href", "/legal/account-deletion");
                    item.AddComponentParameter(56, "OpenLabel", L["Open"].Value);
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            shell.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
