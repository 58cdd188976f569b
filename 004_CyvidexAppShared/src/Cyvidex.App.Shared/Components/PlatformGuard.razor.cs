/*
 * Renders its child content only for a signed-in user whose roles include the PlatformAdmin flag,
 * loading the current user once at initialization. A missing user or a missing flag shows a
 * warning snackbar and navigates to the root path. _loading stays true until the check finishes,
 * and _authorized is set only on success; the markup can use both flags.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.App.Shared.Resources;

using Cyvidex.App.Shared.Resources.Components;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Vaktkomponent för plattformssidor: hämtar den inloggade användaren och släpper bara igenom
/// <see cref="ChildContent"/> om användaren har <see cref="UserRole.Platform"/>;
/// annars snackbar + omdirigering till <c>/</c>.
/// </summary>
public partial class PlatformGuard
{
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.PlatformGuard> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    private bool _loading = true;
    /// <summary>
    /// Defaults to false, so any path that returns early or throws leaves the user unauthorized.
    /// </summary>
    private bool _authorized;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var me = await Me.GetMeAsync();
            if (me is null)
            {
                Snackbar.Add(CL["SignInRequired"].Value, Severity.Warning);
                // forceLoad false navigates within the running app instead of reloading the page.
                Nav.NavigateTo("/", forceLoad: false);
                return;
            }
            // HasFlag tests a bit in the role flags, so a user with several roles passes as long
            // as PlatformAdmin is among them.
            if (!me.User.Roles.HasFlag(UserRole.PlatformAdmin))
            {
                Snackbar.Add(L["PlatformAccessOnly"].Value, Severity.Warning);
                Nav.NavigateTo("/", forceLoad: false);
                return;
            }
            _authorized = true;
        }
        finally
        {
            // Runs even when GetMeAsync throws; the exception still propagates, with _authorized
            // left false.
            _loading = false;
        }
    }
}
