/*
 * Shows a caller-supplied message with two buttons in a MudBlazor dialog. Cancel cancels the
 * dialog instance, while the confirm button closes it with an Ok result carrying true.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Components.Dialogs;

public class ConfirmDialog : ComponentBase
{
    [Inject] IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] IStringLocalizer<Resources.Components.Dialogs.ConfirmDialog> L { get; set; } = default!;

    /// <summary>
    /// Both texts default to empty strings. The caller is expected to pass them when opening the
    /// dialog.
    /// </summary>
    [Parameter] public string Message { get; set; } = string.Empty;
    [Parameter] public string ConfirmText { get; set; } = string.Empty;

    [CascadingParameter] IMudDialogInstance Dialog { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(2);
            content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, Message)));
            content.CloseComponent();
        }));
        builder.AddAttribute(5, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(6);
            actions.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, (string)CL["Cancel"])));
            actions.CloseComponent();
            // Literal whitespace is emitted between the two buttons in the actions area.
            actions.AddMarkupContent(10, "\r\n        ");
            actions.OpenComponent<MudButton>(11);
            // The confirm button is drawn filled in the error color and has a test id for UI
            // tests.
            actions.AddComponentParameter(12, "Color", Color.Error);
            actions.AddComponentParameter(13, "Variant", Variant.Filled);
            actions.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            actions.AddComponentParameter(15, "data-testid", "confirm-dialog-confirm");
            actions.AddAttribute(16, "ChildContent", (RenderFragment)(text => text.AddContent(17, ConfirmText)));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void Cancel() => Dialog.Cancel();

    /// <summary>
    /// The data value is always true. Callers distinguish the outcome by whether the result was
    /// cancelled.
    /// </summary>
    private void Confirm() => Dialog.Close(DialogResult.Ok(true));
}
