/*
 * Shows a MudBlazor dialog, built by hand in BuildRenderTree, that collects an email, a password,
 * a region and a consent checkbox, and sends them as one ConnectGlucoseRequest through the
 * injected API client. The private fields hold the form state. Each input's ValueChanged callback
 * writes its field back, and because each callback is created with this as its receiver, the
 * component re-renders after it runs. Submit checks consent, sets _busy so the buttons lock, and
 * closes the dialog on a success status. Otherwise MapErrorAsync turns the response's "error" code
 * or its status into a localized message, which the alert then shows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Net;
using System.Net.Http.Json;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

// Secure-entry dialog for the glucose connect flow. Email +
// password + region. The provider's credentials go to the server in a
// single request and are never persisted on the device. On success the
// dialog closes with an Ok(true) result for the caller.
public class ConnectGlucoseDialog : ComponentBase
{
    /// <summary>
    /// Cascaded by the MudBlazor dialog host; Close and Cancel on it end the dialog and hand the
    /// result back to the code that opened it.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = default!;
    /// <summary>
    /// CL supplies the shared strings, such as Cancel, and L supplies the keys that belong only to
    /// this dialog.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Dialogs.ConnectGlucoseDialog> L { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    private string _email = "";
    private string _password = "";
    /// <summary>
    /// "eu" matches the first select item's value, so the region select already shows a choice when
    /// the dialog opens.
    /// </summary>
    private string _region = "eu";
    /// <summary>
    /// Starts false, so the Connect button stays disabled until the checkbox is ticked.
    /// </summary>
    private bool _consent;
    /// <summary>
    /// True only while the request is in flight; it disables both buttons and swaps the Connect
    /// label.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Null hides the alert, and any non-null string renders it.
    /// </summary>
    private string? _error;

    /// <summary>
    /// The integer sequence numbers let Blazor diff the render tree, so each call site must keep a
    /// fixed number and must not reuse another's.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(2);
            title.AddComponentParameter(3, "Typo", Typo.h6);
            title.AddAttribute(4, "ChildContent", (RenderFragment)(text => text.AddContent(5, L["Title"].Value)));
            title.CloseComponent();
        }));
        builder.AddAttribute(6, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(7);
            content.AddComponentParameter(8, "Typo", Typo.body2);
            content.AddComponentParameter(9, "Class", "mb-3");
            content.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(11, L["Intro"].Value)));
            content.CloseComponent();

            if (_error != null)
            {
                content.OpenComponent<MudAlert>(12);
                content.AddComponentParameter(13, "Severity", Severity.Error);
                content.AddComponentParameter(14, "Dense", true);
                content.AddComponentParameter(15, "Class", "mb-3");
                content.AddAttribute(16, "ChildContent", (RenderFragment)(alert => alert.AddContent(17, _error)));
                content.CloseComponent();
            }

            content.OpenComponent<MudTextField<string>>(18);
            content.AddComponentParameter(19, "Label", L["Email"].Value);
            content.AddComponentParameter(20, "Variant", Variant.Outlined);
            content.AddComponentParameter(21, "InputType", InputType.Email);
            content.AddComponentParameter(22, "Class", "mb-3");
            content.AddComponentParameter(23, "Value", _email);
            content.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _email = value));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(25);
            content.AddComponentParameter(26, "Label", L["Password"].Value);
            content.AddComponentParameter(27, "Variant", Variant.Outlined);
            content.AddComponentParameter(28, "InputType", InputType.Password);
            content.AddComponentParameter(29, "Class", "mb-3");
            content.AddComponentParameter(30, "Value", _password);
            content.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _password = value));
            content.CloseComponent();

            // "eu" and "de" are the raw strings sent as the region in the request; only their
            // display labels are localized.
            content.OpenComponent<MudSelect<string>>(32);
            content.AddComponentParameter(33, "Label", L["Region"].Value);
            content.AddComponentParameter(34, "Variant", Variant.Outlined);
            content.AddComponentParameter(35, "Class", "mb-3");
            content.AddComponentParameter(36, "Value", _region);
            content.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _region = value));
            content.AddAttribute(38, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<MudSelectItem<string>>(39);
                items.AddComponentParameter(40, "Value", "eu");
                items.AddAttribute(41, "ChildContent", (RenderFragment)(item => item.AddContent(42, L["RegionEu"].Value)));
                items.CloseComponent();

                items.OpenComponent<MudSelectItem<string>>(43);
                items.AddComponentParameter(44, "Value", "de");
                items.AddAttribute(45, "ChildContent", (RenderFragment)(item => item.AddContent(46, L["RegionDe"].Value)));
                items.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<MudCheckBox<bool>>(47);
            content.AddComponentParameter(48, "Color", Color.Primary);
            content.AddComponentParameter(49, "Label", L["Consent"].Value);
            content.AddComponentParameter(50, "Value", _consent);
            content.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => _consent = value));
            content.CloseComponent();

            content.OpenComponent<MudText>(52);
            content.AddComponentParameter(53, "Typo", Typo.caption);
            content.AddComponentParameter(54, "Class", "mt-1 d-block");
            content.AddComponentParameter(55, "Style", "opacity:0.7;");
            content.AddAttribute(56, "ChildContent", (RenderFragment)(text => text.AddContent(57, L["ConsentHint"].Value)));
            content.CloseComponent();
        }));
        builder.AddAttribute(58, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(59);
            // Cancel is locked while busy, so the dialog cannot be dismissed while the request is
            // still pending.
            actions.AddComponentParameter(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Dialog.Cancel()));
            actions.AddComponentParameter(61, "Disabled", _busy);
            actions.AddAttribute(62, "ChildContent", (RenderFragment)(text => text.AddContent(63, CL["Cancel"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(64);
            actions.AddComponentParameter(65, "Color", Color.Primary);
            actions.AddComponentParameter(66, "Variant", Variant.Filled);
            actions.AddComponentParameter(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            // This blocks a second submit while one is running, and blocks any submit until
            // consent is given.
            actions.AddComponentParameter(68, "Disabled", _busy || !_consent);
            actions.AddAttribute(69, "ChildContent", (RenderFragment)(text =>
                text.AddContent(70, _busy ? L["Connecting"].Value : L["Connect"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private async Task Submit()
    {
        // Clearing first keeps a retry from showing the previous attempt's message.
        _error = null;
        // This repeats the button's consent rule, so Submit holds it even when it is reached with
        // consent unticked.
        if (!_consent)
        {
            _error = L["ErrConsentRequired"];
            return;
        }
        // Set before the first await, so the render that follows the handler's synchronous part
        // already shows locked buttons and the "Connecting" label.
        _busy = true;
        try
        {
            var req = new ConnectGlucoseRequest(_email, _password, _region, _consent);
            // The response is disposed after the error body has been read, on both the success and
            // the failure path.
            using var resp = await Api.ConnectGlucoseAsync(req);
            if (resp.IsSuccessStatusCode)
            {
                // Any 2xx status counts as success; the finally block still clears _busy after
                // this return.
                Dialog.Close(DialogResult.Ok(true));
                return;
            }
            var message = await MapErrorAsync(resp).ConfigureAwait(false);
            _error = message;
        }
        catch
        {
            // Any exception from the call or from error mapping becomes the generic message, and
            // the exception text is never shown.
            _error = L["ErrUnknown"];
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Reads the body as JSON and takes the string in its top-level "error" property as a code. An
    /// empty body, malformed JSON or a non-string value leaves the code null.
    /// </summary>
    private async Task<string> MapErrorAsync(HttpResponseMessage resp)
    {
        string? code = null;
        try
        {
            var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!string.IsNullOrWhiteSpace(body))
            {
                // Malformed JSON throws here, and the catch below swallows it, so mapping falls
                // through to the status code.
                using var doc = System.Text.Json.JsonDocument.Parse(body);
                if (doc.RootElement.TryGetProperty("error", out var err))
                    code = err.GetString();
            }
        }
        catch
        {
            // Best-effort; status code is also a signal.
        }

        // For example, a body of {"error":"NoSensor"} gives ErrNoSensor, an empty body with status
        // 502 gives ErrProviderUnavailable, and an unknown code with status 400 gives ErrUnknown.
        return code switch
        {
            "ConsentRequired" => L["ErrConsentRequired"],
            "InvalidCredentials" => L["ErrInvalidCredentials"],
            "TermsOfUseRequired" => L["ErrTermsOfUseRequired"],
            "NoSensor" => L["ErrNoSensor"],
            "ProviderUnavailable" => L["ErrProviderUnavailable"],
            _ => resp.StatusCode is HttpStatusCode.NotFound or HttpStatusCode.BadGateway
                ? L["ErrProviderUnavailable"]
                : L["ErrUnknown"],
        };
    }
}
