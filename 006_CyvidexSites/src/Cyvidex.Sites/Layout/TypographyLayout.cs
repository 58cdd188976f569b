/*
 * Defines enum tokens for four font weights and four text alignments.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cyvidex.Sites.Layout;

public enum FontWeightToken
{
    Normal,
    Medium,
    SemiBold,
    Bold,
}

public enum TextAlignToken
{
    Left,
    Center,
    Right,
    Justify,
}
