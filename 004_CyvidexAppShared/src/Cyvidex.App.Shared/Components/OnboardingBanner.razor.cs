/*
 * Renders an info alert with a localized message and a filled button linking to the onboarding
 * start route, or nothing at all when Visible is false; the parent decides visibility, because the
 * component reads no onboarding state of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Navigation;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Shown on the member home while the member has not finished onboarding: says so and sends them on to
/// the onboarding (<see cref="AppRoutes.Onboarding.Start"/>). Renders nothing when <see cref="Visible"/> is false.
/// </summary>
public class OnboardingBanner : ComponentBase
{
    [Inject] private IStringLocalizer<Resources.Components.OnboardingBanner> L { get; set; } = default!;

    [Parameter] public bool Visible { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning before any frame is opened leaves an empty render tree, so neither the alert
        // nor its bottom margin takes space.
        if (!Visible) return;

        builder.OpenComponent<MudAlert>(0);
        builder.AddComponentParameter(1, "Severity", Severity.Info);
        builder.AddComponentParameter(2, "Class", "mb-4");
        builder.AddComponentParameter(3, "data-testid", "onboarding-banner");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(alert =>
        {
            alert.OpenElement(5, "div");
            // flex-wrap lets the button drop below the text on narrow screens instead of squeezing
            // it.
            alert.AddAttribute(6, "class", "d-flex align-center justify-space-between gap-2 flex-wrap");
            alert.OpenElement(7, "span");
            alert.AddContent(8, L["Text"].Value);
            alert.CloseElement();
            alert.OpenComponent<MudButton>(9);
            alert.AddComponentParameter(10, "Size", Size.Small);
            alert.AddComponentParameter(11, "Variant", Variant.Filled);
            alert.AddComponentParameter(12, "Color", Color.Primary);
            // With Href set, MudButton renders as a link, so the click navigates without any
            // handler here.
            alert.AddComponentParameter(13, "Href", AppRoutes.Onboarding.Start);
            alert.AddComponentParameter(14, "data-testid", "onboarding-banner-finish");
            alert.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, L["Finish"].Value)));
            alert.CloseComponent();
            alert.CloseElement();
        }));
        builder.CloseComponent();
    }
}
