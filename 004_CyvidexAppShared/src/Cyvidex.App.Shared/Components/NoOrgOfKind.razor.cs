/*
 * Renders a centered notice card with an inline SVG icon, a localized title and body text, and a
 * filled primary button linking to the app root. The whole tree is built by hand in
 * BuildRenderTree, and all text comes from the injected Common localizer at render time.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Shown when the signed-in user's org/location can't be resolved.
/// </summary>
public class NoOrgOfKind : ComponentBase
{
    /// <summary>
    /// Raw SVG path markup handed directly to MudIcon's Icon parameter, which accepts SVG content
    /// as a string as well as predefined icon constants.
    /// </summary>
    private const string BlockIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zM4 12c0-4.42 3.58-8 8-8 1.85 0 3.55.63 4.9 1.69L5.69 16.9C4.63 15.55 4 13.85 4 12zm8 8c-1.85 0-3.55-.63-4.9-1.69L18.31 7.1C19.37 8.45 20 10.15 20 12c0 4.42-3.58 8-8 8z\"/>";

    [Inject] private IStringLocalizer<Common> L { get; set; } = default!;

    /// <summary>
    /// Sequence numbers are fixed literals that rise through the method, because Blazor's diffing
    /// matches frames by them; they must stay constant for each call site.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-8 ma-4 d-flex flex-column align-center");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudIcon>(4);
            paper.AddComponentParameter(5, "Icon", BlockIcon);
            paper.AddComponentParameter(6, "Size", Size.Large);
            paper.AddComponentParameter(7, "Class", "mb-3");
            paper.CloseComponent();
            // Whitespace between sibling elements, emitted as markup so it is not escaped.
            paper.AddMarkupContent(8, "\r\n    ");

            paper.OpenComponent<MudText>(9);
            paper.AddComponentParameter(10, "Typo", Typo.h6);
            paper.AddComponentParameter(11, "Class", "mb-2");
            // Lookups run on every render, and a missing resource key yields the key name itself
            // as Value.
            paper.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, L["NoOrgOfKindTitle"].Value)));
            paper.CloseComponent();
            paper.AddMarkupContent(14, "\r\n    ");

            paper.OpenComponent<MudText>(15);
            paper.AddComponentParameter(16, "Typo", Typo.body2);
            paper.AddComponentParameter(17, "Class", "mb-4");
            paper.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, L["NoOrgOfKindBody"].Value)));
            paper.CloseComponent();
            paper.AddMarkupContent(20, "\r\n    ");

            paper.OpenComponent<MudButton>(21);
            // A plain link to the root path, so leaving this screen is a navigation with no
            // callback to a parent.
            paper.AddComponentParameter(22, "Href", "/");
            paper.AddComponentParameter(23, "Variant", Variant.Filled);
            paper.AddComponentParameter(24, "Color", Color.Primary);
            paper.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, L["BackToApp"].Value)));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
