/*
 * Code-behind for an organization settings form. When the OrgId parameter is set to a non-empty
 * value, it fetches that org through the API client and copies its name and description into a
 * private edit model. SaveAsync sends the model back as an update and reports the outcome through
 * the logger and a snackbar. _org holds the last loaded or saved org and gates saving, while
 * _loading is true only until the fetch settles.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public partial class OrgSettingsForm
{
    [Parameter, EditorRequired] public Guid? OrgId { get; set; }

    [Inject] private ILogger<OrgSettingsForm> Logger { get; set; } = default!;

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    [Inject] private IStringLocalizer<Resources.Components.OrgSettingsForm> L { get; set; } = default!;

    [Inject] private ISnackbar Snackbar { get; set; } = default!;

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private bool _loading = true;
    private OrgDto? _org;
    private OrgEditModel _editModel = new();

    protected override async Task OnParametersSetAsync()
    {
        // With no usable id, nothing is fetched and _loading is cleared, so _org and _editModel
        // keep any earlier values.
        if (OrgId is null || OrgId == Guid.Empty)
        {
            _loading = false;
            return;
        }

        _loading = true;
        try
        {
            _org = await Api.GetOrgAsync(OrgId.Value);
            if (_org is not null)
            {
                // If the API returns null, _editModel keeps its previous contents.
                _editModel = new OrgEditModel { Name = _org.Name, Description = _org.Description };
            }
        }
        catch (Exception ex)
        {
            // Load failures are only logged, and _org keeps its prior value.
            Logger.LogWarning(ex, "Org.Settings.Load failed orgId={OrgId}", OrgId);
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Null means valid. For example, a 129-character name yields the localized max-length message
    /// with 128, and null input passes.
    /// </summary>
    private string? ValidateName(string? value) =>
        value is not null && value.Length > 128
            ? CL["ValidationMaxLength", 128].Value
            : null;

    private string? ValidateDescription(string? value) =>
        value is not null && value.Length > 2000
            ? CL["ValidationMaxLength", 2000].Value
            : null;

    private async Task SaveAsync()
    {
        // Without a loaded org there is no id to update, so nothing is sent.
        if (_org is null) return;

        var request = new OrgUpdateDto(_editModel.Name, _editModel.Description, null);

        try
        {
            var updated = await Api.UpdateOrgAsync(_org.Id, request);
            if (updated is not null)
            {
                _org = updated;
                Logger.LogInformation("Org.Settings.Save ok orgId={OrgId}", _org.Id);
                Snackbar.Add(CL["Updated"], Severity.Success);
            }
            else
            {
                Logger.LogWarning("Org.Settings.Save returned null orgId={OrgId}", _org.Id);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            }
        }
        catch (InvalidOperationException ex)
        {
            // A rejection's own message is shown as a warning, while other failures get the
            // generic localized error.
            Logger.LogWarning(ex, "Org.Settings.Save rejected orgId={OrgId}", _org.Id);
            Snackbar.Add(ex.Message, Severity.Warning);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Org.Settings.Save failed orgId={OrgId}", _org.Id);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    /// <summary>
    /// Edits live here, apart from _org, which is replaced only by a non-null update result.
    /// </summary>
    private sealed class OrgEditModel
    {
        public string Name { get; set; } = string.Empty;

        public string? Description { get; set; }
    }
}
