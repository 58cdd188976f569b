namespace Cyvidex.Domain.Enums;

/// <summary>
/// Marketplace providers with fixed values, Unknown being the zero default.
/// </summary>
public enum MarketplaceProvider
{
    Unknown = 0,
    Infinigate = 1,
}
