/*
 * Renders a MudBlazor dialog that creates a new organisation of a caller-given Kind from a name, a
 * slug and an optional description. ValueChanged callbacks copy each field edit into private
 * fields, and SaveAsync builds a GymCreateDto from them with Kind set, then calls the API client.
 * A 409 Conflict reply is shown as a taken slug and keeps the dialog open. A null result is logged
 * and shown as a general error. A non-null result closes the dialog with Ok(true), while Cancel
 * closes it without saving.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using OrganisationCreateDialogResources = Cyvidex.App.Shared.Resources.Components.Dialogs.OrganisationCreateDialog;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class OrganisationCreateDialog : ComponentBase
{
    /// <summary>
    /// _name and _slug start empty, so the blank check in SaveAsync rejects an untouched form;
    /// _description stays null unless the user types in it.
    /// </summary>
    private string _name = string.Empty;
    private string _slug = string.Empty;
    private string? _description;
    /// <summary>
    /// Set while the create request is in flight so the Save button is disabled and a second click
    /// sends nothing.
    /// </summary>
    private bool _busy;

    [CascadingParameter]
    private IMudDialogInstance Dialog { get; set; } = null!;

    /// <summary>
    /// EditorRequired only makes the Razor tooling warn when Kind is omitted; at run time an
    /// omitted Kind keeps the enum's default value.
    /// </summary>
    [Parameter, EditorRequired]
    public OrganizationKind Kind { get; set; }

    [Inject] private ILogger<OrganisationCreateDialog> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<OrganisationCreateDialogResources> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudChip<string>>(2);
            content.AddAttribute(3, "Color", Color.Primary);
            content.AddAttribute(4, "Variant", Variant.Outlined);
            // The chip shows the kind's icon and localized label as read-only context and has no
            // click handler.
            content.AddAttribute(5, "Icon", ContextKinds.Icon(Kind));
            content.AddAttribute(6, "Class", "mb-3");
            content.AddAttribute(7, "data-testid", "organisation-kind-chip");
            content.AddAttribute(8, "ChildContent", (RenderFragment)(chip => chip.AddContent(9, (string)CL[ContextKinds.LabelKey(Kind)])));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(10);
            content.AddAttribute(11, "Label", (string)CL["Name"]);
            content.AddAttribute(12, "Required", true);
            // MaxLength limits typing in the field; SaveAsync checks only for blank values, not
            // length.
            content.AddAttribute(13, "MaxLength", 128);
            content.AddAttribute(14, "data-testid", "organisation-name-input");
            content.AddAttribute(15, "Value", _name);
            content.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _name = value));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(17);
            content.AddAttribute(18, "Label", (string)CL["Slug"]);
            content.AddAttribute(19, "Required", true);
            content.AddAttribute(20, "MaxLength", 64);
            content.AddAttribute(21, "Class", "mt-3");
            // This helper text is a literal rather than a localizer lookup, so it shows in English
            // in every culture.
            content.AddAttribute(22, "HelperText", "Unique URL identifier, e.g. iron-bay");
            content.AddAttribute(23, "data-testid", "organisation-slug-input");
            content.AddAttribute(24, "Value", _slug);
            content.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _slug = value));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(26);
            content.AddAttribute(27, "Label", (string)CL["Description"]);
            content.AddAttribute(28, "Lines", 3);
            content.AddAttribute(29, "MaxLength", 2000);
            content.AddAttribute(30, "Class", "mt-3");
            content.AddAttribute(31, "Value", _description);
            content.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _description = value));
            content.CloseComponent();
        }));
        builder.AddAttribute(33, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(34);
            actions.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(36, "ChildContent", (RenderFragment)(text => text.AddContent(37, (string)CL["Cancel"])));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(38);
            actions.AddAttribute(39, "Color", Color.Primary);
            actions.AddAttribute(40, "Variant", Variant.Filled);
            actions.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            actions.AddAttribute(42, "Disabled", _busy);
            actions.AddAttribute(43, "data-testid", "organisation-save");
            actions.AddAttribute(44, "ChildContent", (RenderFragment)(text => text.AddContent(45, (string)CL["Save"])));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // A blank or whitespace-only name or slug ends the save silently, with no request and no
        // message, and _busy is never set.
        if (string.IsNullOrWhiteSpace(_name) || string.IsNullOrWhiteSpace(_slug))
        {
            return;
        }

        _busy = true;
        try
        {
            GymDto? result;
            // The inner try catches only an HttpRequestException whose StatusCode is 409 Conflict,
            // read as a slug clash; any other exception propagates out of SaveAsync after the
            // outer finally clears _busy.
            try
            {
                // Kind is not a constructor argument of GymCreateDto, so it is set through the
                // object initializer.
                result = await Api.CreateGymAsync(new GymCreateDto(_name, _slug, _description) { Kind = Kind });
            }
            catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.Conflict)
            {
                // The log records the status code and kind but not the slug the user entered.
                Logger.LogWarning(
                    "PlatformOrgs.Create.UI: slug conflict, StatusCode={StatusCode} Kind={Kind}",
                    ex.StatusCode,
                    Kind);
                Snackbar.Add(L["SlugTaken"], Severity.Warning);
                // Returning keeps the dialog open with the entered values so the user can change
                // the slug and save again.
                return;
            }
            // A null result without an exception counts as a failed create and leaves the dialog
            // open.
            if (result is null)
            {
                Logger.LogError("PlatformOrgs.Create.UI: organisation creation failed, API returned null result Kind={Kind}", Kind);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            Logger.LogInformation("PlatformOrgs.Create.UI: organisation created OrgId={OrgId} Kind={Kind}", result.Id, Kind);
            // The dialog closes with Ok(true) only here, after the API has returned the created
            // organisation.
            Dialog.Close(DialogResult.Ok(true));
        }
        finally
        {
            _busy = false;
        }
    }
}
