using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Components.Forms;

/// <summary>
/// The single place every page-form's submit/valid/busy/test-id shape is
/// decided. Wraps <see cref="MudForm"/> with the Save button, submit-in-flight,
/// the "form has errors" summary, and `data-testid` for the lot.
/// The page's save handler lives in <see cref="OnValidSubmit"/>.
/// </summary>
public class CyvidexForm : ComponentBase
{
    /// <summary>
    /// Set by the reference capture on first render, so it stays null until then; SubmitAsync and
    /// ValidateAsync both do nothing while it is null.
    /// </summary>
    private MudForm? _form;
    private bool _valid;
    private bool _busy;
    /// <summary>
    /// Starts empty so no summary is shown before MudForm reports any errors.
    /// </summary>
    private string[] _errors = System.Array.Empty<string>();

    /// <summary>The form's validation target.</summary>
    [Parameter, EditorRequired] public object Model { get; set; } = default!;

    /// <summary>The fields.</summary>
    [Parameter, EditorRequired] public RenderFragment ChildContent { get; set; } = default!;

    /// <summary>Runs when the form is valid and the submit button was pressed.</summary>
    [Parameter, EditorRequired] public EventCallback OnValidSubmit { get; set; }

    /// <summary>Extra controls ahead of Save, e.g. Delete or Upload.</summary>
    [Parameter] public RenderFragment? SecondaryActions { get; set; }

    /// <summary>
    /// Save button label. `null` renders the shared "Save"; pass a local
    /// string for a verb the page coins itself (e.g. "Create site").
    /// </summary>
    [Parameter] public string? SubmitLabel { get; set; }

    /// <summary>Off only for a form whose validation summary is already rendered elsewhere.</summary>
    [Parameter] public bool ShowSummary { get; set; } = true;

    /// <summary>
    /// Base of the form's testids: the form itself, `-errors` for the
    /// summary and `-submit` for the Save button.
    /// </summary>
    [Parameter] public string TestId { get; set; } = "form";

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    /// <summary>
    /// Save needs a valid form and must not fire twice, so the button stays
    /// disabled while a submit is in flight.
    /// </summary>
    private bool CanSubmit => _valid && !_busy;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddAttribute(1, "Model", Model);
        builder.AddAttribute(2, "IsValid", _valid);
        // A callback created with this component as receiver re-renders it after it runs, so a
        // change in validity enables or disables Save without an explicit StateHasChanged.
        builder.AddAttribute(3, "IsValidChanged", EventCallback.Factory.Create<bool>(this, value => { _valid = value; }));
        builder.AddAttribute(4, "Errors", _errors);
        builder.AddAttribute(5, "ErrorsChanged", EventCallback.Factory.Create<string[]>(this, value => { _errors = value; }));
        // The body renders inside MudForm, so the page's fields become part of this form's
        // validation.
        builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderFormBody);
        builder.AddComponentReferenceCapture(7, value => _form = (MudForm)value);
        builder.CloseComponent();
    }

    private void RenderFormBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "x-form");
        builder.AddAttribute(2, "data-testid", TestId);
        builder.AddContent(3, ChildContent);

        // The summary needs both reported errors and ShowSummary; an empty error array renders
        // nothing.
        if (_errors.Length != 0 && ShowSummary)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "x-form-summary");
            builder.AddAttribute(6, "role", "alert");
            builder.AddAttribute(7, "data-testid", TestId + "-errors");

            builder.OpenComponent<MudText>(8);
            builder.AddAttribute(9, "Typo", Typo.body2);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(0, CL["FormHasErrors"].Value)));
            builder.CloseComponent();

            builder.OpenElement(11, "ul");
            foreach (var error in _errors)
            {
                builder.OpenElement(12, "li");
                builder.AddContent(13, error);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "x-form-actions");
        builder.AddContent(16, SecondaryActions);
        builder.AddContent(17, " ");

        builder.OpenComponent<MudButton>(18);
        builder.AddAttribute(19, "Variant", Variant.Filled);
        builder.AddAttribute(20, "Color", Color.Primary);
        // Disabled while the form is invalid or a submit is running.
        builder.AddAttribute(21, "Disabled", !CanSubmit);
        builder.AddAttribute(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitAsync));
        builder.AddAttribute(23, "data-testid", TestId + "-submit");
        builder.AddAttribute(24, "ChildContent", (RenderFragment)RenderSubmitContent);
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderSubmitContent(RenderTreeBuilder builder)
    {
        if (_busy)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddAttribute(1, "Size", Size.Small);
            builder.AddAttribute(2, "Indeterminate", true);
            builder.AddAttribute(3, "Class", "me-2");
            builder.CloseComponent();
        }

        builder.AddContent(4, SubmitLabel ?? CL["Save"].Value);
    }

    private async Task SubmitAsync()
    {
        // The button is already disabled while busy, but a second click can arrive before that
        // render lands, so the busy flag is checked here as well.
        if (_form is null || _busy)
            return;

        _busy = true;
        // Renders the spinner and disabled button before the first await, so they show while
        // validation and the handler run.
        StateHasChanged();
        try
        {
            await _form.ValidateAsync();
            // An invalid form ends here without calling the page's handler; the finally block
            // still clears the busy flag.
            if (!_form.IsValid)
                return;

            await OnValidSubmit.InvokeAsync();
        }
        finally
        {
            // Runs even when the handler throws, so the button never stays disabled. The click
            // callback's receiver re-renders this component once the task completes, which removes
            // the spinner.
            _busy = false;
        }
    }

    /// <summary>
    /// Revalidates every field, for a page that needs save to be re-checkable
    /// on demand.
    /// </summary>
    public async Task ValidateAsync()
    {
        if (_form is not null)
            await _form.ValidateAsync();
    }
}
