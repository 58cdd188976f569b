using Microsoft.AspNetCore.Components;

namespace Cyvidex.App.Shared.Components.Health;

/// <summary>
/// One figure on a health page — a count or rate with a caption, plus an
/// optional change-direction indicator.
/// </summary>
/// <remarks>
/// The change indicator says which way a figure moved without colouring it as
/// good or bad unless told which way is favourable. Direction and
/// favourability are deliberately two separate inputs — see
/// &lt;see cref="TrendDirection"/&gt; and &lt;see cref="FavourableDirection"/&gt;.
/// </remarks>
public partial class HealthStatTile
{
    /// <summary>The stable identifier of the fact this tile shows; used in the
    /// tile's test ids.</summary>
    [Parameter, EditorRequired]
    public string Key { get; set; } = string.Empty;

    /// <summary>The fact's caption.</summary>
    [Parameter, EditorRequired]
    public string Label { get; set; } = string.Empty;

    /// <summary>The figure, already formatted. A null value renders as the
    /// empty state — a dash — never a zero.</summary>
    [Parameter]
    public string? Value { get; set; }

    /// <summary>A short unit caption rendered beside the figure. Null or blank
    /// omits it.</summary>
    [Parameter]
    public string? Unit { get; set; }

    /// <summary>
    /// The change versus the compared-to period, already formatted
    /// (“+8 vs last week”). Null omits the indicator, as does a null value.
    /// </summary>
    [Parameter]
    public string? Delta { get; set; }

    /// <summary>A caption rendered after the delta. Null or blank omits it.</summary>
    [Parameter]
    public string? DeltaCaption { get; set; }

    /// <summary>Whether the figure rose or fell; any other direction draws a
    /// neutral rule.</summary>
    [Parameter]
    public TrendDirection Direction { get; set; }

    /// <summary>Whether a rise is good, bad, or neither.</summary>
    [Parameter]
    public FavourableDirection GoodDirection { get; set; }

    /// <summary>Renders the tile tighter.</summary>
    [Parameter]
    public bool Compact { get; set; }

    /// <summary>
    /// The arrow follows only the direction, never favourability. Only Up and Down get an arrow;
    /// any other value draws the Remove rule.
    /// </summary>
    private string DeltaIcon => Direction switch
    {
        TrendDirection.Up => MudBlazor.Icons.Material.Filled.ArrowUpward,
        TrendDirection.Down => MudBlazor.Icons.Material.Filled.ArrowDownward,
        _ => MudBlazor.Icons.Material.Filled.Remove,
    };

    /// <summary>
    /// The colour class depends on both the direction and which way is favourable, so the same
    /// arrow can be styled good in one tile and bad in another. Any sentiment other than Good or
    /// Bad gets the neutral class.
    /// </summary>
    private string DeltaClass => HealthTrend.Sentiment(Direction, GoodDirection) switch
    {
        TrendSentiment.Good => "good",
        TrendSentiment.Bad => "bad",
        _ => "neutral",
    };
}
