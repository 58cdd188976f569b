/*
 * Loads an organization's access members with their credentials through the API client, and lets
 * the user enroll a credential or revoke or mark lost an existing one. Each action calls the API
 * with OrgId and, on success, reloads the whole member list through LoadAsync rather than updating
 * it locally. The _loading, _loadError and _busy flags hold the load and action state, and
 * LoadAsync resets the first two on each call. Enrollment runs in a dialog that receives the
 * connector and device defaults, and the list is reloaded only when that dialog closes without
 * being canceled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.AccessControl;

/// <summary>
/// Access Control Members card — entitlement/credential workflow.
///
/// Shows Org members with their entitlement flag, plus read-only credentials
/// with Status + ProvisioningState. A credential can be enrolled, or an active one
/// revoked / marked lost, via <see cref="ICyvidexApiClient"/>.
/// </summary>
public partial class MembersAccessCard
{
    [Parameter] public Guid OrgId { get; set; }
    /// <summary>Preference/default ConnectorId pre-filled on new credentials.</summary>
    [Parameter] public Guid? ConnectorId { get; set; }
    /// <summary>Preference/default Device Id pre-filled on new credentials.</summary>
    [Parameter] public string? DeviceId { get; set; }

    [Inject] private IStringLocalizer<Common> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private List<AccessMemberDto>? _members;
    /// <summary>
    /// Starts true so the component is in its loading state before the first LoadAsync completes.
    /// </summary>
    private bool _loading = true;
    private bool _busy;
    private bool _loadError;

    protected override async Task OnInitializedAsync()
    {
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        // Cleared on every call so a retry after a failed load drops the earlier error.
        _loadError = false;

        try
        {
            // If the call throws, _members keeps its previous value, which is null on the first
            // load.
            _members = await Api.GetAccessMembersAsync(OrgId);
        }
        catch (Exception)
        {
            _loadError = true;
        }
        finally
        {
            _loading = false;
        }
    }

    private async Task RevokeCredentialAsync(AccessMemberDto member, AccessCredentialDto cred)
    {
        _busy = true;

        try
        {
            await Api.RevokeAccessCredentialAsync(OrgId, cred.Id);
            Snackbar.Add(L["AcxCredentialRevoked"].Value, Severity.Info);
            // LoadAsync catches its own errors, so a failed reload sets _loadError and does not
            // reach the catch below.
            await LoadAsync();
        }
        catch
        {
            Snackbar.Add(L["AcxCredentialRevokeFailed"].Value, Severity.Error);
        }
        finally
        {
            // Cleared in finally so _busy is reset on both success and failure.
            _busy = false;
        }
    }

    private async Task MarkLostAsync(AccessMemberDto member, AccessCredentialDto cred)
    {
        _busy = true;

        try
        {
            await Api.MarkAccessCredentialLostAsync(OrgId, cred.Id);
            Snackbar.Add(L["AcxCredentialMarkedLost"].Value, Severity.Warning);
            await LoadAsync();
        }
        catch
        {
            Snackbar.Add(L["AcxCredentialMarkLostFailed"].Value, Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task OpenEnrollDialogAsync(AccessMemberDto member)
    {
        // ConnectorId and DeviceId are passed as they are and may be null.
        var parameters = new DialogParameters<EnrollCredentialDialog>
        {
            { x => x.OrgId, OrgId },
            { x => x.Member, member },
            { x => x.ConnectorId, ConnectorId },
            { x => x.DeviceId, DeviceId },
        };

        var options = new DialogOptions { MaxWidth = MaxWidth.Small, FullWidth = true };

        var dialog = await DialogService.ShowAsync<EnrollCredentialDialog>(L["AcxEnroll"].Value, parameters, options);
        var result = await dialog.Result;

        // A null or canceled result leaves the list untouched.
        if (result is not null && !result.Canceled)
        {
            await LoadAsync();
        }
    }
}
