namespace Cyvidex.Sites.Layout;

// Style tokens (ADR 017). A small set of overrides per node.
//
// Every property defaults to unset; only the overrides being introduced are set. All
// are nullable because partial overrides travel through the tree — an unset property
// is the parent's business, never a reset.

/// <summary>
/// One node's complete set of style overrides. Each property is <c>null</c> (inherit
/// / leave untouched) unless explicitly set.
/// </summary>
public record StyleSet(
    int? PaddingTop = null,
    int? PaddingRight = null,
    int? PaddingBottom = null,
    int? PaddingLeft = null,
    int? MarginTop = null,
    int? MarginBottom = null,
    BackgroundToken? Background = null,
    string? TextColor = null,
    string? FontFamily = null,
    int? FontSize = null,
    FontWeightToken? FontWeight = null,
    TextAlignToken? TextAlign = null,
    int? BorderRadius = null,
    int? Gap = null,
    int? MinHeight = null,
    bool? Visible = null);
