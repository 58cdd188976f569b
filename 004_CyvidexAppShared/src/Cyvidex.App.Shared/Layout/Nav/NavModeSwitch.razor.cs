/*
 * Builds the list of areas the user may act in from the active organisation and the user's roles.
 * It shows them in a dropdown only when there are two or more, preselecting the area for the
 * current tier. Picking one navigates to that area's destination. Nothing is stored here, so each
 * render recomputes both the list and the selection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Layout.Nav;

/// <summary>
/// Switches between the areas the signed-in user may act in for the active organisation (member, admin, staff,
/// platform). Shown only when there is more than one; choosing one opens that area's start page.
/// </summary>
public class NavModeSwitch : ComponentBase
{
    [Parameter] public OrgLocationDto? ActiveOrg { get; set; }
    [Parameter] public MeDto? Me { get; set; }
    [Parameter] public Tier CurrentTier { get; set; }

    [Inject] private IStringLocalizer<Resources.Layout.AppNav> L { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var available = NavModes.Available(ActiveOrg, Me?.User.Roles ?? UserRole.None);
        // Me is checked even though the roles already default to None, so a missing user renders
        // nothing, whatever Available returns.
        if (Me is null || available.Count < 2)
        {
            return;
        }

        // A tier with no area of its own maps to Member, and the result then goes through Fallback
        // together with the available list.
        var current = NavModes.Fallback(NavModes.FromTier(CurrentTier) ?? NavMode.Member, available);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "pa-3");
        builder.AddAttribute(2, "data-testid", "nav-mode-switch");
        builder.OpenComponent<MudSelect<NavMode>>(3);
        builder.AddComponentParameter(4, "Label", L["NavMode"].Value);
        builder.AddComponentParameter(5, "Dense", true);
        builder.AddComponentParameter(6, "Variant", Variant.Outlined);
        // Value comes only from CurrentTier; Switch navigates without storing the choice, so the
        // shown item changes only once CurrentTier does.
        builder.AddComponentParameter(7, "Value", current);
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<NavMode>(this, Switch));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(items =>
        {
            foreach (var mode in available)
            {
                items.OpenComponent<MudSelectItem<NavMode>>(10);
                items.AddComponentParameter(11, "Value", mode);
                // Item labels use the key "NavMode" plus the mode's name, e.g. "NavModeMember".
                items.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, L["NavMode" + mode].Value)));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Without an active organisation, the kind passed to Destination is null.
    /// </summary>
    private void Switch(NavMode mode) => Nav.NavigateTo(NavModes.Destination(mode, ActiveOrg?.Kind));
}
