/*
 * A dialog that collects a gym name, URL slug and description, checks them locally, and posts a
 * GymCreateDto through the API client. OnNameChanged keeps the slug in step with the name through
 * ToSlug until the user types a slug of their own, which OnSlugChanged records in _slugEdited.
 * IsValid, built on the generated SlugPattern regex, gates the Save button and is checked again in
 * SaveAsync. SaveAsync sets _busy during the call and closes the dialog with the created gym on
 * success, or leaves it open with a snackbar message on failure.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Data;

/// <summary>
/// Platform admin: creates a gym (<see cref="GymCreateDto"/> with kind Gym): name, URL slug
/// (suggested from the name until edited by hand) and description. The dialog saves;
/// it closes with the created <see cref="GymDto"/> and the caller reloads its list.
/// </summary>
public partial class GymCreateDialog : ComponentBase
{
    /// <summary>
    /// Caps passed to the text fields as MaxLength; SlugMaxLength also bounds the slug that ToSlug
    /// generates.
    /// </summary>
    private const int NameMaxLength = 128;
    private const int SlugMaxLength = 64;
    private const int DescriptionMaxLength = 2000;

    [CascadingParameter] private IMudDialogInstance? Dialog { get; set; }
    [Inject] private ILogger<GymCreateDialog> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Components.Data.GymCreateDialog> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private string _name = string.Empty;
    private string _slug = string.Empty;
    private bool _slugEdited;
    private string _description = string.Empty;
    private bool _busy;

    /// <summary>
    /// Accepts lowercase letters and digits in groups joined by single hyphens: "iron-bay" passes,
    /// while "", "-iron", "iron--bay" and "Iron" fail.
    /// </summary>
    private bool SlugValid => SlugPattern().IsMatch(_slug);
    private bool IsValid => !string.IsNullOrWhiteSpace(_name) && SlugValid;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            content.AddComponentParameter(3, "Label", CL["Name"].Value);
            content.AddComponentParameter(4, "Required", true);
            content.AddComponentParameter(5, "MaxLength", NameMaxLength);
            content.AddComponentParameter(6, "Immediate", true);
            content.AddComponentParameter(7, "data-testid", "gym-name-input");
            content.AddComponentParameter(8, "Value", _name);
            content.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, OnNameChanged));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(10);
            content.AddComponentParameter(11, "Label", CL["Slug"].Value);
            content.AddComponentParameter(12, "Required", true);
            content.AddComponentParameter(13, "MaxLength", SlugMaxLength);
            content.AddComponentParameter(14, "Immediate", true);
            content.AddComponentParameter(15, "Class", "mt-3");
            content.AddComponentParameter(16, "HelperText", L["SlugHelp"].Value);
            // The error state shows only once something has been typed, so an empty slug disables
            // Save without an error message under the field.
            content.AddComponentParameter(17, "Error", _slug.Length > 0 && !SlugValid);
            content.AddComponentParameter(18, "ErrorText", L["SlugInvalid"].Value);
            content.AddComponentParameter(19, "data-testid", "gym-slug-input");
            content.AddComponentParameter(20, "Value", _slug);
            content.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSlugChanged));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(22);
            content.AddComponentParameter(23, "Label", CL["Description"].Value);
            content.AddComponentParameter(24, "Lines", 3);
            content.AddComponentParameter(25, "MaxLength", DescriptionMaxLength);
            content.AddComponentParameter(26, "Class", "mt-3");
            content.AddComponentParameter(27, "data-testid", "gym-description-input");
            content.AddComponentParameter(28, "Value", _description);
            // The description is not validated; a null from the field becomes an empty string, so
            // Trim in SaveAsync always has a string.
            content.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _description = value ?? string.Empty));
            content.CloseComponent();
        }));
        builder.AddAttribute(30, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(31);
            actions.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(33, "ChildContent", (RenderFragment)(text => text.AddContent(34, CL["Cancel"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(35);
            actions.AddComponentParameter(36, "Color", Color.Primary);
            actions.AddComponentParameter(37, "Variant", Variant.Filled);
            actions.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            actions.AddComponentParameter(39, "Disabled", _busy || !IsValid);
            actions.AddComponentParameter(40, "data-testid", "gym-save");
            actions.AddAttribute(41, "ChildContent", (RenderFragment)(text => text.AddContent(42, CL["Save"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void OnNameChanged(string? value)
    {
        _name = value ?? string.Empty;
        // Once the slug has been typed by hand, name edits no longer overwrite it.
        if (!_slugEdited)
        {
            _slug = ToSlug(_name);
        }
    }

    private void OnSlugChanged(string? value)
    {
        // Only trimmed and lowercased here, not rewritten: "My Gym" becomes "my gym", which fails
        // SlugPattern until it is corrected.
        _slug = (value ?? string.Empty).Trim().ToLowerInvariant();
        // Clearing the slug does not refill it at once; ToSlug runs again on the next name change.
        _slugEdited = _slug.Length > 0; // cleared by hand → follow the name again
    }

    /// <summary>"Iron Bay Gym!" → "iron-bay-gym": letters and digits kept (accents dropped),
    /// everything else a single hyphen, capped at <see cref="SlugMaxLength"/>.</summary>
    private static string ToSlug(string name)
    {
        // FormD splits accented letters into a base letter plus combining marks; the marks are
        // skipped below, so "é" contributes "e".
        var text = name.Normalize(NormalizationForm.FormD);
        var slug = new StringBuilder(text.Length);
        var pendingHyphen = false;
        foreach (var c in text)
        {
            // Only ASCII letters and digits are kept; other letters, such as "ß" or Cyrillic,
            // count as separators.
            if (char.IsAsciiLetterOrDigit(c))
            {
                // A hyphen is written only before the next kept character and never at the start,
                // so runs of separators become one hyphen and leading or trailing ones leave none:
                // "  Café & Bar " gives "cafe-bar".
                if (pendingHyphen && slug.Length > 0)
                {
                    slug.Append('-');
                }
                pendingHyphen = false;
                slug.Append(char.ToLowerInvariant(c));
            }
            else if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
            {
                pendingHyphen = true;
            }
        }
        var result = slug.ToString();
        // A cut can end on a hyphen, which TrimEnd removes, so the result may be shorter than 64;
        // a name with no ASCII letters or digits gives "", which fails IsValid.
        return result.Length <= SlugMaxLength ? result : result[..SlugMaxLength].TrimEnd('-');
    }

    private void Cancel() => Dialog?.Cancel();

    private async Task SaveAsync()
    {
        if (!IsValid)
        {
            return;
        }

        // Setting _busy before the await disables Save on the render that happens while the
        // request is pending.
        _busy = true;
        try
        {
            // The name and description are trimmed; the slug is sent as it is, since OnSlugChanged
            // already trimmed it and ToSlug produces no spaces.
            var dto = new GymCreateDto(_name.Trim(), _slug, _description.Trim()) { Kind = OrganizationKind.Gym };
            var created = await Api.CreateGymAsync(dto);
            // On a null result the dialog stays open with a generic error, so the user can try
            // again.
            if (created is null)
            {
                Logger.LogWarning("Platform.Gyms.Create.UI: API returned no gym (forbidden?)");
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            Logger.LogInformation("Platform.Gyms.Create.UI: gym created GymId={GymId}", created.Id);
            Dialog?.Close(DialogResult.Ok(created));
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.Conflict)
        {
            Logger.LogWarning("Platform.Gyms.Create.UI: slug conflict");
            Snackbar.Add(L["SlugTaken"], Severity.Warning);
        }
        catch (HttpRequestException ex)
        {
            Logger.LogWarning(ex, "Platform.Gyms.Create.UI: failed StatusCode={StatusCode}", ex.StatusCode);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    [GeneratedRegex("^[a-z0-9]+(-[a-z0-9]+)*$")]
    private static partial Regex SlugPattern();
}
