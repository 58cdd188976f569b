/*
 * Backs a MudBlazor dialog that lists the current medication plan shares from the API client and
 * lets the user add or revoke them. On start it loads the list through ReloadAsync. Adding builds
 * a read-only share for either the chosen user or the chosen organization, posts it, clears the
 * pick and reloads. Revoking deletes a share by id and then reloads.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

public partial class MedicationPlanShareDialog
{
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Dialogs.MedicationPlanShareDialog> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private List<MedicationPlanShareDto> _shares = new();
    /// <summary>
    /// Starts true because OnInitializedAsync begins with a load.
    /// </summary>
    private bool _loading = true;
    private bool _busy;

    // Add-new fields
    private string _recipientType = "user";
    /// <summary>
    /// AddShareAsync reads only the selection that matches _recipientType.
    /// </summary>
    private UserSearchResultDto? _selectedUser;
    private OrgSearchResultDto? _selectedOrg;

    protected override async Task OnInitializedAsync()
    {
        await ReloadAsync();
    }

    private async Task ReloadAsync()
    {
        _loading = true;
        var result = await Api.GetMedicationPlanSharesAsync();
        _shares = result.ToList();
        _loading = false;
    }

    /// <summary>
    /// Both picks are cleared so that switching type starts with nothing selected.
    /// </summary>
    private void OnRecipientTypeChanged(string newType)
    {
        _recipientType = newType;
        _selectedUser = null;
        _selectedOrg = null;
    }

    /// <summary>
    /// Asks for at most 20 matches and passes the caller's cancellation token through.
    /// </summary>
    private async Task<IEnumerable<UserSearchResultDto>> SearchUsersAsync(string value, CancellationToken ct)
        => await Api.SearchUsersAsync(value, limit: 20, ct: ct);

    private async Task<IEnumerable<OrgSearchResultDto>> SearchOrgsAsync(string value, CancellationToken ct)
        => await Api.SearchOrgsAsync(value, limit: 20, ct: ct);

    private async Task AddShareAsync()
    {
        MedicationPlanShareCreateDto dto;
        // Any value other than "user" takes the organization path, and a missing pick returns
        // before _busy is set or the API is called.
        if (_recipientType == "user")
        {
            if (_selectedUser == null) return;
            dto = new MedicationPlanShareCreateDto(
                SharedWithUserId: _selectedUser.Id,
                SharedWithOrganizationId: null,
                Permission: Domain.Enums.PlanSharePermission.Read);
        }
        else
        {
            if (_selectedOrg == null) return;
            dto = new MedicationPlanShareCreateDto(
                SharedWithUserId: null,
                SharedWithOrganizationId: _selectedOrg.Id,
                Permission: Domain.Enums.PlanSharePermission.Read);
        }

        _busy = true;
        try
        {
            var created = await Api.CreateMedicationPlanShareAsync(dto);
            // A null result counts as failure: an error is shown and the selection is kept with no
            // reload, while finally still clears _busy.
            if (created is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }
            _selectedUser = null;
            _selectedOrg = null;
            await ReloadAsync();
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task RevokeAsync(Guid shareId)
    {
        // Any exception from the delete or the reload shows the generic error, and _busy is not
        // used here.
        try
        {
            await Api.DeleteMedicationPlanShareAsync(shareId);
            await ReloadAsync();
        }
        catch
        {
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
    }

    /// <summary>
    /// Closes the dialog with an Ok result carrying true.
    /// </summary>
    private void Close() => Dialog.Close(DialogResult.Ok(true));
}
