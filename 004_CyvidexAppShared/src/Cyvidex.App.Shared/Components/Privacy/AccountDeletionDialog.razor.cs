/*
 * Shows a confirmation dialog that asks for account deletion through the API client once the user
 * types an accepted confirmation word. Typing updates _phrase, which enables the submit button;
 * Submit sends that phrase and acts on the HTTP status. Success closes the dialog with an Ok(true)
 * result. A 409 Conflict fills _blockingOrgs from the response body, which switches both render
 * methods to a warning and a list of organizations. Any other failure logs the error and shows an
 * error snackbar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos.Privacy;

namespace Cyvidex.App.Shared.Components.Privacy;

public class AccountDeletionDialog : ComponentBase
{
    /// <summary>
    /// Matching is ordinal and exact, so "DELETE" passes while "delete" or "DELETE " (with a
    /// trailing space) fails.
    /// </summary>
    private static readonly HashSet<string> Accepted = new(StringComparer.Ordinal) { "DELETE", "LÖSCHEN" };
    /// <summary>
    /// True only while Submit awaits the API; it keeps the submit button disabled so the request
    /// cannot be sent twice.
    /// </summary>
    private bool _submitting;
    /// <summary>
    /// Null means the input view. Any non-null list, even an empty one, means the blocked view.
    /// Nothing here sets it back to null, so once blocked the dialog offers only Cancel.
    /// </summary>
    private List<BlockingOrgDto>? _blockingOrgs;

    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = null!;
    [Inject] private Microsoft.Extensions.Logging.ILogger<AccountDeletionDialog> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Privacy.AccountDeletionDialog> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private string _phrase = string.Empty;

    private bool IsConfirmed => Accepted.Contains(_phrase);

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can diff frames between
    /// renders. Each number here is used only once across the nested fragments.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddAttribute(31, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        if (_blockingOrgs is null)
        {
            builder.OpenComponent<MudText>(2);
            builder.AddAttribute(3, "Class", "mb-3");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(body => body.AddContent(5, L["Body"].Value)));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(7);
            builder.AddAttribute(8, "Label", L["TypeHint"].Value);
            builder.AddAttribute(9, "Variant", Variant.Outlined);
            // Immediate raises ValueChanged on every keystroke rather than on blur, so the submit
            // button enables as soon as the word is complete.
            builder.AddAttribute(10, "Immediate", true);
            builder.AddAttribute(11, "data-testid", "account-deletion-name-input");
            builder.AddAttribute(12, "Value", _phrase);
            // Creating the callback with this as receiver re-renders the dialog after _phrase
            // changes, which re-evaluates IsConfirmed for the button.
            builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _phrase = value));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudAlert>(14);
        builder.AddAttribute(15, "Severity", Severity.Warning);
        builder.AddAttribute(16, "Class", "mb-3");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(alert => alert.AddContent(18, L["SoleAdminBlock"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudList<BlockingOrgDto>>(20);
        builder.AddAttribute(21, "Dense", true);
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(list =>
        {
            foreach (var org in _blockingOrgs)
            {
                list.OpenComponent<MudListItem<BlockingOrgDto>>(23);
                list.AddAttribute(24, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudText>(25);
                    item.AddAttribute(26, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(27, org.Name);
                        text.AddContent(28, " (");
                        text.AddContent(29, org.Kind);
                        text.AddContent(30, ")");
                    }));
                    item.CloseComponent();
                }));
                list.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(32);
        builder.AddAttribute(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(34, "data-testid", "account-deletion-cancel");
        builder.AddAttribute(35, "ChildContent", (RenderFragment)(cancel => cancel.AddContent(36, L["Cancel"].Value)));
        builder.CloseComponent();

        // The blocked view shows no submit button, leaving only Cancel.
        if (_blockingOrgs is null)
        {
            builder.OpenComponent<MudButton>(37);
            builder.AddAttribute(38, "Color", Color.Error);
            builder.AddAttribute(39, "Variant", Variant.Filled);
            builder.AddAttribute(40, "Disabled", !IsConfirmed || _submitting);
            builder.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(42, "data-testid", "account-deletion-save");
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(submit => submit.AddContent(44, L["Submit"].Value)));
            builder.CloseComponent();
        }
    }

    private void OnCancel() => Dialog.Cancel();

    private async Task Submit()
    {
        // Repeats the button's check so a stray invocation with a non-matching phrase sends
        // nothing.
        if (!IsConfirmed) return;
        _submitting = true;
        try
        {
            // The typed word itself is sent, so the API receives "DELETE" or "LÖSCHEN" exactly as
            // entered.
            var response = await Api.RequestMyDeletionAsync(_phrase);
            if (response.IsSuccessStatusCode)
            {
                Logger.LogInformation(
                    "Privacy.AccountDeletion.UI account deletion requested; status {StatusCode}",
                    (int)response.StatusCode);
                Dialog.Close(DialogResult.Ok(true));
                return;
            }

            if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
                try
                {
                    var parsed = await response.Content
                        .ReadFromJsonAsync<SoleAdminError>().ConfigureAwait(false);
                    // A body that is JSON null or lacks BlockingOrgs still yields an empty list,
                    // which switches to the blocked view with no items listed.
                    _blockingOrgs = parsed?.BlockingOrgs?.ToList() ?? new List<BlockingOrgDto>();
                    Logger.LogWarning(
                        "Privacy.AccountDeletion.UI account deletion blocked by sole-admin orgs; count {BlockingOrgCount}",
                        _blockingOrgs.Count);
                    return;
                }
                catch (Exception parseEx)
                {
                    // On a parse failure _blockingOrgs stays null, so the input view remains and
                    // the user can try again.
                    Logger.LogError(
                        parseEx,
                        "Privacy.AccountDeletion.UI failed to parse sole-admin conflict response");
                    Snackbar.Add(L["ErrorSnackbar"], Severity.Error);
                    return;
                }
            }

            // Reached for every non-success status other than 409, for example 400 or 500.
            Logger.LogError(
                "Privacy.AccountDeletion.UI account deletion request failed; status {StatusCode}",
                (int)response.StatusCode);
            Snackbar.Add(L["ErrorSnackbar"], Severity.Error);
        }
        catch (Exception ex)
        {
            // Catches failures while sending or reading the response. Parse errors in the conflict
            // branch are handled by their own catch and do not reach this one.
            Logger.LogError(
                ex,
                "Privacy.AccountDeletion.UI account deletion request could not be sent");
            Snackbar.Add(L["ErrorSnackbar"], Severity.Error);
        }
        finally
        {
            // Runs on every path, including after a successful Close and the early returns, so the
            // button re-enables whenever the view is still shown.
            _submitting = false;
        }
    }

    /// <summary>
    /// Gives the shape of the 409 body. It binds through the constructor parameters, and the
    /// System.Net.Http.Json web defaults match property names case-insensitively.
    /// </summary>
    private sealed record SoleAdminError(string Code, IReadOnlyList<BlockingOrgDto>? BlockingOrgs);
}
