/*
 * Renders one outlined button per entry of WidgetCatalog.All. A click asks Host to add that widget
 * to the target block, passing the optional row and column along. Buttons stay disabled until both
 * Host and TargetBlockId are set.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Widgets;

namespace Cyvidex.App.Shared.Components.Site.Builder;

/// <summary>
/// The widget catalogue as a list of buttons; a click adds that widget under the target cell of the canvas.
/// </summary>
public class WidgetPalette : ComponentBase
{
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;

    [Parameter] public IBuilderEditHost? Host { get; set; }
    [Parameter] public Guid? TargetBlockId { get; set; }
    [Parameter] public Guid? TargetRowId { get; set; }
    [Parameter] public Guid? TargetColId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "widget-palette");
        foreach (var widget in WidgetCatalog.All)
        {
            // Each click lambda captures this iteration's key, so every button adds its own
            // widget.
            var key = widget.Key;
            builder.OpenComponent<MudButton>(2);
            // Keying by widget key lets Blazor match buttons across renders by identity; Blazor
            // throws if two siblings share a key, so catalogue keys must be unique.
            builder.SetKey(key);
            builder.AddComponentParameter(3, "Variant", Variant.Outlined);
            builder.AddComponentParameter(4, "Size", Size.Small);
            builder.AddComponentParameter(5, "Class", "ma-1");
            builder.AddComponentParameter(6, "Disabled", Host is null || TargetBlockId is null);
            builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddAsync(key)));
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, L[widget.DisplayNameResourceKey].Value)));
            builder.AddAttribute(10, "data-testid", $"widget-palette-{key}");
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Checks Host and TargetBlockId again at click time, when they may differ from the last
    /// render; if either is missing, the click completes without doing anything.
    /// </summary>
    private Task AddAsync(string widgetKey) =>
        Host is not null && TargetBlockId is Guid blockId
            ? Host.AddElementAsync(blockId, TargetRowId, TargetColId, widgetKey)
            : Task.CompletedTask;
}
