/*
 * Turns a grid layout's per-node styles into one CSS string. Build walks each row, then the row's
 * columns, then each column's elements. For every node, AppendNode writes the base style into a
 * desktop buffer and the tablet and phone overrides into two more, all under one attribute
 * selector. BuildDeclarations converts a StyleSet into declarations, with AppendBackground and the
 * two token mappers handling the non-numeric fields. The buffers are joined desktop first, then
 * tablet, then phone, and each breakpoint's rules are wrapped in its media query.
 */
using System.Text;
using Cyvidex.Sites.Layout;

namespace Cyvidex.Sites.Rendering;

/// <summary>
/// Emits a grid layout's row, column and element styles as CSS attribute-selector rules over the
/// rendered <c>data-x-row</c>/<c>data-x-col</c>/<c>data-x-el</c> containers, alongside
/// <see cref="StyleSheetBuilder.TabletMaxWidthPx"/> (≤1024px) and
/// <see cref="StyleSheetBuilder.PhoneMaxWidthPx"/> (≤640px) media queries for per-breakpoint
/// overrides. Produces <see cref="string.Empty"/> for a non-grid layout or an empty row set.
/// </summary>
public static class StyleSheetBuilder
{
    public const int TabletMaxWidthPx = 1024;

    public const int PhoneMaxWidthPx = 640;

    public static string Build(BlockLayout layout)
    {
        ArgumentNullException.ThrowIfNull(layout);

        // A grid that has rows can still yield an empty string when no node has any declaration,
        // because AppendRule drops empty rules.
        if (layout.Mode != LayoutMode.Grid || layout.Rows.Count == 0)
        {
            return string.Empty;
        }

        var desktop = new StringBuilder();
        var tablet = new StringBuilder();
        var phone = new StringBuilder();

        foreach (var row in layout.Rows)
        {
            AppendNode(desktop, tablet, phone, "row", row.Id, row.Style, row.Overrides);
            foreach (var column in row.Columns)
            {
                AppendNode(desktop, tablet, phone, "col", column.Id, column.Style, column.Overrides);
                foreach (var element in column.Elements)
                {
                    AppendNode(desktop, tablet, phone, "el", element.Id, element.Style, element.Overrides);
                }
            }
        }

        var result = new StringBuilder();
        result.Append(desktop);

        // The media blocks come after the base rules and reuse the same selectors, so the later
        // rule wins at equal specificity. Below 1024px the tablet rule overrides desktop. Below
        // 640px both queries match, and the phone block, written last, wins.
        if (tablet.Length > 0)
        {
            result.Append("@media (max-width: ").Append(TabletMaxWidthPx).Append("px){").Append(tablet).Append('}');
        }

        if (phone.Length > 0)
        {
            result.Append("@media (max-width: ").Append(PhoneMaxWidthPx).Append("px){").Append(phone).Append('}');
        }

        return result.ToString();
    }

    private static void AppendNode(
        StringBuilder desktop,
        StringBuilder tablet,
        StringBuilder phone,
        string kind,
        Guid id,
        StyleSet? style,
        BreakpointOverrides? overrides)
    {
        // The id is written in its default hyphenated string form, so the rendered data-x-*
        // attribute must use that same form to match.
        var selector = $"[data-x-{kind}=\"{id}\"]";

        AppendRule(desktop, selector, style);
        AppendRule(tablet, selector, overrides?.Tablet);
        AppendRule(phone, selector, overrides?.Phone);
    }

    private static void AppendRule(StringBuilder sb, string selector, StyleSet? style)
    {
        if (style is null)
        {
            return;
        }

        var declarations = BuildDeclarations(style);
        if (declarations.Length == 0)
        {
            return;
        }

        // For a row whose style sets PaddingTop 16 and Gap 8, this appends
        // [data-x-row="..."]{padding-top:16px;gap:8px;}. Declarations always follow the fixed
        // order in BuildDeclarations.
        sb.Append(selector).Append('{').Append(declarations).Append('}');
    }

    private static string BuildDeclarations(StyleSet style)
    {
        var sb = new StringBuilder();

        // Each field is optional and a null one emits nothing. Numeric fields get a px suffix, and
        // margins are written for top and bottom only.
        if (style.PaddingTop is { } paddingTop)
        {
            sb.Append("padding-top:").Append(paddingTop).Append("px;");
        }

        if (style.PaddingRight is { } paddingRight)
        {
            sb.Append("padding-right:").Append(paddingRight).Append("px;");
        }

        if (style.PaddingBottom is { } paddingBottom)
        {
            sb.Append("padding-bottom:").Append(paddingBottom).Append("px;");
        }

        if (style.PaddingLeft is { } paddingLeft)
        {
            sb.Append("padding-left:").Append(paddingLeft).Append("px;");
        }

        if (style.MarginTop is { } marginTop)
        {
            sb.Append("margin-top:").Append(marginTop).Append("px;");
        }

        if (style.MarginBottom is { } marginBottom)
        {
            sb.Append("margin-bottom:").Append(marginBottom).Append("px;");
        }

        if (style.Background is { } background)
        {
            AppendBackground(sb, background);
        }

        if (style.TextColor is { } textColor)
        {
            // The token text is placed after --x- inside var(), so it must name a custom property
            // defined elsewhere, such as those ThemeCssEmitter writes under :root.
            sb.Append("color:var(--x-").Append(textColor).Append(");");
        }

        if (style.FontFamily is { } fontFamily)
        {
            sb.Append("font-family:").Append(fontFamily).Append(';');
        }

        if (style.FontSize is { } fontSize)
        {
            sb.Append("font-size:").Append(fontSize).Append("px;");
        }

        if (style.FontWeight is { } fontWeight)
        {
            sb.Append("font-weight:").Append(ToCssWeight(fontWeight)).Append(';');
        }

        if (style.TextAlign is { } textAlign)
        {
            sb.Append("text-align:").Append(ToCssTextAlign(textAlign)).Append(';');
        }

        if (style.BorderRadius is { } borderRadius)
        {
            sb.Append("border-radius:").Append(borderRadius).Append("px;");
        }

        if (style.Gap is { } gap)
        {
            sb.Append("gap:").Append(gap).Append("px;");
        }

        if (style.MinHeight is { } minHeight)
        {
            sb.Append("min-height:").Append(minHeight).Append("px;");
        }

        // Only an explicit false hides the node; null or true writes nothing. A phone override set
        // to true therefore cannot undo a display:none written by a wider rule.
        if (style.Visible is false)
        {
            sb.Append("display:none;");
        }

        return sb.ToString();
    }

    private static void AppendBackground(StringBuilder sb, BackgroundToken background)
    {
        // A Kind with no case, or a matching field that is null, adds nothing. A field set for
        // another Kind, such as MediaId on a Color background, is ignored.
        switch (background.Kind)
        {
            case BackgroundKind.Color:
                if (background.ColorToken is not null)
                {
                    sb.Append("background-color:var(--x-").Append(background.ColorToken).Append(");");
                }
                break;
            case BackgroundKind.Media:
                if (background.MediaId is not null)
                {
                    // Media ids use the N format, 32 hex digits without hyphens. The page must
                    // define a variable with exactly that name for the image to apply.
                    sb.Append("background-image:var(--x-media-").Append(background.MediaId.Value.ToString("N")).Append(");");
                }
                break;
            case BackgroundKind.Gradient:
                if (background.GradientToken is not null)
                {
                    sb.Append("background-image:var(--x-gradient-").Append(background.GradientToken).Append(");");
                }
                break;
        }
    }

    /// <summary>
    /// A value outside the four named members throws ArgumentOutOfRangeException, which propagates
    /// out of Build; there is no default weight.
    /// </summary>
    private static string ToCssWeight(FontWeightToken token) => token switch
    {
        FontWeightToken.Normal => "400",
        FontWeightToken.Medium => "500",
        FontWeightToken.SemiBold => "600",
        FontWeightToken.Bold => "700",
        _ => throw new ArgumentOutOfRangeException(nameof(token), token, null)
    };

    /// <summary>
    /// As with ToCssWeight, an undefined member throws out of Build rather than being skipped.
    /// </summary>
    private static string ToCssTextAlign(TextAlignToken token) => token switch
    {
        TextAlignToken.Left => "left",
        TextAlignToken.Center => "center",
        TextAlignToken.Right => "right",
        TextAlignToken.Justify => "justify",
        _ => throw new ArgumentOutOfRangeException(nameof(token), token, null)
    };
}
