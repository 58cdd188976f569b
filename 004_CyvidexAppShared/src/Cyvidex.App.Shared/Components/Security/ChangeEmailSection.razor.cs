/*
 * Renders a tile where the user requests a change of email address. BuildRenderTree wraps
 * BuildTile, which shows a title, a description, the current address when one is given, a form
 * bound to a private edit model, and an info alert once a request has gone through.
 * BuildEmailField supplies the form's only field, and each edit writes into that model. A valid
 * submit runs SubmitAsync. It sends the new address through the API client, then sets the pending
 * flag and swaps in an empty model. On failure it shows an error snackbar instead.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.ProfilePages;
using Cyvidex.App.Shared.Services;
using Cyvidex.App.Shared.Components.Forms;

namespace Cyvidex.App.Shared.Components.Security;

/// <summary>
/// Pending-confirmation email change as an elevated tile, built on CyvidexForm and MudTextField.
/// </summary>
public class ChangeEmailSection : ComponentBase
{
    [Parameter] public string? CurrentEmail { get; set; }

    [Inject] private IStringLocalizer<ProfileSecurity> L { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;

    /// <summary>
    /// Replaced rather than cleared after a successful request, so the next render passes a fresh
    /// model to the form and an empty value to the field.
    /// </summary>
    private EmailEditModel _edit = new();
    /// <summary>
    /// Set only by a successful submit and never reset here, so the pending alert stays for the
    /// component's lifetime.
    /// </summary>
    private bool _pending;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "x-elevated pa-5 mb-4");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:20px;");
        builder.AddComponentParameter(4, "data-testid", "email-section");
        // BuildTile is its own fragment with its own builder, so its sequence numbers start again
        // at zero.
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)BuildTile);
        builder.CloseComponent();
    }

    private void BuildTile(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h6);
        builder.AddComponentParameter(2, "Class", "mb-1");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["EmailTitle"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.body2);
        builder.AddComponentParameter(6, "Class", "mud-text-secondary mb-1");
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["EmailDesc"].Value)));
        builder.CloseComponent();

        // A null or blank address hides the caption entirely, with no empty line.
        if (!string.IsNullOrWhiteSpace(CurrentEmail))
        {
            builder.OpenComponent<MudText>(8);
            builder.AddComponentParameter(9, "Typo", Typo.caption);
            builder.AddComponentParameter(10, "Class", "d-block mb-3");
            builder.AddComponentParameter(11, "data-testid", "email-current");
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(text => text.AddContent(0, CurrentEmail)));
            builder.CloseComponent();
        }

        builder.OpenComponent<CyvidexForm>(13);
        builder.AddComponentParameter(14, "Model", (object)_edit);
        builder.AddComponentParameter(15, "OnValidSubmit", EventCallback.Factory.Create(this, SubmitAsync));
        builder.AddComponentParameter(16, "TestId", "email-change");
        builder.AddComponentParameter(17, "SubmitLabel", L["EmailChange"].Value);
        builder.AddComponentParameter(18, "ChildContent", (RenderFragment)BuildEmailField);
        builder.CloseComponent();

        if (_pending)
        {
            builder.OpenComponent<MudAlert>(19);
            builder.AddComponentParameter(20, "Severity", Severity.Info);
            builder.AddComponentParameter(21, "Dense", true);
            builder.AddComponentParameter(22, "Class", "mt-3");
            builder.AddComponentParameter(23, "data-testid", "email-pending");
            builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(text => text.AddContent(0, L["EmailPending"].Value)));
            builder.CloseComponent();
        }
    }

    private void BuildEmailField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", L["EmailNew"].Value);
        builder.AddComponentParameter(2, "InputType", InputType.Email);
        builder.AddComponentParameter(3, "Required", true);
        builder.AddComponentParameter(4, "RequiredError", CL["ValidationRequired"].Value);
        builder.AddComponentParameter(5, "Validation", new Func<string?, string?>(ValidateEmail));
        builder.AddComponentParameter(6, "Immediate", true);
        builder.AddComponentParameter(7, "Class", "mb-3");
        builder.AddComponentParameter(8, "data-testid", "email-new");
        builder.AddComponentParameter(9, "Value", _edit.New);
        // Writing straight into the edit model keeps the value the form validates in step with the
        // text the user typed.
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { _edit.New = value; }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Blank input passes here because the Required check above already reports it. For example,
    /// "a@" gets the email message, while "" gets null.
    /// </summary>
    private string? ValidateEmail(string? value) =>
        !string.IsNullOrWhiteSpace(value) && !new EmailAddressAttribute().IsValid(value) ? CL["ValidationEmail"].Value : null;

    private async Task SubmitAsync()
    {
        try
        {
            // The new address only takes effect after confirmation, so success shows the pending
            // alert rather than updating CurrentEmail.
            await Api.ChangeEmailAsync(_edit.New).ConfigureAwait(false);
            _pending = true;
            _edit = new EmailEditModel();
        }
        catch
        {
            // Any exception lands here and leaves both the typed address and the pending flag
            // unchanged, so the user can retry.
            Snackbar.Add(L["ActionFailed"], Severity.Error);
        }
    }

    /// <summary>
    /// Holds the form's single field. It starts as an empty string, so the field is never null.
    /// </summary>
    private sealed class EmailEditModel
    {
        public string New { get; set; } = "";
    }
}
