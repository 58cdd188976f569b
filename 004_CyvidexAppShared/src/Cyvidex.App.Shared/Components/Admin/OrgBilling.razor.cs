using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components.Admin;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Admin;

/// <summary>
/// Org Admin "Billing" tab — the org's current platform plan, its key tier
/// limits, the renewal date, a link out to Stripe's customer billing portal
/// (or a "Change plan" picker when there's no Stripe customer yet) and the
/// invoice-history table below it.
/// </summary>
public partial class OrgBilling
{
    [Parameter] public Guid OrgId { get; set; }
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Admin.OrgBilling> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private OrgBillingDto? _billing;
    private bool _showUpgradePicker;
    private IReadOnlyList<PlatformPriceTierDto>? _tiers;
    private Guid _loadedOrgId;

    protected override async Task OnParametersSetAsync()
    {
        // Billing is refetched only when OrgId actually changes, so a parent re-render with the
        // same org does not hit the API again. The picker flag and cached tiers are cleared so one
        // org's tier list never shows for another.
        if (OrgId != _loadedOrgId)
        {
            _loadedOrgId = OrgId;
            _billing = await Api.GetOrgBillingAsync(OrgId);
            _showUpgradePicker = false;
            _tiers = null;
        }
    }

    private async Task ManageAsync()
    {
        var portal = await Api.StartBillingPortalAsync(OrgId);
        // A null portal URL leaves the user on the page with an info toast instead of navigating.
        if (portal is null)
        {
            Snackbar.Add(L["PortalUnavailable"], Severity.Info);
            return;
        }
        // External (Stripe) — a hard navigation off the app entirely.
        Nav.NavigateTo(portal, forceLoad: true);
    }

    private async Task ToggleUpgradePickerAsync()
    {
        _showUpgradePicker = !_showUpgradePicker;
        // Tiers are fetched once per org, on the first open. Closing the picker keeps the cached
        // list. With `_billing` still null nothing is fetched.
        if (_showUpgradePicker && _tiers is null && _billing is not null)
        {
            // Paid tiers only (`MonthlyPriceCents > 0`) — free tiers aren't an upgrade.
            var all = await Api.GetPlatformPricingAsync(_billing.Kind, false);
            _tiers = all.Where(t => t.MonthlyPriceCents > 0).ToList();
        }
    }

    // "Upgrade" is just a checkout for a different tier.
    private async Task UpgradeToTierAsync(PlatformPriceTierDto tier)
    {
        var url = await Api.StartCheckoutAsync(new OnboardingCheckoutDto(
            OrgId, tier.Id, Cyvidex.Domain.Enums.BillingCadence.Monthly));
        if (url is null)
        {
            Snackbar.Add(L["CheckoutUnavailable"], Severity.Info);
            return;
        }
        // External (Stripe) — a hard navigation off the app entirely.
        Nav.NavigateTo(url, forceLoad: true);
    }

    private static string FormatInvoiceAmount(BillingInvoiceDto invoice)
    {
        var culture = invoice.Currency == "EUR"
            ? CultureInfo.GetCultureInfo("de-DE")
            : CultureInfo.GetCultureInfo("en-US");
        // Decimal division keeps the cents: 1999 with "EUR" gives "19,99 €". Any other currency
        // string, including "eur", formats as en-US, giving "$19.99".
        return ((decimal)invoice.AmountCents / 100m).ToString("C2", culture);
    }

    private static string FormatPrice(int cents, string currency)
    {
        var culture = currency == "EUR"
            ? CultureInfo.GetCultureInfo("de-DE")
            : CultureInfo.GetCultureInfo("en-US");
        return ((decimal)cents / 100m).ToString("C2", culture);
    }
}
