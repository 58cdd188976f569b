/*
 * Loads the signed-in user once through IMeProvider, then renders the app-bar account menu. The
 * menu shows the user's display name and a divider only when that load succeeded. It shows the
 * links to profile, settings and help either way.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>The account menu in the app bar: who is signed in, and the way to the profile, settings and help.</summary>
public class ProfileMenu : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;

    /// <summary>
    /// Stays null until GetMeAsync returns, and stays null for good if it throws; if the call has
    /// to wait, Blazor renders once before it completes, so that first render has no name header
    /// and the next one adds it.
    /// </summary>
    private MeDto? _me;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            _me = await Me.GetMeAsync();
        }
        catch
        {
            // Signed out or the API is unreachable: the menu still offers the profile page, which shows sign-in.
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudMenu>(0);
        builder.AddComponentParameter(1, "Icon", Icons.Material.Filled.AccountCircle);
        builder.AddComponentParameter(2, "Color", Color.Inherit);
        builder.AddComponentParameter(3, "aria-label", CL["Account"].Value);
        builder.AddComponentParameter(4, "AnchorOrigin", Origin.BottomRight);
        builder.AddComponentParameter(5, "TransformOrigin", Origin.TopRight);
        builder.AddComponentParameter(6, "data-testid", "profile-menu");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(menu =>
        {
            if (_me is not null)
            {
                menu.OpenComponent<MudText>(8);
                menu.AddComponentParameter(9, "Typo", Typo.subtitle2);
                menu.AddComponentParameter(10, "Class", "px-4 py-2");
                // The fragment reads _me when the menu renders its content, and it is only built
                // inside the null check above.
                menu.AddAttribute(11, "ChildContent", (RenderFragment)(text => text.AddContent(12, _me.User.DisplayName)));
                menu.CloseComponent();
                menu.OpenComponent<MudDivider>(13);
                menu.CloseComponent();
            }

            // The distinct sequences 14–16 go to Item, which opens a region per link so that the
            // inner numbers 0–4 can repeat without clashing with the header's frames.
            Item(menu, 14, AppRoutes.Profile.Dashboard, Icons.Material.Filled.Person, CL["Profile"].Value);
            Item(menu, 15, AppRoutes.Pages.Settings, Icons.Material.Filled.Settings, CL["Settings"].Value);
            Item(menu, 16, AppRoutes.Pages.Help, Icons.Material.Filled.HelpOutline, CL["Help"].Value);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one MudMenuItem that links to href with the given icon and label; it is static, so
    /// everything it uses comes in as arguments.
    /// </summary>
    private static void Item(RenderTreeBuilder menu, int sequence, string href, string icon, string label)
    {
        menu.OpenRegion(sequence);
        menu.OpenComponent<MudMenuItem>(0);
        menu.AddComponentParameter(1, "Href", href);
        menu.AddComponentParameter(2, "Icon", icon);
        menu.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, label)));
        menu.CloseComponent();
        menu.CloseRegion();
    }
}
