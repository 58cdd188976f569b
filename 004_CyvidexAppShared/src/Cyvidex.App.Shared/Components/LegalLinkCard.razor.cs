using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Chrome-less card linking to a legal document. Icon + title + description + an "Open document"
/// button at the foot of the card.
/// </summary>
public class LegalLinkCard : ComponentBase
{
    /// <summary>Icon shown at the top of the card, passed to MudIcon.</summary>
    [Parameter, EditorRequired] public string Icon { get; set; } = string.Empty;

    /// <summary>Already-localised card heading.</summary>
    [Parameter, EditorRequired] public string Title { get; set; } = string.Empty;

    /// <summary>Already-localised one-sentence blurb shown under the heading.</summary>
    [Parameter, EditorRequired] public string Description { get; set; } = string.Empty;

    /// <summary>Route to navigate to on internal pages (e.g. <c>/privacy</c>) or full URL for external links.</summary>
    [Parameter, EditorRequired] public string Href { get; set; } = string.Empty;

    /// <summary>Localised button text. Defaults to "Open".</summary>
    [Parameter] public string OpenLabel { get; set; } = "Open";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        // Full height column plus flex-grow-1 on the description pushes the button to the card's
        // foot, so buttons line up across cards in a row.
        builder.AddComponentParameter(1, "Class", "x-legal-link-card pa-6 d-flex flex-column h-100");
        builder.AddComponentParameter(2, "Elevation", 1);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderCardContent);
        builder.CloseComponent();
    }

    private void RenderCardContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIcon>(0);
        builder.AddComponentParameter(1, "Icon", Icon);
        builder.AddComponentParameter(2, "Size", Size.Large);
        builder.AddComponentParameter(3, "Class", "mb-3");
        builder.CloseComponent();

        builder.OpenComponent<MudText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h6);
        builder.AddComponentParameter(6, "Class", "mb-2");
        // The lambda reads Title at render time, so a parameter change shows on the next render.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(inner => inner.AddContent(0, Title)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, "Typo", Typo.body2);
        builder.AddComponentParameter(10, "Class", "mud-text-secondary mb-4 flex-grow-1");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(inner => inner.AddContent(0, Description)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(12);
        // Passed as is, so both relative routes and absolute URLs work; with Href set, MudButton
        // renders a link.
        builder.AddComponentParameter(13, "Href", Href);
        builder.AddComponentParameter(14, "Variant", Variant.Text);
        builder.AddComponentParameter(15, "Color", Color.Primary);
        // Keeps the button at its content width instead of stretching across the flex column.
        builder.AddComponentParameter(16, "Class", "align-self-start");
        // MudBlazor icons are inner SVG markup; the first path is an unfilled 24 by 24 square, the
        // second draws the glyph.
        builder.AddComponentParameter(17, "EndIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4l-1.41 1.41L16.17 11H4v2h12.17l-5.58 5.59L12 20l8-8z\"/>");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(inner => inner.AddContent(0, OpenLabel)));
        builder.CloseComponent();
    }
}
