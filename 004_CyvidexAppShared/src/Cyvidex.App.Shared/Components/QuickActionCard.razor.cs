/*
 * Holds the parameters and injected localizer for a card component whose markup reads them.
 * CardClass turns the optional Tile parameter into the card's CSS class string.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Components;

public partial class QuickActionCard : ComponentBase
{
    /// <summary>
    /// Fixed SVG markup shared by every card; unlike Icon, callers cannot replace it.
    /// </summary>
    private const string OpenIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4l-1.41 1.41L16.17 11H4v2h12.17l-5.58 5.59L12 20l8-8z\"/>";

    [Parameter, EditorRequired] public string Title { get; set; } = string.Empty;
    [Parameter, EditorRequired] public string Description { get; set; } = string.Empty;
    /// <summary>
    /// Falls back to the root path if a caller omits it, since EditorRequired only raises a
    /// design-time warning.
    /// </summary>
    [Parameter, EditorRequired] public string Href { get; set; } = "/";
    [Parameter, EditorRequired] public string Icon { get; set; } = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 17.27 18.18 21l-1.64-7.03L22 9.24l-7.19-.61L12 2 9.19 8.63 2 9.24l5.46 4.73L5.82 21z\"/>";
    /// <summary>When set to any non-empty value, the card gets a glass surface.</summary>
    [Parameter] public string? Tile { get; set; }

    [Inject] private Microsoft.Extensions.Localization.IStringLocalizer<Common> CL { get; set; } = default!;

    /// <summary>Card chrome: interactive lift, plus a glass surface for tiles.</summary>
    private string CardClass
    {
        get
        {
            // The three base classes are always present, so a null Tile yields "h-100 x-elevated
            // x-lift".
            var cls = new System.Collections.Generic.List<string> { "h-100", "x-elevated", "x-lift" };
            // A whitespace-only Tile counts as unset: Tile = " " adds nothing, while Tile = "1"
            // appends x-glass.
            if (!string.IsNullOrWhiteSpace(Tile)) cls.Add("x-glass");
            return string.Join(" ", cls);
        }
    }
}
