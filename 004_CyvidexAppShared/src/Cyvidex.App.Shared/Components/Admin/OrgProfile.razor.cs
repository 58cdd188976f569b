/*
 * Loads one organization's profile through the API client, copies it into a mutable edit model,
 * offers field validators, and sends the edited values back. OnParametersSetAsync calls LoadAsync
 * only when OrgId changes. LoadAsync fills _profile and rebuilds _edit from it. SaveAsync turns
 * _edit into an update DTO and stores the server's reply in _profile. Save does nothing until a
 * load has produced a profile, and load or save failures are logged, with save outcomes also shown
 * as snackbar messages.
 */
using System.ComponentModel.DataAnnotations;

using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

using MudBlazor;

using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Admin;

public partial class OrgProfile : ComponentBase
{
    [Parameter]
    public Guid OrgId { get; set; }

    [Inject]
    private ILogger<OrgProfile> Logger { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    [Inject]
    private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Starts true and is cleared only in LoadAsync's finally block, whether the fetch succeeds or
    /// throws.
    /// </summary>
    private bool _loading = true;
    private OrgProfileDto? _profile;
    /// <summary>
    /// Remembers which OrgId was last loaded, so repeated parameter sets with the same id don't
    /// refetch.
    /// </summary>
    private Guid _loadedOrgId;
    private ProfileEditModel _edit = new();

    protected override async Task OnParametersSetAsync()
    {
        // A parent re-render calls this again with unchanged parameters; without the comparison,
        // each call would reload and overwrite unsaved edits in _edit.
        if (OrgId != _loadedOrgId)
        {
            // Recorded before the await, so a parameter set that arrives during the load with the
            // same id starts no second load.
            _loadedOrgId = OrgId;
            await LoadAsync();
        }
    }

    private async Task LoadAsync()
    {
        _loading = true;
        try
        {
            var response = await Api.GetOrgProfileAsync(OrgId);
            _profile = response;
            if (_profile is not null)
            {
                // Rebuilt only for a non-null response; on a null response _edit keeps its
                // previous values. Social links are copied into new objects, so edits never touch
                // _profile's list.
                _edit = new ProfileEditModel
                {
                    Email = _profile.Email,
                    Phone = _profile.Phone,
                    Fax = _profile.Fax,
                    WebsiteUrl = _profile.WebsiteUrl,
                    LogoUrl = _profile.LogoUrl,
                    AddressLine = _profile.AddressLine,
                    City = _profile.City,
                    PostalCode = _profile.PostalCode,
                    Region = _profile.Region,
                    Country = _profile.Country,
                    SocialLinks = _profile.SocialLinks
                        .Select(s => new SocialLinkEdit { Platform = s.Platform, Url = s.Url })
                        .ToList()
                };
            }
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Org.Profile.Load failed orgId={OrgId}", OrgId);
            // Clearing the profile after a failure makes SaveAsync return early.
            _profile = null;
        }
        finally
        {
            _loading = false;
        }
    }

    private sealed class SocialLinkEdit
    {
        public string Platform { get; set; } = "";
        public string Url { get; set; } = "";
    }

    private sealed class ProfileEditModel
    {
        public string? Email { get; set; }
        public string? Phone { get; set; }
        public string? Fax { get; set; }
        public string? WebsiteUrl { get; set; }
        public string? LogoUrl { get; set; }
        public string? AddressLine { get; set; }
        public string? City { get; set; }
        public string? PostalCode { get; set; }
        public string? Region { get; set; }
        public string? Country { get; set; }
        public List<SocialLinkEdit> SocialLinks { get; set; } = [];
    }

    /// <summary>
    /// Appends a link whose Platform and Url are empty strings.
    /// </summary>
    private void AddSocial() => _edit.SocialLinks.Add(new SocialLinkEdit());

    /// <summary>
    /// With max 64, a 70-character value yields the localized message formatted with 64. Null or
    /// shorter values yield null.
    /// </summary>
    private string? ValidateMaxLength(string? value, int max) =>
        value is not null && value.Length > max ? CL["ValidationMaxLength", max].Value : null;

    private string? ValidateEmail(string? value)
    {
        // Length is checked first, so a value over 320 characters reports the length error, not a
        // format error. Blank input then passes, which leaves email optional.
        var maxError = ValidateMaxLength(value, 320);
        if (maxError is not null)
        {
            return maxError;
        }

        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        return new EmailAddressAttribute().IsValid(value) ? null : CL["ValidationEmail"].Value;
    }

    private string? ValidatePhone(string? value) => ValidateMaxLength(value, 64);

    private string? ValidateUrl(string? value, int max)
    {
        var maxError = ValidateMaxLength(value, max);
        if (maxError is not null)
        {
            return maxError;
        }

        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        return Uri.TryCreate(value, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            ? null
            : CL["ValidationUrl"].Value;
    }

    private async Task SaveAsync()
    {
        // Prevents saving over a profile that never loaded or failed to load.
        if (_profile is null)
        {
            return;
        }

        try
        {
            var payload = new OrgProfileUpdateDto(
                Email: _edit.Email,
                Phone: _edit.Phone,
                Fax: _edit.Fax,
                WebsiteUrl: _edit.WebsiteUrl,
                LogoUrl: _edit.LogoUrl,
                AddressLine: _edit.AddressLine,
                City: _edit.City,
                PostalCode: _edit.PostalCode,
                Region: _edit.Region,
                Country: _edit.Country,
                SocialLinks: _edit.SocialLinks.Select(s => new SocialLinkDto(s.Platform, s.Url)).ToList());
            var result = await Api.UpdateOrgProfileAsync(OrgId, payload);
            if (result is not null)
            {
                // The server's copy replaces _profile, but _edit is not rebuilt and keeps the
                // user's values.
                _profile = result;
                Logger.LogInformation("Org.Profile.Save ok orgId={OrgId} socialLinks={SocialLinkCount}", OrgId, _edit.SocialLinks.Count);
                Snackbar.Add(CL["Updated"], Severity.Success);
            }
            else
            {
                Logger.LogWarning("Org.Profile.Save returned null orgId={OrgId}", OrgId);
                // A null reply is treated as a failure, the same as an exception.
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Org.Profile.Save failed orgId={OrgId}", OrgId);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }
}
