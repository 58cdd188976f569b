using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Cyvidex.Domain.Enums;

namespace Cyvidex.App.Shared.Layout.Nav;

/// <summary>The drawer links of the member area, for the kind of organisation the member acts in.</summary>
public class MemberNav : ComponentBase
{
    [Parameter] public OrganizationKind ActiveKind { get; set; }

    /// <summary>On the web the app download page is offered too.</summary>
    [Parameter] public bool IsWebHost { get; set; }

    [Inject] private IStringLocalizer<Resources.Layout.AppNav> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
        => NavSections.Render(builder, NavSections.ForMember(ActiveKind, IsWebHost), L);
}
