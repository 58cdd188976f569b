/*
 * Shows a MudBlazor dialog that collects a plan name, an optional description, an optional gym and
 * a visibility, then creates a training or a nutrition plan through the API, chosen by the Type
 * parameter. The render tree is built by hand: BuildRenderTree gives the MudDialog two fragments,
 * one holding the form fields and one holding the Cancel and Save buttons. Each field writes its
 * edits back into a private field through its ValueChanged callback, and SaveAsync reads those
 * fields to build the create DTO. On success the dialog closes with an Ok(true) result; on failure
 * it stays open and shows a localized error snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class PlanCreateDialog : ComponentBase
{
    [Inject] private ILogger<PlanCreateDialog> Logger { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Components.Dialogs.PlanCreateDialog> L { get; set; } = null!;

    [Inject] private ICyvidexApiClient Api { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;

    /// <summary>
    /// Supplied by the hosting MudBlazor dialog and used to close the dialog with a result or to
    /// cancel it.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = null!;

    [Parameter] public PlanType Type { get; set; }
    /// <summary>
    /// Defaults to an empty list, so when no gyms are passed the gym select offers only the no-gym
    /// entry.
    /// </summary>
    [Parameter] public IReadOnlyList<GymDto> AvailableGyms { get; set; } = Array.Empty<GymDto>();

    private string _name = string.Empty;
    private string? _description;
    private Guid? _forGymId;
    /// <summary>
    /// Starts as Private, which is also the first entry of the visibility select.
    /// </summary>
    private PlanVisibility _visibility = PlanVisibility.Private;
    /// <summary>
    /// True while a create request is pending; it is bound to the Save button's Disabled parameter.
    /// </summary>
    private bool _busy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderDialogContent);
        builder.AddAttribute(53, "DialogActions", (RenderFragment)RenderDialogActions);
        builder.CloseComponent();
    }

    private void RenderDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(2);
        builder.AddComponentParameter(3, "Label", (string)CL["Name"]);
        builder.AddComponentParameter(4, "Required", true);
        builder.AddComponentParameter(5, "MaxLength", 128);
        builder.AddComponentParameter(6, "data-testid", "plan-name-input");
        builder.AddComponentParameter(7, "Value", _name);
        // Creating the callback with this as receiver makes the component re-render after each
        // edit, so the Value passed back to the field always matches _name.
        builder.AddComponentParameter(8, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => _name = value));
        builder.CloseComponent();

        builder.OpenComponent<MudTextField<string>>(10);
        builder.AddComponentParameter(11, "Label", (string)CL["Description"]);
        builder.AddComponentParameter(12, "Lines", 3);
        builder.AddComponentParameter(13, "MaxLength", 2000);
        builder.AddComponentParameter(14, "Class", "mt-3");
        // _description stays null until the user types, and a null description is passed unchanged
        // into the DTO.
        builder.AddComponentParameter(15, "Value", _description);
        builder.AddComponentParameter(16, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => _description = value));
        builder.CloseComponent();

        builder.OpenComponent<MudSelect<Guid?>>(18);
        builder.AddComponentParameter(19, "Label", (string)L["ForGym"]);
        builder.AddComponentParameter(20, "Class", "mt-3");
        builder.AddComponentParameter(21, "Value", _forGymId);
        builder.AddComponentParameter(22, "ValueChanged",
            EventCallback.Factory.Create<Guid?>(this, value => _forGymId = value));
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(items =>
        {
            items.OpenComponent<MudSelectItem<Guid?>>(24);
            // The null entry means no gym, so choosing it sets _forGymId back to null.
            items.AddComponentParameter(25, "Value", (Guid?)null);
            items.AddAttribute(26, "ChildContent", (RenderFragment)(text => text.AddContent(27, (string)L["NoGymPrivate"])));
            items.CloseComponent();

            // Each gym becomes one entry whose value is its Id; the lambda captures the loop
            // variable, which is new on each pass, so every entry shows its own gym's name.
            foreach (var gym in AvailableGyms)
            {
                items.OpenComponent<MudSelectItem<Guid?>>(28);
                items.AddComponentParameter(29, "Value", (Guid?)gym.Id);
                items.AddAttribute(30, "ChildContent", (RenderFragment)(text => text.AddContent(31, gym.Name)));
                items.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudSelect<PlanVisibility>>(33);
        builder.AddComponentParameter(34, "Label", (string)L["Visibility"]);
        builder.AddComponentParameter(35, "Class", "mt-3");
        builder.AddComponentParameter(36, "Value", _visibility);
        builder.AddComponentParameter(37, "ValueChanged",
            EventCallback.Factory.Create<PlanVisibility>(this, value => _visibility = value));
        builder.AddAttribute(38, "ChildContent", (RenderFragment)(items =>
        {
            // The select lists three fixed visibility values, independent of whether a gym is
            // chosen.
            items.OpenComponent<MudSelectItem<PlanVisibility>>(39);
            items.AddComponentParameter(40, "Value", PlanVisibility.Private);
            items.AddAttribute(41, "ChildContent", (RenderFragment)(text => text.AddContent(42, (string)L["Private"])));
            items.CloseComponent();

            items.OpenComponent<MudSelectItem<PlanVisibility>>(44);
            items.AddComponentParameter(45, "Value", PlanVisibility.GymInternal);
            items.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, (string)L["GymInternal"])));
            items.CloseComponent();

            items.OpenComponent<MudSelectItem<PlanVisibility>>(49);
            items.AddComponentParameter(50, "Value", PlanVisibility.SharedExplicit);
            items.AddAttribute(51, "ChildContent", (RenderFragment)(text => text.AddContent(52, (string)L["SharedExplicit"])));
            items.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(54);
        builder.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(56, "ChildContent", (RenderFragment)(text => text.AddContent(57, (string)CL["Cancel"])));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(59);
        builder.AddComponentParameter(60, "Color", Color.Primary);
        builder.AddComponentParameter(61, "Variant", Variant.Filled);
        builder.AddComponentParameter(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        // Blazor re-renders when the async click handler first yields, so the button appears
        // disabled while the API call is in flight, which blocks a second submit.
        builder.AddComponentParameter(63, "Disabled", _busy);
        builder.AddComponentParameter(64, "data-testid", "plan-save");
        builder.AddAttribute(65, "ChildContent", (RenderFragment)(text => text.AddContent(66, (string)CL["Save"])));
        builder.CloseComponent();
    }

    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // A blank or whitespace-only name makes the method return with no message, and the dialog
        // stays open.
        if (string.IsNullOrWhiteSpace(_name))
        {
            return;
        }
        _busy = true;
        try
        {
            // Only Training goes to the training endpoint; every other PlanType value creates a
            // nutrition plan.
            if (Type == PlanType.Training)
            {
                await Api.CreateTrainingPlanAsync(
                    new TrainingPlanCreateDto(_name, _description, _forGymId, _visibility));
            }
            else
            {
                await Api.CreateNutritionPlanAsync(
                    new NutritionPlanCreateDto(_name, _description, _forGymId, _visibility));
            }
            // The log records only whether a gym was chosen, not its Id.
            Logger.LogInformation(
                "Gym.PlanCreate.Save ok type={Type} visibility={Visibility} forGym={HasGym}",
                Type, _visibility, _forGymId.HasValue);
            // Closing with Ok(true) gives the caller a non-cancelled result, which it can read as
            // a sign that a plan was created.
            Dialog.Close(DialogResult.Ok(true));
        }
        catch (Exception ex)
        {
            // Every exception from either create call ends up here, so the dialog stays open and
            // the user can retry.
            Logger.LogError(ex, "Gym.PlanCreate.Save failed type={Type}", Type);
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            // Runs on both paths; after a failure it enables Save again, and after success the
            // dialog is already closed.
            _busy = false;
        }
    }
}
