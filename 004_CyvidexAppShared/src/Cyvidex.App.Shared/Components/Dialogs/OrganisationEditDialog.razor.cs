/*
 * Renders a MudBlazor dialog for editing an existing organisation's name and description, with its
 * slug shown read-only. OnParametersSet copies Name and Description from the Gym parameter into
 * private fields, the text fields edit those copies, and SaveAsync sends them with Gym.Id through
 * UpdateGymAsync. A non-null reply closes the dialog with Ok(true). A null reply logs an error and
 * keeps it open, and an InvalidOperationException is shown as a concurrency conflict. Cancel
 * closes it without saving.
 */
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
using OrganisationEditDialogResources = Cyvidex.App.Shared.Resources.Components.Dialogs.OrganisationEditDialog;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class OrganisationEditDialog : ComponentBase
{
    /// <summary>
    /// Editable copies of the Gym values, so typing changes these fields rather than the Gym object
    /// the caller passed.
    /// </summary>
    private string _name = string.Empty;
    private string? _description;
    private bool _busy;

    [CascadingParameter]
    private IMudDialogInstance Dialog { get; set; } = null!;

    /// <summary>
    /// The caller must pass Gym: OnParametersSet and every render read it, so opening the dialog
    /// without it throws a NullReferenceException.
    /// </summary>
    [Parameter]
    public GymDto Gym { get; set; } = null!;

    [Parameter, EditorRequired]
    public OrganizationKind Kind { get; set; }

    [Inject] private ILogger<OrganisationEditDialog> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<OrganisationEditDialogResources> L { get; set; } = null!;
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
            content.AddAttribute(5, "Icon", ContextKinds.Icon(Kind));
            content.AddAttribute(6, "Class", "mb-3");
            content.AddAttribute(7, "data-testid", "organisation-kind-chip");
            content.AddAttribute(8, "ChildContent", (RenderFragment)(chip => chip.AddContent(9, (string)CL[ContextKinds.LabelKey(Kind)])));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(10);
            content.AddAttribute(11, "Label", (string)CL["Name"]);
            content.AddAttribute(12, "Required", true);
            content.AddAttribute(13, "MaxLength", 128);
            content.AddAttribute(14, "data-testid", "organisation-name-input");
            content.AddAttribute(15, "Value", _name);
            content.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _name = value));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(17);
            // Bound one way from Gym.Slug with no ValueChanged handler, and the field is disabled,
            // so the slug cannot be edited here and is not part of the update.
            content.AddAttribute(18, "Value", Gym.Slug);
            content.AddAttribute(19, "Label", (string)CL["Slug"]);
            content.AddAttribute(20, "Disabled", true);
            content.AddAttribute(21, "Class", "mt-3");
            // This helper text is a literal rather than a localizer lookup, so it shows in English
            // in every culture.
            content.AddAttribute(22, "HelperText", "URL slug is immutable after creation");
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(23);
            content.AddAttribute(24, "Label", (string)CL["Description"]);
            content.AddAttribute(25, "Lines", 3);
            content.AddAttribute(26, "MaxLength", 2000);
            content.AddAttribute(27, "Class", "mt-3");
            content.AddAttribute(28, "Value", _description);
            content.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _description = value));
            content.CloseComponent();
        }));
        builder.AddAttribute(30, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(31);
            actions.AddAttribute(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(33, "ChildContent", (RenderFragment)(text => text.AddContent(34, (string)CL["Cancel"])));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(35);
            actions.AddAttribute(36, "Color", Color.Primary);
            actions.AddAttribute(37, "Variant", Variant.Filled);
            actions.AddAttribute(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            actions.AddAttribute(39, "Disabled", _busy);
            actions.AddAttribute(40, "data-testid", "organisation-save");
            actions.AddAttribute(41, "ChildContent", (RenderFragment)(text => text.AddContent(42, (string)CL["Save"])));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs whenever parameters are set, so a parent re-render overwrites unsaved edits with the
    /// Gym values.
    /// </summary>
    protected override void OnParametersSet()
    {
        _name = Gym.Name;
        _description = Gym.Description;
    }

    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // A blank name ends the save silently without a request. The description may be null or
        // empty and is sent as it stands.
        if (string.IsNullOrWhiteSpace(_name))
        {
            return;
        }

        _busy = true;
        try
        {
            // The third GymUpdateDto argument is always null from this dialog.
            var updated = await Api.UpdateGymAsync(
                Gym.Id,
                new GymUpdateDto(_name, _description, null));

            // A null reply without an exception counts as a failed update and leaves the dialog
            // open with the user's edits.
            if (updated is null)
            {
                Logger.LogError("PlatformOrgs.Update.UI: organisation update failed, API returned null result OrgId={OrgId} Kind={Kind}", Gym.Id, Kind);
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }

            Logger.LogInformation("PlatformOrgs.Update.UI: organisation updated OrgId={OrgId} Kind={Kind}", Gym.Id, Kind);
            Dialog.Close(DialogResult.Ok(true));
        }
        catch (InvalidOperationException)
        {
            // Any InvalidOperationException raised in the try block is handled as a concurrency
            // conflict and keeps the dialog open. Other exception types propagate after the
            // finally clears _busy.
            Logger.LogWarning("PlatformOrgs.Update.UI: concurrency conflict OrgId={OrgId} Kind={Kind}", Gym.Id, Kind);
            Snackbar.Add(L["ConcurrencyConflict"], Severity.Warning);
        }
        finally
        {
            _busy = false;
        }
    }
}
