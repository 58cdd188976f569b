/*
 * Fetches admin revenue for the scoped organization over a week range that
 * WidgetPresentation.RangeWeeks derives from Config and 4, then formats the total for display.
 * _loading clears in every outcome; on a null result or an exception, the value stays a dash.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public partial class RevenueThisPeriodWidget : ComponentBase
{
    [Inject] private ILogger<RevenueThisPeriodWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }
    [Parameter] public JsonElement? Config { get; set; }

    private bool _loading = true;
    private string _displayValue = "—";
    private string? _currency;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var rev = await Api.GetAdminRevenueAsync(Scope?.OrgId, WidgetPresentation.RangeWeeks(Config, 4));
            // N2 uses the current culture, so under en-US 123456 cents shows as 1,234.56.
            if (rev != null) { _currency = rev.Currency; _displayValue = (rev.TotalCents / 100.0).ToString("N2"); }
        }
        catch { }
        finally { _loading = false; }
        Logger.LogDebug("Dashboard.Widget.RevenueThisPeriod org={Org}", Scope?.OrgId);
    }
}
