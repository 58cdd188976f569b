using Microsoft.AspNetCore.Components;

namespace Cyvidex.App.Shared.Components.Health;

/// <summary>What direction a metric has been moving — the arrow glyph.</summary>
public enum TrendDirection
{
    Flat,
    Up,
    Down,
    /// <summary>
    /// Classify never returns Unknown; Sentiment maps it to Neutral.
    /// </summary>
    Unknown,
}
