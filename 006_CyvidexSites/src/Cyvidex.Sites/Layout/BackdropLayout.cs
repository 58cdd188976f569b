/*
 * Defines three background kinds: color, media and gradient.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cyvidex.Sites.Layout;

public enum BackgroundKind
{
    Color,
    Media,
    Gradient,
}
