/*
 * Renders a centered vertical column holding a large icon, a centered message in secondary text
 * style and, when supplied, a call-to-action fragment below them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Cyvidex.App.Shared.Components;

public class EmptyState : ComponentBase
{
    /// <summary>
    /// EditorRequired only makes tooling warn when a caller omits the value; at runtime this
    /// default path is used.
    /// </summary>
    [Parameter, EditorRequired] public string Icon { get; set; } = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 3H4.99c-1.11 0-1.98.89-1.98 2L3 19c0 1.1.88 2 1.99 2H19c1.1 0 2-.9 2-2V5c0-1.11-.9-2-2-2zm0 12h-4c0 1.66-1.35 3-3 3s-3-1.34-3-3H4.99V5H19v10z\"/>";
    [Parameter, EditorRequired] public string Message { get; set; } = string.Empty;
    [Parameter] public RenderFragment? Cta { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column align-center justify-center py-8 gap-3");

        builder.OpenComponent<MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", Icon);
        builder.AddComponentParameter(4, "Style", "font-size: 3rem;");
        builder.AddComponentParameter(5, "Color", Color.Default);
        builder.CloseComponent();

        // The message is added as plain text content, so any markup in it is encoded rather than
        // interpreted.
        builder.OpenComponent<MudText>(7);
        builder.AddComponentParameter(8, "Typo", Typo.body1);
        builder.AddComponentParameter(9, "Align", Align.Center);
        builder.AddComponentParameter(10, "Class", "mud-text-secondary");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(12, Message);
        }));
        builder.CloseComponent();

        // With no Cta, the column ends after the message.
        if (Cta != null)
        {
            builder.AddContent(13, Cta);
        }

        builder.CloseElement();
    }
}
