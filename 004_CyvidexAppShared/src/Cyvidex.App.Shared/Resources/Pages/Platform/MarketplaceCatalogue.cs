namespace Cyvidex.App.Shared.Resources.Pages.Platform;

/// <summary>
/// Compile-only marker for MarketplaceCatalogue localized resources.
/// </summary>
public sealed class MarketplaceCatalogue;
