/*
 * Renders an outlined info alert saying the website is not part of the plan and, when a tier name
 * is given, naming the current plan after it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Components.Site;

/// <summary>
/// Shown instead of the website screens when the organisation's plan does not include a website.
/// </summary>
public class SiteUpgradeCard : ComponentBase
{
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;

    [Parameter] public string CurrentTierName { get; set; } = "";
    [Parameter] public OrganizationKind Kind { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAlert>(0);
        builder.AddComponentParameter(1, "Severity", Severity.Info);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddAttribute(3, "data-testid", "site-upgrade-card");
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(5, L["WebsiteNotInPlan"].Value);
            // A blank tier name drops both the plan sentence and the space before it.
            if (!string.IsNullOrWhiteSpace(CurrentTierName))
            {
                content.AddContent(6, " ");
                // The indexer with an argument formats the "CurrentPlan" resource with the tier
                // name as its first placeholder.
                content.AddContent(7, L["CurrentPlan", CurrentTierName].Value);
            }
        }));
        builder.CloseComponent();
    }
}
