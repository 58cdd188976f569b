using Microsoft.AspNetCore.Components;

namespace Cyvidex.App.Shared.Components.Health;

/// <summary>
/// Whether a metric's favourable direction is up, down, or unknown.
/// </summary>
public enum FavourableDirection
{
    /// <summary>No inherent good/bad direction.</summary>
    Unknown,

    /// <summary>Higher is better (steps, score, sleep efficiency).</summary>
    Higher,

    /// <summary>Lower is better (resting HR, sedentary minutes).</summary>
    Lower,
}

/// <summary>
/// Good/Bad/Neutral display mode for a trend indicator.
/// </summary>
public enum TrendSentiment
{
    /// <summary>A change in either direction isn't an improvement or regression by itself.</summary>
    Neutral,
    /// <summary>
    /// Good and Bad mark an improvement or regression; Neutral, the zero value, is the default.
    /// </summary>
    Good,
    Bad,
}
