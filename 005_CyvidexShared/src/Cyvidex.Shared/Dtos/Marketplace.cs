namespace Cyvidex.Shared.Dtos;

/// <summary>
/// Update for one row of the marketplace catalogue:
/// the offered toggle, both locales' display name + blurb, the
/// display order, the optional kind restriction (A625-6), and —
/// A671-C — the full price set for the row. <paramref name="Prices"/>
/// is the complete desired set, not a partial update; absent kinds
/// carry <see cref="MarketplacePriceResolution.RevertToDefault"/>.
/// Powered by PATCH
/// /api/tenants/{tenantId}/clients/{clientId}/marketplace/{marketplaceProductId}
/// (A639). Catalogue identity and the effective price live on the
/// server.
/// </summary>
/// <param name="IsOffered">Whether the platform default is enabled
/// for this tenant.</param>
/// <param name="DisplayNameEn">Per-tenant English display-name
/// override.</param>
/// <param name="DisplayNameDe">Per-tenant German display-name
/// override.</param>
/// <param name="BlurbEn">Per-tenant English blurb override.</param>
/// <param name="BlurbDe">Per-tenant German blurb override.</param>
/// <param name="SortOrder">Per-tenant sort-order override; must be ≥
/// 0.</param>
/// <param name="RestrictToKind">Optional kind to restrict the
/// offering to: <c>solo</c>, <c>clinic</c>, <c>lab</c>, or
/// <c>paramedic</c>. Null = no restriction. Server-side validation
/// is case-sensitive against <c>TenantKind.*</c>.</param>
/// <param name="Prices">The complete desired set of effective
/// prices, one entry per kind. Entries with
/// <see cref="MarketplacePriceResolution.RevertToDefault"/> clear
/// the per-tenant override.</param>
public sealed record UpdateMarketplaceProductRequest(
    bool IsOffered,
    string? DisplayNameEn,
    string? DisplayNameDe,
    string? BlurbEn,
    string? BlurbDe,
    int SortOrder,
    string? RestrictToKind,
    IReadOnlyList<UpdateMarketplacePriceRequest>? Prices = null);
