namespace Cyvidex.App.Shared.Components.Health;

/// <summary>Which way a figure moved, and whether that movement is good, for the change indicators.</summary>
public static class HealthTrend
{
    /// <summary>Up or down when the change exceeds <paramref name="epsilon"/>, else flat.</summary>
    public static TrendDirection Classify(double current, double previous, double epsilon)
    {
        var diff = current - previous;
        // Epsilon is inclusive: with epsilon 0.5, a change of exactly 0.5 is Flat and 0.6 is Up. A
        // NaN difference fails both comparisons and yields Down.
        return Math.Abs(diff) <= epsilon ? TrendDirection.Flat : diff > 0 ? TrendDirection.Up : TrendDirection.Down;
    }

    /// <summary>Good when the figure moved the favourable way, bad when the other way; neutral otherwise.</summary>
    public static TrendSentiment Sentiment(TrendDirection direction, FavourableDirection good) => (direction, good) switch
    {
        (TrendDirection.Up, FavourableDirection.Higher) or (TrendDirection.Down, FavourableDirection.Lower) => TrendSentiment.Good,
        (TrendDirection.Up, FavourableDirection.Lower) or (TrendDirection.Down, FavourableDirection.Higher) => TrendSentiment.Bad,
        _ => TrendSentiment.Neutral,
    };
}
