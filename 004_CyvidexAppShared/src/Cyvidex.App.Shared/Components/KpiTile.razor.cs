using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// A small KPI tile: an icon in a coloured avatar, a caption and one figure,
/// already formatted by the caller. Sits in a <see cref="MudItem"/> of a grid on the
/// admin, trainer and detail dashboards.
/// </summary>
public class KpiTile : ComponentBase
{
    /// <summary>SVG path (or Material icon constant) shown beside the figure.</summary>
    [Parameter] public string? Icon { get; set; }

    /// <summary>The caption above the figure.</summary>
    [Parameter] public string? Title { get; set; }

    /// <summary>The caption above the figure; same as <see cref="Title"/>, which wins when both are set.</summary>
    [Parameter] public string? Label { get; set; }

    /// <summary>The figure, already formatted. Null or blank renders a dash.</summary>
    [Parameter] public string? Value { get; set; }

    /// <summary>Accent colour of the icon avatar.</summary>
    [Parameter] public Color Color { get; set; } = Color.Primary;

    private string Caption => !string.IsNullOrWhiteSpace(Title) ? Title : Label ?? string.Empty;

    private string Figure => string.IsNullOrWhiteSpace(Value) ? "—" : Value;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated x-lift h-100");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px;");
        builder.AddComponentParameter(4, "data-testid", "kpi-tile");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(8, "div");
                content.AddAttribute(9, "class", "d-flex align-center gap-3");

                if (!string.IsNullOrEmpty(Icon))
                {
                    content.OpenComponent<MudAvatar>(10);
                    content.AddComponentParameter(11, "Color", Color);
                    content.AddComponentParameter(12, "Variant", Variant.Filled);
                    content.AddAttribute(13, "ChildContent", (RenderFragment)(avatar =>
                    {
                        avatar.OpenComponent<MudIcon>(14);
                        avatar.AddComponentParameter(15, "Icon", Icon);
                        avatar.CloseComponent();
                    }));
                    content.CloseComponent();
                }

                content.OpenElement(16, "div");
                content.AddAttribute(17, "style", "min-width:0;");

                content.OpenComponent<MudText>(18);
                content.AddComponentParameter(19, "Typo", Typo.caption);
                content.AddComponentParameter(20, "Style", "color:inherit; opacity:0.72;");
                content.AddAttribute(21, "ChildContent", (RenderFragment)(text => text.AddContent(22, Caption)));
                content.CloseComponent();

                content.OpenComponent<MudText>(23);
                content.AddComponentParameter(24, "Typo", Typo.h5);
                content.AddComponentParameter(25, "Style", "color:inherit; font-weight:800;");
                content.AddComponentParameter(26, "data-testid", "kpi-tile-value");
                content.AddAttribute(27, "ChildContent", (RenderFragment)(text => text.AddContent(28, Figure)));
                content.CloseComponent();

                content.CloseElement();
                content.CloseElement();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
