/*
 * Builds MudBlazor data-grid columns in a render tree, with the row type T inferred from an
 * argument whose value is never read. Two helpers add a PropertyColumn bound to a
 * property-selector expression with a title. Two add a TemplateColumn with a title, a sort key and
 * a cell template, and one adds a TemplateColumn with only a title and a cell template. Each opens
 * the component at the caller's sequence number, adds its parameters at their own sequence
 * numbers, then closes it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace __Blazor.Cyvidex.App.Shared.Components.AdminScheduleView;

#pragma warning disable 1591

internal static class TypeInference
{
    /// <summary>
    /// The annotation tells the trimmer to keep T's public properties. TProperty is inferred from
    /// the selector's result type: for r =&gt; r.Name on a string property, TProperty is string.
    /// </summary>
    public static void CreatePropertyColumn_0<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties)] T, TProperty>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, T __syntheticArg0, int __seq0, global::System.Linq.Expressions.Expression<global::System.Func<T, TProperty>> __arg0, int __seq1, string __arg1)
    {
        __builder.OpenComponent<global::MudBlazor.PropertyColumn<T, TProperty>>(seq);
        __builder.AddComponentParameter(__seq0, "Property", __arg0);
        __builder.AddComponentParameter(__seq1, "Title", __arg1);
        __builder.CloseComponent();
    }
    /// <summary>
    /// Identical to the first column helper, so a change to how property columns are built has to
    /// be made in both.
    /// </summary>
    public static void CreatePropertyColumn_1<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties)] T, TProperty>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, T __syntheticArg0, int __seq0, global::System.Linq.Expressions.Expression<global::System.Func<T, TProperty>> __arg0, int __seq1, string __arg1)
    {
        __builder.OpenComponent<global::MudBlazor.PropertyColumn<T, TProperty>>(seq);
        __builder.AddComponentParameter(__seq0, "Property", __arg0);
        __builder.AddComponentParameter(__seq1, "Title", __arg1);
        __builder.CloseComponent();
    }
    public static void CreateTemplateColumn_2<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties)] T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, T __syntheticArg0, int __seq0, string __arg0, int __seq1, global::System.Func<T, object> __arg1, int __seq2, global::Microsoft.AspNetCore.Components.RenderFragment<global::MudBlazor.CellContext<T>> __arg2)
    {
        __builder.OpenComponent<global::MudBlazor.TemplateColumn<T>>(seq);
        __builder.AddComponentParameter(__seq0, "Title", __arg0);
        // SortBy returns the value rows are ordered by for this column; returning object lets any
        // key type be used.
        __builder.AddComponentParameter(__seq1, "SortBy", __arg1);
        __builder.AddComponentParameter(__seq2, "CellTemplate", __arg2);
        __builder.CloseComponent();
    }
    public static void CreateTemplateColumn_3<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties)] T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, T __syntheticArg0, int __seq0, string __arg0, int __seq1, global::System.Func<T, object> __arg1, int __seq2, global::Microsoft.AspNetCore.Components.RenderFragment<global::MudBlazor.CellContext<T>> __arg2)
    {
        __builder.OpenComponent<global::MudBlazor.TemplateColumn<T>>(seq);
        __builder.AddComponentParameter(__seq0, "Title", __arg0);
        __builder.AddComponentParameter(__seq1, "SortBy", __arg1);
        __builder.AddComponentParameter(__seq2, "CellTemplate", __arg2);
        __builder.CloseComponent();
    }
    /// <summary>
    /// Unlike the two template helpers above, this one sets no SortBy, so the column gets no sort
    /// key here.
    /// </summary>
    public static void CreateTemplateColumn_4<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties)] T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, T __syntheticArg0, int __seq0, string __arg0, int __seq1, global::Microsoft.AspNetCore.Components.RenderFragment<global::MudBlazor.CellContext<T>> __arg1)
    {
        __builder.OpenComponent<global::MudBlazor.TemplateColumn<T>>(seq);
        __builder.AddComponentParameter(__seq0, "Title", __arg0);
        __builder.AddComponentParameter(__seq1, "CellTemplate", __arg1);
        __builder.CloseComponent();
    }
}
