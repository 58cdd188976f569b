using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Navigation;

namespace Cyvidex.App.Shared.Layout.Nav;

/// <summary>The drawer links of the staff area the route is in.</summary>
public class StaffNav : ComponentBase
{
    [Parameter] public Tier Tier { get; set; }

    [Inject] private IStringLocalizer<Resources.Layout.AppNav> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder) => NavSections.Render(builder, NavSections.ForTier(Tier), L);
}
