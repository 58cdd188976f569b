/*
 * Renders a MudBlazor dialog for editing the name, description, gym assignment and visibility of
 * either a training plan or a nutrition plan, chosen by Type. OnParametersSet copies the incoming
 * plan DTO into private fields, the render tree binds its inputs to those fields, and SaveAsync
 * sends them to the matching API update call. A successful save closes the dialog with Ok(true).
 * An InvalidOperationException keeps the dialog open and shows a warning, and any other exception
 * is logged and rethrown.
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

/// <summary>
/// Gemeinsamer Dialog fuer Training-Plan und Ernaehrungsplan.
/// Bearbeitbar: Name, Beschreibung, Sichtbarkeit, fuer Gym.
/// </summary>
public class PlanEditDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the surrounding MudBlazor dialog host and used only to close or cancel this
    /// dialog.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; } = default!;

    [Parameter] public PlanType Type { get; set; }

    /// <summary>Verfuegbare Gyms zur Auswahl.</summary>
    [Parameter] public IReadOnlyList<GymDto> AvailableGyms { get; set; } = Array.Empty<GymDto>();

    /// <summary>Initialer Plan (DTO). Typ haengt von <see cref="Type"/> ab.</summary>
    [Parameter] public object? Plan { get; set; }

    [Inject] private ILogger<PlanEditDialog> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Components.Dialogs.PlanEditDialog> L { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Identifies the plan in the update call. It is set only from the DTO, so it stays Guid.Empty
    /// when Plan did not match Type.
    /// </summary>
    private Guid _planId;
    private string _name = string.Empty;
    private string? _description;
    private Guid? _forGymId;
    private PlanVisibility _visibility;
    /// <summary>
    /// True while an update request is in flight. It disables the save button so a second click
    /// cannot start a parallel update.
    /// </summary>
    private bool _busy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals, so Blazor's diffing can match frames between
        // renders.
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            content.AddComponentParameter(3, "Label", (string)CL["Name"]);
            content.AddComponentParameter(4, "Required", true);
            content.AddComponentParameter(5, "MaxLength", 128);
            content.AddComponentParameter(6, "data-testid", "plan-name-input");
            content.AddComponentParameter(7, "Value", _name);
            // The callback is created with this component as its receiver, so each edit re-renders
            // the dialog with the new field value.
            content.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _name = value));
            content.CloseComponent();

            content.OpenComponent<MudTextField<string>>(9);
            content.AddComponentParameter(10, "Label", (string)CL["Description"]);
            content.AddComponentParameter(11, "Lines", 3);
            content.AddComponentParameter(12, "MaxLength", 2000);
            content.AddComponentParameter(13, "Class", "mt-3");
            content.AddComponentParameter(14, "Value", _description);
            content.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _description = value));
            content.CloseComponent();

            content.OpenComponent<MudSelect<Guid?>>(16);
            content.AddComponentParameter(17, "Label", (string)L["ForGym"]);
            content.AddComponentParameter(18, "Class", "mt-3");
            content.AddComponentParameter(19, "Value", _forGymId);
            content.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, value => _forGymId = value));
            content.AddAttribute(21, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<MudSelectItem<Guid?>>(22);
                // The null entry means no gym. Choosing it sends a null gym id in the update.
                items.AddComponentParameter(23, "Value", (Guid?)null);
                items.AddAttribute(24, "ChildContent", (RenderFragment)(text => text.AddContent(25, (string)L["NoGymPrivate"])));
                items.CloseComponent();
                // Each gym item reuses sequence numbers 26 to 29 because they mark one source
                // position inside the loop.
                foreach (var gym in AvailableGyms)
                {
                    items.OpenComponent<MudSelectItem<Guid?>>(26);
                    items.AddComponentParameter(27, "Value", (Guid?)gym.Id);
                    items.AddAttribute(28, "ChildContent", (RenderFragment)(text => text.AddContent(29, gym.Name)));
                    items.CloseComponent();
                }
            }));
            content.CloseComponent();

            content.OpenComponent<MudSelect<PlanVisibility>>(30);
            content.AddComponentParameter(31, "Label", (string)L["Visibility"]);
            content.AddComponentParameter(32, "Class", "mt-3");
            content.AddComponentParameter(33, "Value", _visibility);
            content.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<PlanVisibility>(this, value => _visibility = value));
            content.AddAttribute(35, "ChildContent", (RenderFragment)(items =>
            {
                items.OpenComponent<MudSelectItem<PlanVisibility>>(36);
                items.AddComponentParameter(37, "Value", PlanVisibility.Private);
                items.AddAttribute(38, "ChildContent", (RenderFragment)(text => text.AddContent(39, (string)L["Private"])));
                items.CloseComponent();

                items.OpenComponent<MudSelectItem<PlanVisibility>>(40);
                items.AddComponentParameter(41, "Value", PlanVisibility.GymInternal);
                items.AddAttribute(42, "ChildContent", (RenderFragment)(text => text.AddContent(43, (string)L["GymInternal"])));
                items.CloseComponent();

                items.OpenComponent<MudSelectItem<PlanVisibility>>(44);
                items.AddComponentParameter(45, "Value", PlanVisibility.SharedExplicit);
                items.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, (string)L["SharedExplicit"])));
                items.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(48, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(49);
            actions.AddComponentParameter(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(51, "ChildContent", (RenderFragment)(text => text.AddContent(52, (string)CL["Cancel"])));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(53);
            actions.AddComponentParameter(54, "Color", Color.Primary);
            actions.AddComponentParameter(55, "Variant", Variant.Filled);
            actions.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            // Read at render time. Because SaveAsync runs through an EventCallback, the component
            // re-renders when the save first awaits and again when it finishes, so the button
            // shows disabled during the request.
            actions.AddComponentParameter(57, "Disabled", _busy);
            actions.AddComponentParameter(58, "data-testid", "plan-save");
            actions.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddContent(60, (string)CL["Save"])));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>Befuellt die lokalen Felder synchron, bevor das erste Render laeuft.</summary>
    protected override void OnParametersSet()
    {
        switch (Type)
        {
            case PlanType.Training when Plan is TrainingPlanDto t:
                _planId = t.Id; _name = t.Name; _description = t.Description; _forGymId = t.ForOrganizationId; _visibility = t.Visibility;
                break;
            case PlanType.Nutrition when Plan is NutritionPlanDto n:
                _planId = n.Id; _name = n.Name; _description = n.Description; _forGymId = n.ForOrganizationId; _visibility = n.Visibility;
                break;
        }
    }

    /// <summary>
    /// Closes the dialog with a cancelled result, and no API call is made.
    /// </summary>
    private void Cancel() => Dialog.Cancel();

    private async Task SaveAsync()
    {
        // A blank or whitespace-only name returns without any request, and the dialog stays open
        // with no message.
        if (string.IsNullOrWhiteSpace(_name)) { return; }
        // Set before the first await so the disabled state is already in place when the component
        // re-renders.
        _busy = true;
        try
        {
            // Any Type other than Training takes the nutrition path.
            if (Type == PlanType.Training)
            {
                await Api.UpdateTrainingPlanAsync(_planId, new TrainingPlanUpdateDto(_name, _description, _forGymId, _visibility, null));
            }
            else
            {
                await Api.UpdateNutritionPlanAsync(_planId, new NutritionPlanUpdateDto(_name, _description, _forGymId, _visibility, null));
            }
            Logger.LogInformation("Gym.PlanEdit.Save ok id={Id} type={Type} visibility={Visibility}", _planId, Type, _visibility);
            // Reached only after the update call completes without throwing, and the caller
            // receives true as the dialog result.
            Dialog.Close(DialogResult.Ok(true));
        }
        catch (InvalidOperationException ex)
        {
            // An InvalidOperationException from the API client is reported as a concurrency
            // conflict. The dialog stays open so the user can try again.
            Logger.LogWarning(ex, "Gym.PlanEdit.Save conflict id={Id} type={Type}", _planId, Type);
            Snackbar.Add(L["ConcurrencyConflict"], Severity.Warning);
        }
        catch (Exception ex)
        {
            // Other failures are logged and rethrown without closing the dialog. The finally block
            // still clears _busy first.
            Logger.LogError(ex, "Gym.PlanEdit.Save failed id={Id} type={Type}", _planId, Type);
            throw;
        }
        finally { _busy = false; }
    }
}
