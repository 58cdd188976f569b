/*
 * Loads the current user's email and the MFA status when the security page initializes, and
 * ReloadAsync refetches only the status afterwards. Both first loads share one try block, so an
 * exception while reading the user also skips the status fetch and leaves both null. _loading is
 * cleared in finally either way.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using ProfileSecurityResources = Cyvidex.App.Shared.Resources.Pages.ProfilePages.ProfileSecurity;

namespace Cyvidex.App.Shared.Pages.ProfilePages;

[Route("/profile/security")]
public partial class ProfileSecurity
{
    private bool _loading = true;
    private MfaStatusDto? _status;
    private string? _email;

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<ProfileSecurityResources> L { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var me = await Me.GetMeAsync().ConfigureAwait(false);
            // A null result from GetMeAsync leaves _email null.
            _email = me?.User.Email;

            var status = await Api.GetMfaStatusAsync().ConfigureAwait(false);
            _status = status;
        }
        catch { /* load error — status stays null */ }
        finally { _loading = false; }
    }

    private async Task ReloadAsync()
    {
        try
        {
            // If this throws, the previous _status is kept; _loading is not touched here.
            var status = await Api.GetMfaStatusAsync().ConfigureAwait(false);
            _status = status;
        }
        catch { /* ignore errors */ }
    }
}
