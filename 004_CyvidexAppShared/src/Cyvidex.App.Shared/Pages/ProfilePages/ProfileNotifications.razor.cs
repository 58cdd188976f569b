/*
 * Loads the user's notification preferences into a local form when the page initializes, and sends
 * the edited flags back on save. If loading throws or returns null, the form stays null and saving
 * does nothing. _loading and _busy are cleared in finally blocks, so they reset whether the API
 * calls succeed or throw.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using ProfileNotificationsResources = Cyvidex.App.Shared.Resources.Pages.ProfilePages.ProfileNotifications;

namespace Cyvidex.App.Shared.Pages.ProfilePages;

[Route("/profile/notifications")]
public partial class ProfileNotifications
{
    private bool _busy;
    private bool _loading = true;
    /// <summary>
    /// Null until a load succeeds; a null form means there is nothing to save.
    /// </summary>
    private NotificationsForm? _form;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<ProfileNotificationsResources> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var dto = await Api.GetNotificationPreferencesAsync().ConfigureAwait(false);
            if (dto is not null)
            {
                _form = new NotificationsForm
                {
                    Email = dto.Email,
                    Toast = dto.Toast,
                    Push = dto.Push
                };
            }
        }
        catch { /* load error — form stays null, user sees nothing to save */ }
        finally { _loading = false; }
    }

    private async Task SaveAsync()
    {
        // Guards against saving before or after a failed load.
        if (_form is null) return;

        _busy = true;
        try
        {
            // The form holds only three flags, so Sms and WhatsApp are sent as false on every
            // save.
            await Api.UpdateNotificationPreferencesAsync(new NotificationPreferencesDto(
                Email: _form.Email,
                Toast: _form.Toast,
                Push: _form.Push,
                Sms: false,
                WhatsApp: false)).ConfigureAwait(false);

            Snackbar.Add(L["Saved"], Severity.Success);
        }
        catch
        {
            // Any exception from the update ends here; the form keeps the user's edits.
            Snackbar.Add(L["SaveFailed"], Severity.Error);
        }
        finally { _busy = false; }
    }

    private sealed class NotificationsForm
    {
        public bool Email { get; set; }
        public bool Toast { get; set; }
        public bool Push { get; set; }
    }
}
