/*
 * Renders the platform administration drawer by passing the platform section set and the AppNav
 * localizer to the shared NavSections renderer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace Cyvidex.App.Shared.Layout.Nav;

/// <summary>The drawer links of the platform administration.</summary>
public class PlatformNav : ComponentBase
{
    [Inject] private IStringLocalizer<Resources.Layout.AppNav> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder) => NavSections.Render(builder, NavSections.Platform, L);
}
