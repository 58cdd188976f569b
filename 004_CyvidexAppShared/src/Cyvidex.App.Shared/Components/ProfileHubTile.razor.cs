/*
 * Renders a profile hub tile in one of two forms chosen by ComingSoon. One form is a dimmed,
 * aria-disabled card with icon, title, description and a chip showing ComingSoonLabel. The other
 * is a card wrapping a MudNavLink to Href, with a primary-coloured icon, title, description and an
 * optional status caption. The component keeps no state of its own, so every render is derived
 * only from the current parameters. The tree is built by hand with RenderTreeBuilder.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Cyvidex.App.Shared.Components;

public class ProfileHubTile : ComponentBase
{
    [Parameter, EditorRequired] public string Title { get; set; } = string.Empty;
    [Parameter, EditorRequired] public string Description { get; set; } = string.Empty;
    [Parameter, EditorRequired] public string Icon { get; set; } = string.Empty;
    [Parameter, EditorRequired] public string Href { get; set; } = string.Empty;
    [Parameter] public bool ComingSoon { get; set; }
    [Parameter] public string? StatusHint { get; set; }
    [Parameter] public string ComingSoonLabel { get; set; } = "Coming soon";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // ComingSoon wins over everything else: when true, Href and StatusHint are never read, so
        // the tile cannot navigate and shows no hint.
        if (ComingSoon)
        {
            // Sequence numbers are fixed literals tied to each source position, so the renderer's
            // diff can match frames between renders; a new element needs its own unused number,
            // not a reused one.
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "x-elevated pa-4");
            builder.AddComponentParameter(2, "Elevation", 0);
            // Reduced opacity is the only visual cue that the tile is inactive, since this branch
            // renders no link at all.
            builder.AddComponentParameter(3, "Style", "border-radius:18px; opacity:0.55; height:100%;");
            builder.AddComponentParameter(4, "aria-disabled", "true");
            // Child content is a nested RenderFragment lambda with its own builder, so the paper's
            // inner frames are emitted only when MudPaper renders its content.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenElement(6, "div");
                paper.AddAttribute(7, "class", "d-flex align-center gap-3");

                paper.OpenComponent<MudIcon>(8);
                paper.AddComponentParameter(9, "Icon", Icon);
                paper.AddComponentParameter(10, "Color", Color.Default);
                paper.CloseComponent();

                // This inner div stacks title, description and chip as a column beside the icon
                // within the flex row.
                paper.OpenElement(12, "div");

                paper.OpenComponent<MudText>(13);
                paper.AddComponentParameter(14, "Typo", Typo.subtitle1);
                paper.AddComponentParameter(15, "Style", "font-weight:700;");
                paper.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, Title)));
                paper.CloseComponent();

                paper.OpenComponent<MudText>(19);
                paper.AddComponentParameter(20, "Typo", Typo.body2);
                paper.AddComponentParameter(21, "Class", "mud-text-secondary");
                paper.AddAttribute(22, "ChildContent", (RenderFragment)(text => text.AddContent(23, Description)));
                paper.CloseComponent();

                // MudChip is generic and needs a type argument even though only static content is
                // shown; the label text can be localised by the caller through ComingSoonLabel.
                paper.OpenComponent<MudChip<string>>(25);
                paper.AddComponentParameter(26, "Size", (Size?)Size.Small);
                paper.AddComponentParameter(27, "Class", "mt-1");
                paper.AddAttribute(28, "ChildContent", (RenderFragment)(chip => chip.AddContent(29, ComingSoonLabel)));
                paper.CloseComponent();

                paper.CloseElement();
                paper.CloseElement();
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudPaper>(30);
        // Padding is zero on the paper and moved onto the link below, so the clickable area covers
        // the whole tile rather than an inset.
        builder.AddComponentParameter(31, "Class", "x-elevated pa-0");
        builder.AddComponentParameter(32, "Elevation", 0);
        builder.AddComponentParameter(33, "Style", "border-radius:18px; height:100%;");
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(paper =>
        {
            // With height:100% on both paper and link, the link fills the tile even when a grid
            // row stretches it taller than its content.
            paper.OpenComponent<MudNavLink>(35);
            paper.AddComponentParameter(36, "Href", Href);
            paper.AddComponentParameter(37, "Class", "pa-4");
            paper.AddComponentParameter(38, "Style", "height:100%;");
            paper.AddAttribute(39, "ChildContent", (RenderFragment)(link =>
            {
                link.OpenElement(40, "div");
                link.AddAttribute(41, "class", "d-flex align-center gap-3");

                link.OpenComponent<MudIcon>(42);
                link.AddComponentParameter(43, "Icon", Icon);
                link.AddComponentParameter(44, "Color", Color.Primary);
                link.CloseComponent();

                link.OpenElement(46, "div");

                link.OpenComponent<MudText>(47);
                link.AddComponentParameter(48, "Typo", Typo.subtitle1);
                link.AddComponentParameter(49, "Style", "font-weight:700;");
                link.AddAttribute(50, "ChildContent", (RenderFragment)(text => text.AddContent(51, Title)));
                link.CloseComponent();

                link.OpenComponent<MudText>(53);
                link.AddComponentParameter(54, "Typo", Typo.body2);
                link.AddComponentParameter(55, "Class", "mud-text-secondary");
                link.AddAttribute(56, "ChildContent", (RenderFragment)(text => text.AddContent(57, Description)));
                link.CloseComponent();

                // The caption appears only for visible text: null, an empty string or spaces alone
                // render nothing.
                if (!string.IsNullOrWhiteSpace(StatusHint))
                {
                    link.OpenComponent<MudText>(58);
                    link.AddComponentParameter(59, "Typo", Typo.caption);
                    link.AddComponentParameter(60, "Color", Color.Primary);
                    link.AddAttribute(61, "ChildContent", (RenderFragment)(text => text.AddContent(62, StatusHint)));
                    link.CloseComponent();
                }

                link.CloseElement();
                link.CloseElement();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
