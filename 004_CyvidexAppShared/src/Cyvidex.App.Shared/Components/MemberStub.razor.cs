/*
 * Renders a placeholder page for a section that is not yet available. It wraps everything in
 * PageShell, passing Title and Subtitle through. Inside a borderless, rounded MudPaper it stacks
 * an icon, a heading with ComingSoonLabel, the Description paragraph and then any ChildContent the
 * caller supplies. It holds no state and makes no calls, so each render depends only on the
 * current parameter values.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Cyvidex.App.Shared.Components;

namespace Cyvidex.App.Shared.Components;

public class MemberStub : ComponentBase
{
    /// <summary>
    /// Passed straight to PageShell; a null value is forwarded as it is.
    /// </summary>
    [Parameter]
    public string? Subtitle { get; set; }

    /// <summary>
    /// Rendered last, below the description; when it is null, nothing is added there.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// EditorRequired only raises a design-time warning when a caller omits the value; at run time
    /// the empty default is what gets rendered.
    /// </summary>
    [Parameter, EditorRequired]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Added as plain text, so any markup inside it is encoded rather than interpreted.
    /// </summary>
    [Parameter, EditorRequired]
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// SVG element markup handed to MudIcon as its Icon; a caller may pass other SVG markup of the
    /// same kind instead.
    /// </summary>
    [Parameter]
    public string Icon { get; set; } = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M4 8h4V4H4v4zm6 12h4v-4h-4v4zm-6 0h4v-4H4v4zm0-6h4v-4H4v4zm6 0h4v-4h-4v4zm6-10v4h4V4h-4zm-6 4h4V4h-4v4zm6 6h4v-4h-4v4zm0 6h4v-4h-4v4z\"/>";

    /// <summary>
    /// Overridable heading text, so a caller can supply, for example, a translated label.
    /// </summary>
    [Parameter]
    public string ComingSoonLabel { get; set; } = "Coming soon";

    /// <inheritdoc/>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The integer on each builder call is a sequence number that Blazor's diff uses to match
        // output between renders. Each one is a fixed literal tied to its position in the tree.
        __builder.OpenComponent<global::Cyvidex.App.Shared.Components.PageShell>(0);
        __builder.AddComponentParameter(1, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Title));
        __builder.AddComponentParameter(2, "Subtitle", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string?>(Subtitle));
        __builder.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::MudBlazor.MudPaper>(4);
            // Lays out the icon and texts in one centred column. The min-height in Style keeps the
            // card at least 320px tall even when the description is short.
            __builder2.AddComponentParameter(5, "Class", "pa-8 d-flex flex-column align-center");
            __builder2.AddComponentParameter(6, "Elevation", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
            __builder2.AddComponentParameter(7, "Style", "border-radius: 20px; min-height: 320px;");
            __builder2.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                __builder3.OpenComponent<global::MudBlazor.MudIcon>(9);
                __builder3.AddComponentParameter(10, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Icon));
                __builder3.AddComponentParameter(11, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(Size.Large));
                __builder3.AddComponentParameter(12, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Primary));
                __builder3.AddComponentParameter(13, "Class", "mb-3");
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(14, "\r\n            ");
                __builder3.OpenComponent<global::MudBlazor.MudText>(15);
                __builder3.AddComponentParameter(16, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.h6));
                __builder3.AddComponentParameter(17, "Class", "mb-2");
                __builder3.AddAttribute(18, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(19, ComingSoonLabel);
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(20, "\r\n            ");
                __builder3.OpenComponent<global::MudBlazor.MudText>(21);
                __builder3.AddComponentParameter(22, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.body2));
                __builder3.AddComponentParameter(23, "Class", "mud-text-secondary text-center");
                __builder3.AddComponentParameter(24, "Style", "max-width: 480px;");
                __builder3.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(26, Description);
                }
                ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(27, "\r\n            ");
                __builder3.AddContent(28, ChildContent);
            }
            ));
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
