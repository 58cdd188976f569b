/*
 * Generic editor that renders each item through ChildContent and changes the caller's Items list
 * in place. Adding appends the result of NewItem, removing deletes the first equal item, and
 * moving swaps neighbours. Each change calls StateHasChanged.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Components.Site;

public partial class RepeatableList<T> : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    [Parameter, EditorRequired] public List<T> Items { get; set; } = default!;
    [Parameter, EditorRequired] public RenderFragment<T> ChildContent { get; set; } = default!;
    [Parameter, EditorRequired] public Func<T> NewItem { get; set; } = default!;
    [Parameter] public string? AddLabel { get; set; }

    private void AddItem()
    {
        Items.Add(NewItem());
        StateHasChanged();
    }

    private void Remove(T item)
    {
        Items.Remove(item);
        StateHasChanged();
    }

    private void MoveUp(int index)
    {
        // Index 0 can't move up. For index 2, items 1 and 2 swap.
        if (index <= 0) return;
        (Items[index - 1], Items[index]) = (Items[index], Items[index - 1]);
        StateHasChanged();
    }

    private void MoveDown(int index)
    {
        // The last item, at Count-1, can't move down.
        if (index >= Items.Count - 1) return;
        (Items[index], Items[index + 1]) = (Items[index + 1], Items[index]);
        StateHasChanged();
    }
}
