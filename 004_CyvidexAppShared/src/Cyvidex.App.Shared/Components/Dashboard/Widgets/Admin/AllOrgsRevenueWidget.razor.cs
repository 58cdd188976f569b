/*
 * Shows total revenue across all organisations as a formatted amount, with its currency code
 * beneath. OnInitializedAsync reads the admin summary once, converts cents to a two-decimal
 * string, records the currency, then clears _loading whatever happened. BuildRenderTree shows a
 * skeleton until then. On failure or a null summary the card shows the dash placeholder and no
 * currency line.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class AllOrgsRevenueWidget : ComponentBase
{
    private bool _loading = true;
    /// <summary>
    /// Placeholder kept when no summary is loaded; it is replaced only on a successful, non-null
    /// result.
    /// </summary>
    private string _display = "—";
    /// <summary>
    /// Null or empty suppresses the currency line.
    /// </summary>
    private string? _currency;

    /// <summary>
    /// Optional; drives both the title and the colour of the amount.
    /// </summary>
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private ILogger<AllOrgsRevenueWidget> Logger { get; set; } = default!;

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated h-100");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px");
        builder.AddComponentParameter(4, "data-testid", "widget-AllOrgsRevenue");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(8);
                content.AddComponentParameter(9, "Typo", Typo.subtitle2);
                content.AddComponentParameter(10, "Class", "mud-text-secondary");
                content.AddAttribute(11, "ChildContent", (RenderFragment)(title =>
                    title.AddContent(12, WidgetPresentation.Title("AllOrgsRevenue", Config, null))));
                content.CloseComponent();

                if (_loading)
                {
                    content.OpenComponent<MudSkeleton>(13);
                    content.AddComponentParameter(14, "Width", "60%");
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<MudText>(15);
                content.AddComponentParameter(16, "Typo", Typo.h4);
                content.AddComponentParameter(17, "Style", "font-weight:800");
                content.AddComponentParameter(18, "Color", WidgetPresentation.AccentColor(Config));
                content.AddAttribute(19, "ChildContent", (RenderFragment)(value =>
                    value.AddContent(20, _display)));
                content.CloseComponent();

                // The currency text renders only when the summary gave a non-empty value, so a
                // failed load shows the dash alone.
                if (!string.IsNullOrEmpty(_currency))
                {
                    content.OpenComponent<MudText>(21);
                    content.AddComponentParameter(22, "Typo", Typo.button);
                    content.AddComponentParameter(23, "Class", "mud-text-secondary");
                    content.AddAttribute(24, "ChildContent", (RenderFragment)(currency =>
                        currency.AddContent(25, _currency)));
                    content.CloseComponent();
                }
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var summary = await Api.GetAdminOrgsSummaryAsync();
            if (summary is not null)
            {
                _currency = summary.Totals.Currency;
                // Dividing by 100.0 forces floating-point division. For example, 123456 cents
                // becomes 1234.56, and "N2" gives "1,234.56" under an en-US culture, because N
                // formats use the current culture's group and decimal separators.
                _display = (summary.Totals.RevenueCents / 100.0).ToString("N2");
            }
        }
        catch
        {
            // Transient — widget shows the placeholder value until the next refresh tick.
        }
        finally
        {
            // Runs whether the call succeeded, returned null or threw, so the card never stays in
            // the skeleton state.
            _loading = false;
        }
        Logger.LogDebug("Dashboard.Widget.AllOrgsRevenue");
    }
}
