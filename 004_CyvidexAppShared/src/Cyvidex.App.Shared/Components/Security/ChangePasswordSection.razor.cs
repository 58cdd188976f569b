/*
 * Collects a new password and its confirmation, validating that the new one has at least 8
 * characters and that the confirmation matches it. On submit it sends the new password to the API,
 * shows a success or failure snackbar, and clears the fields only on success.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components.Forms;
using Cyvidex.App.Shared.Resources.Pages.ProfilePages;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Components.Security;

public partial class ChangePasswordSection
{
    [Parameter] public bool Visible { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<ProfileSecurity> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private sealed class PasswordEditModel
    {
        public string New { get; set; } = "";
        public string Confirm { get; set; } = "";
    }

    private PasswordEditModel _edit = new();
    private CyvidexForm _form = default!;

    /// <summary>
    /// Empty input passes this check; "abc" (3 chars) returns the too-short message, while
    /// "abcdefgh" (8) passes.
    /// </summary>
    private string? ValidateNew(string value) =>
        (string.IsNullOrEmpty(value) || value.Length >= 8) ? null : L["PasswordTooShort"].Value;

    /// <summary>
    /// Compares against the current New value, so editing New later can leave this result stale
    /// until the form is validated again.
    /// </summary>
    private string? ValidateConfirm(string value) =>
        value != _edit.New ? L["PasswordMismatch"].Value : null;

    private async Task RevalidateConfirmAsync()
    {
        // Skips validation while _form has not been assigned yet.
        if (_form != null)
        {
            await _form.ValidateAsync();
        }
    }

    private async Task SubmitAsync()
    {
        // Any exception from the API call shows the failure snackbar and keeps both entered
        // values.
        try
        {
            await Api.ChangePasswordAsync(_edit.New).ConfigureAwait(false);
            Snackbar.Add(L["PasswordChanged"], Severity.Success);
            // Replacing the model clears both fields after a successful change.
            _edit = new PasswordEditModel();
        }
        catch { Snackbar.Add(L["ActionFailed"], Severity.Error); }
    }
}
