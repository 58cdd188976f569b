/*
 * Lets an anonymous visitor claim an account through the token in the /claim/{Token} route.
 * Submitting sends the password and an optional display name, together with the token, to the API
 * client. The outcome is stored for the page's markup, and a success navigates to the login page.
 * _loading and _result are reset and re-rendered around each call.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using ClaimAccountPage = Cyvidex.App.Shared.Resources.Pages.ClaimAccount;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Claim;

/// <summary>
/// Página de reclamo de cuenta legacy.
/// Recibe el token desde la ruta /claim/{Token}.
/// </summary>
[AllowAnonymous]
[Route("/claim/{Token}")]
public partial class ClaimAccount : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<ClaimAccountPage> L { get; set; } = default!;

    [Parameter] public string Token { get; set; } = string.Empty;

    private string _displayName = string.Empty;
    private string _password = string.Empty;
    private bool _loading;
    private ClaimAccountResult? _result;

    private async Task SubmitAsync()
    {
        _loading = true;
        // Clears the previous outcome so a stale message isn't shown while the new request runs.
        _result  = null;
        StateHasChanged();

        try
        {
            // A blank or whitespace-only display name is sent as null.
            var dto    = new ClaimAccountDto(_password, string.IsNullOrWhiteSpace(_displayName) ? null : _displayName);
            var result = await Api.ClaimAccountAsync(Token, dto);
            _result    = result;

            if (result == ClaimAccountResult.Success)
                Nav.NavigateTo("/Account/Login", forceLoad: false);
        }
        catch
        {
            // Any exception, such as a failed request, is shown as InvalidInput.
            _result = ClaimAccountResult.InvalidInput;
        }
        finally
        {
            // Runs after success, failure or navigation, so the loading state is always cleared
            // and redrawn.
            _loading = false;
            StateHasChanged();
        }
    }
}
