/*
 * Loads an organisation's membership packages into a list and offers create, edit,
 * included-appointment and delete actions through dialogs. Each dialog path awaits the dialog
 * result and reloads the full list from the API only when the dialog was not cancelled. The list
 * is refreshed from the server rather than patched locally. _loading is true while a load is in
 * progress.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components.Dialogs;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Resources;

using Cyvidex.App.Shared.Resources.Components;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Inställningsvy för en organisations medlemspaket: lista, skapa, redigera och ta bort paket
/// samt koppla paketets inkluderade besök.
/// </summary>
public partial class PackagesConfigView
{
    [Inject] private ILogger<PackagesConfigView> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.PackagesConfigView> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    [Parameter, EditorRequired] public Guid OrgId { get; set; }

    /// <summary>
    /// Replaced as a whole on each successful reload, and left unchanged when a load throws.
    /// </summary>
    private List<MembershipPackageDto> _packages = [];
    private bool _loading = true;

    protected override async Task OnInitializedAsync() => await ReloadAsync();

    private async Task ReloadAsync()
    {
        // Set before the call and cleared in the finally block, so the flag resets whether the
        // load succeeds or fails.
        _loading = true;
        try
        {
            var rows = await Api.GetMembershipPackagesAsync(OrgId);
            // Copied into a new list, so the field does not hold the collection the API client
            // returned.
            _packages = [.. rows];
            Logger.LogInformation("Membership.Packages.Load ok orgId={OrgId} count={Count}", OrgId, _packages.Count);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Membership.Packages.Load failed orgId={OrgId}", OrgId);
            // Rethrown after logging, so a failed load reaches the caller while _packages keeps
            // its previous contents.
            throw;
        }
        finally { _loading = false; }
    }

    private async Task OpenCreateAsync()
    {
        var parameters = new DialogParameters<PackageEditDialog> { { x => x.OrgId, OrgId } };
        var dlg = await DialogService.ShowAsync<PackageEditDialog>("New package", parameters);
        var result = await dlg.Result;
        // A null result or a cancelled dialog leaves the list as it is.
        if (result is not null && !result.Canceled) await ReloadAsync();
    }

    private async Task OpenEditAsync(MembershipPackageDto pkg)
    {
        var parameters = new DialogParameters<PackageEditDialog>
        {
            { x => x.OrgId, OrgId },
            { x => x.Package, pkg }
        };
        var dlg = await DialogService.ShowAsync<PackageEditDialog>("Edit package", parameters);
        var result = await dlg.Result;
        if (result is not null && !result.Canceled) await ReloadAsync();
    }

    private async Task OpenEntitlementsAsync(MembershipPackageDto pkg)
    {
        var parameters = new DialogParameters<PackageEntitlementsDialog>
        {
            { x => x.OrgId, OrgId },
            { x => x.Package, pkg }
        };
        var dlg = await DialogService.ShowAsync<PackageEntitlementsDialog>("Included appointments", parameters);
        var result = await dlg.Result;
        // Reloads only when the dialog closes with the boxed value true; false, null or any other
        // data skips the reload.
        if (result is not null && !result.Canceled && result.Data is true) await ReloadAsync();
    }

    private async Task ConfirmDeleteAsync(MembershipPackageDto package)
    {
        var cParams = new DialogParameters
        {
            ["Message"] = string.Format(L["DeleteConfirmBody"].Value, package.Name),
            ["ConfirmText"] = CL["ConfirmDelete"].Value
        };
        var dlg = await DialogService.ShowAsync<ConfirmDialog>(L["DeleteConfirmTitle"], cParams);
        var result = await dlg.Result;
        if (result is null || result.Canceled) return;

        // Not wrapped in try/catch: if the delete throws, the success snackbar and the reload are
        // skipped and the exception propagates.
        await Api.DeleteMembershipPackageAsync(OrgId, package.Id);
        Snackbar.Add(CL["Deleted"].Value, Severity.Success);
        await ReloadAsync();
    }

    private static string FormatAmount(long cents, string currency)
    {
        // Only three codes get a symbol; any other code is shown as itself followed by a space.
        var symbol = currency switch
        {
            "EUR" => "€",
            "USD" => "$",
            "GBP" => "£",
            _ => currency + " "
        };
        // Divides by 100m to keep decimal precision, then N2 gives two decimals in the current
        // culture, e.g. 123456 cents in EUR gives €1,234.56 under en-US, and 5000 in SEK gives
        // "SEK 50.00".
        return $"{symbol}{cents / 100m:N2}";
    }
}
