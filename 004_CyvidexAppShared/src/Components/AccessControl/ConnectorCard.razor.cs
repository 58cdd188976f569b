/*
 * Renders a MudListItem<T> into a render tree, with T taken from the type of an argument the body
 * never reads; ChildContent is the only parameter it sets.
 */
namespace __Blazor.Cyvidex.App.Shared.Components.AccessControl.ConnectorCard;

#pragma warning disable 1591

internal static class TypeInference
{
    public static void CreateMudListItem_0<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, T __syntheticArg0, int __seq0, global::Microsoft.AspNetCore.Components.RenderFragment __arg0)
    {
        __builder.OpenComponent<global::MudBlazor.MudListItem<T>>(seq);
        __builder.AddComponentParameter(__seq0, "ChildContent", __arg0);
        __builder.CloseComponent();
    }
}
