/*
 * Loads the user's profile details from the API into an editable form and sends edits back.
 * OnInitializedAsync copies the email and date of birth into separate fields and the rest into
 * DetailsForm, then clears the loading flag whether or not the fetch worked. SaveAsync needs a
 * loaded form, builds an update DTO from it plus the date, and on success calls Invalidate on
 * IMeProvider and shows a confirmation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;
using L = Cyvidex.App.Shared.Resources.Pages.ProfilePages.ProfileDetails;

namespace Cyvidex.App.Shared.Pages.ProfilePages;

public partial class ProfileDetails
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<L> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private bool _loading = true;
    private DetailsForm? _form;
    private string? _email;
    private DateTime? _dob;

    /// <summary>
    /// Returns null when the value is null or fits, otherwise the shared max-length message with
    /// max filled in; for max 10, an 11-character value fails.
    /// </summary>
    private string? ValidateMaxLength(string? value, int max) =>
        (value is not null && value.Length > max) ? CL["ValidationMaxLength", max].Value : null;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ProfileDetailsDto? d = await Api.GetProfileDetailsAsync().ConfigureAwait(false);
            if (d is not null)
            {
                // Email is kept outside the form and is never sent back by SaveAsync.
                _email = d.Email;
                // The form's date field holds a DateTime, so the DateOnly becomes that date at
                // midnight.
                _dob = d.DateOfBirth?.ToDateTime(TimeOnly.MinValue);
                _form = new DetailsForm
                {
                    DisplayName = d.DisplayName,
                    Phone = d.Phone,
                    AddressLine1 = d.AddressLine1,
                    AddressLine2 = d.AddressLine2,
                    City = d.City,
                    PostalCode = d.PostalCode,
                    Region = d.Region,
                    Country = d.Country,
                };
            }
        }
        catch
        {
            // nothing required — form stays empty if load fails
        }
        finally
        {
            // Runs after success, a null result or an exception, so loading never stays on.
            _loading = false;
        }
    }

    private async Task SaveAsync()
    {
        // _form stays null when the load returned null or threw, so there is nothing to save.
        if (_form is null)
        {
            return;
        }
        try
        {
            // Drops the time part, reversing the midnight conversion done on load.
            DateOnly? dob = _dob is null ? null : DateOnly.FromDateTime(_dob.Value);
            UpdateProfileDetailsDto dto = new(
                _form.DisplayName, _form.Phone,
                _form.AddressLine1, _form.AddressLine2,
                _form.City, _form.PostalCode,
                _form.Region, _form.Country,
                dob);
            await Api.UpdateProfileDetailsAsync(dto).ConfigureAwait(false);
            // Reached only after the update succeeds; any exception skips this and the success
            // message and shows the error message instead.
            Me.Invalidate();
            Snackbar.Add(L["Saved"], Severity.Success);
        }
        catch
        {
            Snackbar.Add(L["SaveFailed"], Severity.Error);
        }
    }

    private sealed class DetailsForm
    {
        public string DisplayName { get; set; } = "";
        public string? Phone { get; set; }
        public string? AddressLine1 { get; set; }
        public string? AddressLine2 { get; set; }
        public string? City { get; set; }
        public string? PostalCode { get; set; }
        public string? Region { get; set; }
        public string? Country { get; set; }
    }
}
