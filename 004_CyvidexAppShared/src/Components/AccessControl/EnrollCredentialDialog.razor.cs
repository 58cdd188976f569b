/*
 * Renders a MudListItem<T> whose item type is inferred from an argument the body never reads,
 * passing a mouse-click callback as OnClick and the item's content as ChildContent.
 */
namespace __Blazor.Cyvidex.App.Shared.Components.AccessControl.EnrollCredentialDialog;

#pragma warning disable 1591

internal static class TypeInference
{
    public static void CreateMudListItem_0<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, T __syntheticArg0, int __seq0, global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs> __arg0, int __seq1, global::Microsoft.AspNetCore.Components.RenderFragment __arg1)
    {
        __builder.OpenComponent<global::MudBlazor.MudListItem<T>>(seq);
        __builder.AddComponentParameter(__seq0, "OnClick", __arg0);
        __builder.AddComponentParameter(__seq1, "ChildContent", __arg1);
        // Closing ends the component opened above; parameters must be added between the open and
        // the close.
        __builder.CloseComponent();
    }
}
