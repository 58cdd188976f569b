/*
 * Holds the footer's state: the current UTC year, fixed once per instance, and whether the host
 * reports the "Web" form factor, checked once at initialization with a case-sensitive comparison.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources.Layout;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Layout;

public partial class Footer : ComponentBase
{
    private readonly int _year = DateTime.UtcNow.Year;

    [Inject]
    private IFormFactor FormFactor { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Cyvidex.App.Shared.Resources.Layout.Footer> L { get; set; } = null!;

    private bool _isWebHost;

    protected override void OnInitialized()
    {
        _isWebHost = string.Equals(FormFactor.GetFormFactor(), "Web", StringComparison.Ordinal);
    }
}
