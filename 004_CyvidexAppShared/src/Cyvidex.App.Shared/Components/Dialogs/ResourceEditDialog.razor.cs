/*
 * Creates a new bookable resource or edits an existing one for the organization given by OrgId,
 * depending on whether the Resource parameter is null. OnParametersSet seeds the name, kind,
 * capacity and active fields from an existing resource, or leaves the defaults (room, capacity 1,
 * active) for a new one; the form controls write changes back into those fields. SaveAsync then
 * calls the create or update endpoint. The dialog closes with the saved resource only when the API
 * returns one. The active switch is rendered only when editing, and the create request carries no
 * active flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dialogs;

/// <summary>
/// Creates or edits a bookable resource (<see cref="BookableResourceDto"/>): a room, chair or
/// piece of equipment a service can require. Name, kind and capacity; an existing resource
/// can also be switched inactive. New → Create; existing → Update (key OrgId + Id).
/// Closes with the saved resource; the caller reloads its list.
/// </summary>
public class ResourceEditDialog : ComponentBase
{
    /// <summary>
    /// Upper bound shared by the capacity field's Max and by IsValid, so the control and the
    /// validation reject the same values.
    /// </summary>
    private const int MaxCapacity = 1000;

    [CascadingParameter] private IMudDialogInstance? Dialog { get; set; }
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Components.Dialogs.ResourceEditDialog> L { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    [Parameter] public Guid OrgId { get; set; }

    /// <summary>null = create a new resource.</summary>
    [Parameter] public BookableResourceDto? Resource { get; set; }

    private string _name = string.Empty;
    private ResourceKind _kind = ResourceKind.Room;
    /// <summary>
    /// These defaults describe a new resource; OnParametersSet leaves them untouched when Resource
    /// is null.
    /// </summary>
    private int _capacity = 1;
    private bool _active = true;
    private bool _busy;

    /// <summary>
    /// Requires a non-blank name and a capacity from 1 to 1000 inclusive. Example: capacity 0 or
    /// 1001 keeps Save disabled, while 1 and 1000 are accepted.
    /// </summary>
    private bool IsValid => !string.IsNullOrWhiteSpace(_name) && _capacity is >= 1 and <= MaxCapacity;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTextField<string>>(2);
            content.AddComponentParameter(3, "Label", L["Name"].Value);
            content.AddComponentParameter(4, "Required", true);
            content.AddComponentParameter(5, "MaxLength", 128);
            content.AddComponentParameter(6, "data-testid", "resource-name-input");
            content.AddComponentParameter(7, "Value", _name);
            content.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _name = value ?? string.Empty));
            content.CloseComponent();

            content.OpenComponent<MudGrid>(10);
            content.AddComponentParameter(11, "Spacing", 2);
            content.AddComponentParameter(12, "Class", "mt-1");
            content.AddAttribute(13, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(14);
                grid.AddComponentParameter(15, "xs", 7);
                grid.AddAttribute(16, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudSelect<ResourceKind>>(17);
                    item.AddComponentParameter(18, "Label", L["Kind"].Value);
                    item.AddComponentParameter(19, "data-testid", "resource-kind-select");
                    item.AddComponentParameter(20, "Value", _kind);
                    item.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<ResourceKind>(this, value => _kind = value));
                    item.AddAttribute(22, "ChildContent", (RenderFragment)(options =>
                    {
                        // Lists the values of ResourceKind in declaration order. All options share
                        // sequence number 23, so SetKey lets the diff match each option by its
                        // kind rather than by its position.
                        foreach (var kind in Enum.GetValues<ResourceKind>())
                        {
                            options.OpenComponent<MudSelectItem<ResourceKind>>(23);
                            options.SetKey(kind);
                            options.AddComponentParameter(24, "Value", kind);
                            options.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(26, KindLabel(kind))));
                            options.CloseComponent();
                        }
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(28);
                grid.AddComponentParameter(29, "xs", 5);
                grid.AddAttribute(30, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudNumericField<int>>(31);
                    item.AddComponentParameter(32, "Label", L["Capacity"].Value);
                    item.AddComponentParameter(33, "HelperText", L["CapacityHelp"].Value);
                    item.AddComponentParameter(34, "Required", true);
                    item.AddComponentParameter(35, "Min", 1);
                    item.AddComponentParameter(36, "Max", MaxCapacity);
                    item.AddComponentParameter(37, "data-testid", "resource-capacity-input");
                    item.AddComponentParameter(38, "Value", _capacity);
                    item.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _capacity = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            content.CloseComponent();

            // Only an existing resource can be switched inactive; a new one is created through a
            // DTO that has no active flag.
            if (Resource is not null)
            {
                content.OpenComponent<MudSwitch<bool>>(41);
                content.AddComponentParameter(42, "Label", L["Active"].Value);
                content.AddComponentParameter(43, "Color", Color.Success);
                content.AddComponentParameter(44, "Class", "mt-3");
                content.AddComponentParameter(45, "Value", _active);
                content.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _active = value));
                content.CloseComponent();
            }
        }));
        builder.AddAttribute(47, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(48);
            actions.AddComponentParameter(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(50, "ChildContent", (RenderFragment)(text => text.AddContent(51, CL["Cancel"].Value)));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(52);
            actions.AddComponentParameter(53, "Color", Color.Primary);
            actions.AddComponentParameter(54, "Variant", Variant.Filled);
            actions.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            // Recomputed on each render, so Save is blocked while a request runs and whenever the
            // name or capacity is out of range.
            actions.AddComponentParameter(56, "Disabled", _busy || !IsValid);
            actions.AddComponentParameter(57, "data-testid", "resource-save");
            actions.AddAttribute(58, "ChildContent", (RenderFragment)(text => text.AddContent(59, CL["Save"].Value)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on each parameter set. When editing, it overwrites the fields with the Resource values,
    /// so a fresh Resource from the parent replaces unsaved edits.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Resource is null)
        {
            return; // new: defaults
        }

        _name = Resource.Name;
        _kind = Resource.Kind;
        _capacity = Resource.Capacity;
        _active = Resource.Active;
    }

    /// <summary>
    /// Maps each handled kind to its localized label. Any other value falls back to the enum's
    /// ToString; for example, (ResourceKind)99 would show "99".
    /// </summary>
    private string KindLabel(ResourceKind kind) => kind switch
    {
        ResourceKind.Room => L["KindRoom"].Value,
        ResourceKind.Chair => L["KindChair"].Value,
        ResourceKind.Equipment => L["KindEquipment"].Value,
        ResourceKind.Other => L["KindOther"].Value,
        _ => kind.ToString(),
    };

    private void Cancel() => Dialog?.Cancel();

    private async Task SaveAsync()
    {
        if (!IsValid)
        {
            return;
        }

        _busy = true;
        try
        {
            // Trimmed once and used for both create and update; IsValid already ensures it is not
            // empty after trimming.
            var name = _name.Trim();
            // A null Resource selects create with name, kind and capacity; otherwise the resource
            // is updated by OrgId and Resource.Id, and the active flag is sent too.
            var saved = Resource is null
                ? await Api.CreateAppointmentResourceAsync(OrgId, new BookableResourceCreateDto(name, _kind, _capacity))
                : await Api.UpdateAppointmentResourceAsync(OrgId, Resource.Id, new BookableResourceUpdateDto(name, _kind, _capacity, _active));

            // A null result is shown as an error, and the dialog stays open so the user's input is
            // not lost.
            if (saved is null)
            {
                Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
                return;
            }
            Dialog?.Close(DialogResult.Ok(saved));
        }
        catch (HttpRequestException)
        {
            // Network and HTTP failures keep the dialog open; other exception types propagate
            // after finally clears _busy.
            Snackbar.Add(CL["ErrorOccurred"], Severity.Error);
        }
        finally
        {
            _busy = false;
        }
    }
}
