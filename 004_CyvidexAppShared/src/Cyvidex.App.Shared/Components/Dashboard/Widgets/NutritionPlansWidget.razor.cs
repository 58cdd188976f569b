using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>
/// Coral nav tile — "Nutrition Plans" → <c>/nutrition-plans</c>. Quick-action
/// tile that doesn't read a domain view.
/// </summary>
public partial class NutritionPlansWidget : ComponentBase
{
    /// <summary>Widget config — unused (the tile has no configuration surface).</summary>
    [Parameter] public JsonElement? Config { get; set; }

    /// <summary>
    /// Localizer over the Dashboard page resources. CL below reads the shared Common resources.
    /// </summary>
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;
}
