/*
 * Code-behind for a Blazor security panel that lets a user manage multi-factor sign-in factors and
 * recovery codes. The parent supplies an MfaStatusDto, and RenderFactorRow turns it into one row
 * per factor type. Each row shows a remove button, an add button or an unavailable chip. Adding
 * asks the API for an enrollment ticket and opens its URL in an external browser. Removing and
 * regenerating a recovery code call the API and then raise OnChanged so the parent can reload
 * Status. All three actions share the _busy flag, which disables the row buttons while a call is
 * pending.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Pages.ProfilePages;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Security;

public partial class TwoFactorSection
{
    /// <summary>
    /// Set at the start of each API action and cleared in finally, so an exception still re-enables
    /// the buttons; RemoveAsync sets it only after the confirmation dialog closes.
    /// </summary>
    private bool _busy;

    [Inject] private IStringLocalizer<ProfileSecurity> L { get; set; } = default!;
    [Inject] private IDialogService Dialog { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IExternalBrowser Browser { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Rows read Factors and AvailableFactorTypes from this on every render, so the parent must set
    /// it before the component renders.
    /// </summary>
    [Parameter, EditorRequired] public MfaStatusDto Status { get; set; } = default!;
    /// <summary>
    /// Raised after a successful remove or recovery-code regeneration; AddAsync never raises it.
    /// </summary>
    [Parameter] public EventCallback OnChanged { get; set; }

    /// <summary>
    /// factorHint goes to the enrollment API and the test ids, while auth0Type is matched ordinally
    /// and case-sensitively against Status; for example, a factor of that type with Confirmed false
    /// does not count as enrolled, so the row shows Add if the type is available.
    /// </summary>
    private RenderFragment RenderFactorRow(string factorHint, string auth0Type,
        string label, string hint, string icon) => builder =>
    {
        // Only confirmed factors count, and if several match, the first one's Id is what the
        // remove button deletes.
        var enrolled = Status.Factors.FirstOrDefault(f =>
            string.Equals(f.Type, auth0Type, StringComparison.Ordinal) && f.Confirmed);
        var available = Status.AvailableFactorTypes.Contains(auth0Type, StringComparer.Ordinal);

        // Sequence numbers are fixed per position, and each branch uses its own range (15-28,
        // 29-37, 38-42), so the renderer can diff rows when a factor's state changes.
        builder.OpenElement(0, "div"); builder.AddAttribute(1, "class", "d-flex align-center gap-3 my-2");
            builder.OpenComponent<MudIcon>(2);
            builder.AddAttribute(3, "Icon", icon);
            builder.CloseComponent();
            builder.OpenElement(4, "div"); builder.AddAttribute(5, "class", "flex-grow-1");
                builder.OpenComponent<MudText>(6);
                builder.AddAttribute(7, "Typo", Typo.subtitle2);
                builder.AddAttribute(8, "ChildContent", (RenderFragment)(b2 => b2.AddContent(9, label)));
                builder.CloseComponent();
                builder.OpenComponent<MudText>(10);
                builder.AddAttribute(11, "Typo", Typo.caption);
                builder.AddAttribute(12, "Class", "mud-text-secondary");
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(b2 => b2.AddContent(14, hint)));
                builder.CloseComponent();
            builder.CloseElement();
            if (enrolled is not null)
            {
                builder.OpenComponent<MudChip<string>>(15);
                builder.AddAttribute(16, "Size", Size.Small);
                builder.AddAttribute(17, "Color", Color.Success);
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(b2 => b2.AddContent(19, L["FactorEnrolled"])));
                builder.CloseComponent();
                builder.OpenComponent<MudButton>(20);
                builder.AddAttribute(21, "Size", Size.Small);
                builder.AddAttribute(22, "Variant", Variant.Outlined);
                builder.AddAttribute(23, "Color", Color.Error);
                builder.AddAttribute(24, "Disabled", _busy);
                // The lambda captures this row's enrolled factor, so the click removes the factor
                // shown when the row was rendered.
                builder.AddAttribute(25, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => RemoveAsync(enrolled.Id)));
                builder.AddAttribute(26, "data-testid", $"mfa-{factorHint}-remove");
                builder.AddAttribute(27, "ChildContent", (RenderFragment)(b2 => b2.AddContent(28, L["FactorRemove"])));
                builder.CloseComponent();
            }
            else if (available)
            {
                builder.OpenComponent<MudButton>(29);
                builder.AddAttribute(30, "Size", Size.Small);
                builder.AddAttribute(31, "Variant", Variant.Filled);
                builder.AddAttribute(32, "Color", Color.Primary);
                builder.AddAttribute(33, "Disabled", _busy);
                builder.AddAttribute(34, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => AddAsync(factorHint)));
                builder.AddAttribute(35, "data-testid", $"mfa-{factorHint}-add");
                builder.AddAttribute(36, "ChildContent", (RenderFragment)(b2 => b2.AddContent(37, L["FactorAdd"])));
                builder.CloseComponent();
            }
            else
            {
                // Not configured: an honest chip instead of a fake-working button.
                builder.OpenComponent<MudChip<string>>(38);
                builder.AddAttribute(39, "Size", Size.Small);
                builder.AddAttribute(40, "data-testid", $"mfa-{factorHint}-unavailable");
                builder.AddAttribute(41, "ChildContent", (RenderFragment)(b2 => b2.AddContent(42, L["FactorUnavailable"])));
                builder.CloseComponent();
            }
        builder.CloseElement();
    };

    private async Task AddAsync(string factorHint)
    {
        _busy = true;
        try
        {
            var ticket = await Api.CreateEnrollTicketAsync(factorHint);
            // A blank ticket URL ends the action silently, with no browser opened and no error
            // shown.
            if (!string.IsNullOrWhiteSpace(ticket.TicketUrl))
            {
                await Browser.OpenAsync(ticket.TicketUrl);
            }
        }
        catch
        {
            // Any exception, including one from opening the browser, produces the same generic
            // localized message.
            Snackbar.Add(L["ActionFailed"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task RemoveAsync(string methodId)
    {
        // The result is a nullable bool; a dismissed dialog yields null, which the check below
        // treats the same as Cancel.
        var ok = await Dialog.ShowMessageBoxAsync(
            L["RemoveConfirmTitle"], L["RemoveConfirmBody"],
            yesText: L["FactorRemove"], cancelText: L["Cancel"]);
        if (ok != true)
        {
            return;
        }

        _busy = true;
        try
        {
            await Api.DeleteMfaFactorAsync(methodId);
            // The parent is notified only after the delete call returns without throwing.
            await OnChanged.InvokeAsync();
        }
        catch
        {
            Snackbar.Add(L["ActionFailed"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }

    private async Task RegenerateRecoveryAsync()
    {
        _busy = true;
        try
        {
            var code = await Api.RegenerateRecoveryCodeAsync();
            // The code is HTML-encoded because MarkupString renders its text as raw HTML; the
            // localized body string is inserted without encoding.
            var safe = System.Text.Encodings.Web.HtmlEncoder.Default.Encode(code.RecoveryCode);
            await Dialog.ShowMessageBoxAsync(
                L["RecoveryCodeTitle"],
                new MarkupString($"<code style='font-size:1.2rem;font-weight:700'>{safe}</code>" +
                                 $"<br/>{L["RecoveryCodeBody"]}"),
                yesText: L["Done"]);
            // Runs only after the user closes the recovery-code dialog.
            await OnChanged.InvokeAsync();
        }
        catch
        {
            // A failure in the API call, the dialog or the parent's callback all end here, with
            // the same message.
            Snackbar.Add(L["ActionFailed"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }
}
