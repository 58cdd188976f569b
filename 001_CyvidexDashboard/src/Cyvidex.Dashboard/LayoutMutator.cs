using System.Text.Json;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.Dashboard;

public static class LayoutMutator
{
  public const int Columns = 12;

  /// <summary>
  /// Appends a widget of the given type (with optional config discriminator: a `key`/`series` value in config) if missing.
  /// It is placed at the left edge, below the lowest existing widget.
  /// </summary>
  public static IReadOnlyList<DashboardItemDto> AppendIfMissing(IReadOnlyList<DashboardItemDto> items, string type, JsonElement? config, int defaultW, int defaultH)
  {
    // A widget's identity is its type plus discriminator. "series" is checked before "key", so if
    // both are present, "series" decides.
    var disc = Discriminator(config);
    if (items.Any(i => i.Type == type && Discriminator(i.Config) == disc))
    {
      return items;
    }

    // place at bottom-left, stack widget height below the current lowest
    var nextY = items.Count == 0 ? 0 : items.Max(i => i.Y + i.H);
    var w = Math.Min(defaultW, Columns);
    // The id is "p" plus the first 8 hex digits of the GUID, 9 characters in all.
    var id = $"p{Guid.NewGuid():N}"[..9];
    return [.. items, new DashboardItemDto(id, type, config, 0, nextY, w, defaultH)];
  }

  static string? Discriminator(JsonElement? config)
  {
    // Null and non-object configs share the null discriminator, so they count as the same widget
    // of that type.
    if (config is not { ValueKind: JsonValueKind.Object } o)
    {
      return null;
    }
    if (o.TryGetProperty("series", out var s))
    {
      return "series:" + s.GetString();
    }
    if (o.TryGetProperty("key", out var k))
    {
      return "key:" + k.GetString();
    }
    return null;
  }
}
