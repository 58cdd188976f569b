/*
 * Renders the confirmation page at /legal/account-deletion-cancelled by building the render tree
 * by hand. It first sets the browser tab title from the shared app name and this page's localized
 * title. It then places a centered success icon and a link button inside PageShell, whose heading
 * and subtitle come from the page's Title and Body strings. All text is looked up through the two
 * injected localizers on each render, and the component keeps no state of its own.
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
/// Confirmation page shown after an account deletion has been cancelled.
/// </summary>
[Route("/legal/account-deletion-cancelled")]
public class AccountDeletionCancelled : ComponentBase
{
    /// <summary>
    /// Shared string resources; only AppTitle is read from them here.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<LegalStrings.AccountDeletionCancelled> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals, unique across this method including the nested
        // fragments, so the renderer can match frames between renders. Every Open call below needs
        // its matching Close, or the tree is malformed.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            // AddMarkupContent inserts the separator as raw markup, while the AddContent calls on
            // either side are text-encoded, giving for example "AppName — Title".
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, L["Title"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(5);
        builder.AddComponentParameter(6, "Title", L["Title"].Value);
        builder.AddComponentParameter(7, "Subtitle", L["Body"].Value);
        builder.AddComponentParameter(8, "Measure", true);
        // The lambda runs later, when PageShell renders its child content, and it writes to
        // PageShell's builder rather than this one.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(shell =>
        {
            shell.OpenComponent<MudContainer>(10);
            shell.AddComponentParameter(11, "MaxWidth", MaxWidth.Medium);
            shell.AddComponentParameter(12, "Class", "py-4");
            shell.AddAttribute(13, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenElement(14, "div");
                container.AddAttribute(15, "class", "d-flex flex-column align-center text-center");

                container.OpenComponent<MudIcon>(16);
                // Inline SVG markup passed as MudIcon's Icon. It is sized by the font-size style
                // below, not by width or height parameters.
                container.AddComponentParameter(17, "Icon",
                    "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>");
                container.AddComponentParameter(18, "Color", Color.Success);
                container.AddComponentParameter(19, "Style", "font-size:64px");
                container.AddComponentParameter(20, "Class", "mb-4");
                container.CloseComponent();

                container.OpenComponent<MudButton>(21);
                // With Href set, the button links to the app root. Its label comes from the SignIn
                // string.
                container.AddComponentParameter(22, "Href", "/");
                container.AddComponentParameter(23, "Color", Color.Primary);
                container.AddComponentParameter(24, "Variant", Variant.Filled);
                container.AddAttribute(25, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddContent(26, L["SignIn"].Value);
                }));
                container.CloseComponent();

                container.CloseElement();
            }));
            shell.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
