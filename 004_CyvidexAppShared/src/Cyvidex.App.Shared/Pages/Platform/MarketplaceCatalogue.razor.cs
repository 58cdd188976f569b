/*
 * Backs a Blazor page that lists marketplace products, lets the user start a catalogue sync,
 * switch products on or off, and edit sell prices in one chosen currency. Each successful sync or
 * product update ends in LoadAsync, which refetches the whole catalogue and keeps the selected
 * currency only if it still appears in the catalogue. The _loading and _syncing flags bracket the
 * awaited API calls, and a finished sync leaves at most one of _syncResult and _syncFailureReason
 * set. Failed product updates log a warning and show a localized error snackbar.
 */
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Platform;

public partial class MarketplaceCatalogue : ComponentBase
{
    [Inject]
    private ICyvidexApiClient Api { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Resources.Pages.Platform.MarketplaceCatalogue> L { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = null!;

    [Inject]
    private ILogger<MarketplaceCatalogue> Logger { get; set; } = null!;

    private IReadOnlyList<MarketplaceProductDto>? _catalogue;
    private bool _loading = true;
    private bool _syncing;
    private MarketplaceSyncFailureReason? _syncFailureReason;
    private MarketplaceSyncResultDto? _syncResult;
    private string? _selectedCurrency;

    /// <summary>
    /// Latest non-null sync time across all products; null when the catalogue is missing or empty,
    /// or when no product has a sync time.
    /// </summary>
    private DateTimeOffset? LastSyncedAt =>
        _catalogue is { Count: > 0 } rows
            ? rows.Where(p => p.LastSyncedAt is not null).Select(p => p.LastSyncedAt).Max()
            : null;

    protected override async Task OnInitializedAsync()
    {
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Set again on every reload, including reloads after a sync or edit, so the page can show
        // loading state for those too.
        _loading = true;
        try
        {
            _catalogue = await Api.GetMarketplaceCatalogueAsync();
            if (_catalogue is { Count: > 0 })
            {
                var currencies = DistinctCurrencies(_catalogue);
                // Keeps the user's choice across reloads unless that currency vanished; the
                // ordinal comparison treats "eur" and "EUR" as different. An empty catalogue
                // leaves the selection untouched.
                if (_selectedCurrency is null || !currencies.Contains(_selectedCurrency, StringComparer.Ordinal))
                    _selectedCurrency = DefaultCurrency(_catalogue);
            }
        }
        finally
        {
            // Cleared in finally, so an exception from the API still propagates but does not leave
            // the page stuck loading.
            _loading = false;
        }
    }

    private async Task SyncAsync()
    {
        _syncing = true;
        // Both outcome fields are cleared first, so a message from an earlier sync is not shown
        // while this one runs or after it fails differently.
        _syncResult = null;
        _syncFailureReason = null;
        try
        {
            var outcome = await Api.SyncMarketplaceCatalogueAsync();
            if (outcome.Result is null)
            {
                // A missing Result with no reason becomes Unknown, which SyncFailureMessage shows
                // as the generic unavailable text.
                var reason = outcome.FailureReason ?? MarketplaceSyncFailureReason.Unknown;
                Logger.LogWarning("Platform.MarketplaceCatalogue.Sync failed reason={Reason}", reason);
                _syncFailureReason = reason;
                return;
            }
            Logger.LogInformation(
                "Platform.MarketplaceCatalogue.Sync ok added={Added} updated={Updated} withdrawn={Withdrawn}",
                outcome.Result.Added, outcome.Result.Updated, outcome.Result.Withdrawn);
            _syncResult = outcome.Result;
            // The catalogue is refetched only on success; a failed sync returns early and keeps
            // the current rows.
            await LoadAsync();
        }
        finally
        {
            _syncing = false;
        }
    }

    /// <summary>
    /// Only the two rejection reasons get their own text; every other reason, Unknown included,
    /// maps to SyncUnavailable.
    /// </summary>
    private string SyncFailureMessage(MarketplaceSyncFailureReason reason) => reason switch
    {
        MarketplaceSyncFailureReason.CredentialRejected => L["SyncCredentialRejected"],
        MarketplaceSyncFailureReason.EntitlementRejected => L["SyncEntitlementRejected"],
        _ => L["SyncUnavailable"]
    };

    private void OnCurrencyChanged(string currency) => _selectedCurrency = currency;

    private async Task OnOfferedChangedAsync(MarketplaceProductDto product, bool value)
    {
        // Never offered without a defined sale price in the presented currency, so a product
        // whose sell prices were cleared cannot be switched on.
        if (value && PriceFor(product, _selectedCurrency)?.SellPrice is null)
            return;

        // Resends the product's current names, blurbs, sort order and kind restriction unchanged,
        // with only the offered flag taken from the toggle and no price list.
        var request = new UpdateMarketplaceProductRequest(value, product.DisplayNameEn, product.DisplayNameDe,
            product.BlurbEn, product.BlurbDe, product.SortOrder, product.RestrictToKind);
        var ok = await Api.UpdateMarketplaceProductAsync(product.Id, request);
        if (ok)
        {
            Logger.LogInformation("Platform.MarketplaceCatalogue.SetOffered ok id={Id} offered={Offered}", product.Id, value);
            await LoadAsync();
        }
        else
        {
            Logger.LogWarning("Platform.MarketplaceCatalogue.SetOffered failed id={Id}", product.Id);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    private async Task UpdateSellPriceAsync(MarketplaceProductDto product, MarketplaceProductPriceDto price, decimal? newSellPrice)
    {
        // Only the one currency and price type being edited is sent; a null newSellPrice is passed
        // through as is.
        var prices = new List<UpdateMarketplacePriceRequest>
        {
            new(price.Currency, price.PriceType, newSellPrice)
        };
        var request = new UpdateMarketplaceProductRequest(product.IsOffered, product.DisplayNameEn, product.DisplayNameDe,
            product.BlurbEn, product.BlurbDe, product.SortOrder, product.RestrictToKind, prices);
        var ok = await Api.UpdateMarketplaceProductAsync(product.Id, request);
        if (ok)
        {
            Logger.LogInformation("Platform.MarketplaceCatalogue.SetSellPrice ok id={Id} currency={Currency}", product.Id, price.Currency);
            await LoadAsync();
        }
        else
        {
            Logger.LogWarning("Platform.MarketplaceCatalogue.SetSellPrice failed id={Id} currency={Currency}", product.Id, price.Currency);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    /// <summary>
    /// Falls back to ProviderName when the English name is null, empty or whitespace.
    /// </summary>
    private static string DisplayName(MarketplaceProductDto product) =>
        string.IsNullOrWhiteSpace(product.DisplayNameEn) ? product.ProviderName : product.DisplayNameEn;

    /// <summary>
    /// Returns the first price row whose currency matches exactly, or null when no currency is
    /// selected or none matches.
    /// </summary>
    private static MarketplaceProductPriceDto? PriceFor(MarketplaceProductDto product, string? currency) =>
        currency is null
            ? null
            : product.Prices.FirstOrDefault(p => p.Currency == currency);

    private static IReadOnlyList<string> DistinctCurrencies(IReadOnlyList<MarketplaceProductDto> rows) =>
        rows.SelectMany(p => p.Prices.Select(pr => pr.Currency))
            .Distinct(StringComparer.Ordinal)
            .OrderBy(c => c, StringComparer.Ordinal)
            .ToList();

    /// <summary>
    /// Each product counts a currency once, so the winner is the currency priced by the most
    /// products, with ties going to the ordinally smallest code. Example: A has EUR and USD, B has
    /// USD, C has EUR and GBP gives EUR 2, USD 2, GBP 1, so EUR. Null when no product has a price.
    /// </summary>
    private static string? DefaultCurrency(IReadOnlyList<MarketplaceProductDto> rows) =>
        rows.SelectMany(p => p.Prices.Select(pr => pr.Currency).Distinct(StringComparer.Ordinal))
            .GroupBy(c => c, StringComparer.Ordinal)
            .OrderByDescending(g => g.Count())
            .ThenBy(g => g.Key, StringComparer.Ordinal)
            .Select(g => g.Key)
            .FirstOrDefault();

    /// <summary>
    /// OrderBy on !IsAvailable puts false first, so available products come before unavailable
    /// ones.
    /// </summary>
    private static IEnumerable<MarketplaceProductDto> SortedRows(IReadOnlyList<MarketplaceProductDto> rows) =>
        rows.OrderBy(p => !p.IsAvailable)
            .ThenBy(p => p.SortOrder)
            .ThenBy(p => DisplayName(p), StringComparer.Ordinal);

    private string FormatBillingPeriod(MarketplaceProductDto product)
    {
        if (string.IsNullOrEmpty(product.BillingPeriodType))
            return L["NoBillingPeriod"];
        // For type "Month" with count 3 the localized pattern gets "Month" as {0} and 3 as {1}; a
        // count of 1 or null returns the type alone.
        if (product.BillingPeriodCount is > 1)
            return string.Format(L["BillingPeriodMultiplier"].Value, product.BillingPeriodType, product.BillingPeriodCount);
        return product.BillingPeriodType;
    }

    private static string FormatMoney(decimal? amount, string? currency)
    {
        if (amount is null || currency is null) return "—";
        // The culture only sets the currency symbol and number layout; any currency outside these
        // three is formatted with en-US conventions.
        var cultureTag = currency switch
        {
            "EUR" => "de-DE",
            "USD" => "en-US",
            "GBP" => "en-GB",
            _ => "en-US"
        };
        return amount.Value.ToString("C2", System.Globalization.CultureInfo.GetCultureInfo(cultureTag));
    }

    private string FormatMargin(MarketplaceProductDto product)
    {
        var price = PriceFor(product, _selectedCurrency);
        // A margin needs both sell price and cost; for example, sell 12.50 and cost 9.00 in EUR
        // gives 3,50 €.
        if (price?.SellPrice is null || price.Cost is null) return "—";
        return FormatMoney(price.SellPrice.Value - price.Cost.Value, _selectedCurrency);
    }
}
