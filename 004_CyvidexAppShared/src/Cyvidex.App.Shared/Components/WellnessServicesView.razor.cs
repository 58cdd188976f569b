/*
 * Loads the services for one tier from the API client once, when the component initializes, and
 * keeps them in a list while a loading flag tracks progress. It also formats integer cent amounts
 * as currency text for display.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Services a wellness org offers for a given tier (read-only view).
/// </summary>
public partial class WellnessServicesView
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    [Inject] private IStringLocalizer<Resources.Components.WellnessServicesView> L { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>The tier whose services are listed (e.g. "spa").</summary>
    [Parameter, EditorRequired] public string Tier { get; set; } = "spa";

    /// <summary>
    /// Starts empty so the markup can render before the API call finishes.
    /// </summary>
    private List<WellnessServiceDto> _services = new();
    private bool _loading = true;

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        // Tier is read only here, so a later change to the parameter does not reload the list. If
        // this call throws, _loading stays true.
        var services = await Api.GetWellnessOrgServicesAsync(Tier);
        _services = services.ToList();
        _loading = false;
    }

    /// <summary>
    /// 1999 with "EUR" gives "€19.99", and an unlisted code such as "CHF" gives "CHF 19.99". N2
    /// follows the current culture's separators.
    /// </summary>
    private static string FormatAmount(int cents, string currency)
    {
        var symbol = currency switch
        {
            "EUR" => "€",
            "USD" => "$",
            "GBP" => "£",
            _ => currency + " "
        };

        return $"{symbol}{(decimal)cents / 100m:N2}";
    }
}
