/*
 * Backs a practice billing page that loads insurance claims from the API, optionally filtered by
 * status, along with the practice's patients. Claims are fetched first, then patients. LoadAsync
 * is the one refresh path, and every filter change, create, edit and successful delete ends by
 * calling it. Create and edit share one edit dialog, which receives a null claim for a new entry.
 * Delete asks for confirmation before calling the API and reports the outcome through a snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.Practice;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Practice;

public partial class PracticeBilling
{
    [Inject] private ILogger<PracticeBilling> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Pages.Practice.PracticeBilling> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private List<InsuranceClaimDto> _claims = [];
    private List<PracticePatientDto> _patients = [];
    private bool _loading = true;
    /// <summary>
    /// Passed unchanged as the status argument of GetPracticeClaimsAsync. SetStatusFilter is the
    /// only place that assigns it.
    /// </summary>
    private InsuranceClaimStatus? _statusFilter;

    protected override async Task OnInitializedAsync()
    {
        await LoadAsync();
        // Patients load only after the claims request finishes. Until then _patients is empty, so
        // OpenCreateAsync would show the no-patients warning.
        var patients = await Api.GetPracticePatientsAsync();
        _patients = patients.ToList();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        try
        {
            var claims = await Api.GetPracticeClaimsAsync(status: _statusFilter);
            _claims = claims.ToList();
            Logger.LogInformation("Practice.Billing.Load ok count={Count} status={Status}",
                _claims.Count, _statusFilter);
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so a failed fetch keeps the previously
            // loaded _claims.
            Logger.LogWarning(ex, "Practice.Billing.Load failed");
        }
        finally
        {
            // Runs on success and on failure alike, so the loading state always clears.
            _loading = false;
        }
    }

    private async Task SetStatusFilter(InsuranceClaimStatus? status)
    {
        // The filter must be set before the reload, because LoadAsync reads _statusFilter when it
        // builds the request.
        _statusFilter = status;
        await LoadAsync();
    }

    private async Task OpenCreateAsync()
    {
        if (_patients.Count == 0)
        {
            Snackbar.Add(L["NoPatientsToBill"], Severity.Warning);
            return;
        }
        var parameters = new DialogParameters<InsuranceClaimEditDialog>
        {
            { x => x.Claim, null },
            { x => x.Patients, _patients }
        };
        var dialog = await DialogService.ShowAsync<InsuranceClaimEditDialog>(L["NewClaim"], parameters);
        var result = await dialog.Result;
        // Only a result that is non-null and not canceled triggers a reload. A dismissed dialog
        // leaves the list untouched.
        if (result is not null && !result.Canceled)
        {
            Logger.LogInformation("Practice.Billing.Create ok");
            await LoadAsync();
        }
    }

    private async Task OpenEditAsync(InsuranceClaimDto claim)
    {
        var parameters = new DialogParameters<InsuranceClaimEditDialog>
        {
            { x => x.Claim, claim },
            { x => x.Patients, _patients }
        };
        var dialog = await DialogService.ShowAsync<InsuranceClaimEditDialog>(L["EditClaim"], parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
        {
            Logger.LogInformation("Practice.Billing.Edit ok id={Id}", claim.Id);
            await LoadAsync();
        }
    }

    private async Task DeleteAsync(InsuranceClaimDto claim)
    {
        var parameters = new DialogParameters<ConfirmDialog>
        {
            { x => x.Message, string.Format(L["DeleteClaimMessage"].Value, claim.ClaimReference) },
            { x => x.ConfirmText, CL["Delete"].Value }
        };
        var dialog = await DialogService.ShowAsync<ConfirmDialog>(L["DeleteClaimTitle"], parameters);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
        {
            try
            {
                await Api.DeleteInsuranceClaimAsync(claim.Id);
                Logger.LogInformation("Practice.Billing.Delete ok id={Id}", claim.Id);
                Snackbar.Add(L["ClaimDeleted"], Severity.Success);
                await LoadAsync();
            }
            catch (Exception ex)
            {
                // The list is not reloaded after a failure, so the claim stays visible.
                Logger.LogError(ex, "Practice.Billing.Delete failed id={Id}", claim.Id);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
            }
        }
    }

    private static string FormatAmount(int cents, string currency)
    {
        var symbol = currency switch
        {
            "EUR" => "€",
            "USD" => "$",
            "GBP" => "£",
            _ => currency + " "
        };
        // Dividing by 100m gives a decimal, so no cents are lost. For example, 123456 cents in
        // "EUR" becomes 1234.56 and renders as "€1,234.56" under an English culture. An unlisted
        // code such as "CHF" gives "CHF 1,234.56".
        return $"{symbol}{cents / 100m:N2}";
    }

    /// <summary>
    /// Maps each claim status to a MudBlazor color. Any value not listed falls back to Default.
    /// </summary>
    private static Color StatusColor(InsuranceClaimStatus status) => status switch
    {
        InsuranceClaimStatus.Draft => Color.Default,
        InsuranceClaimStatus.Submitted => Color.Info,
        InsuranceClaimStatus.Approved => Color.Warning,
        InsuranceClaimStatus.Paid => Color.Success,
        InsuranceClaimStatus.Rejected => Color.Error,
        InsuranceClaimStatus.Cancelled => Color.Dark,
        _ => Color.Default
    };
}
