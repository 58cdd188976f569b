/*
 * Places dashboard widgets on a CSS grid using each item's X, Y, W and H. In edit mode, each cell
 * also gets a toolbar of buttons. Move and resize buttons run Change, which clamps the new box to
 * the column count and pushes overlapped widgets downward with PushDown. It then passes the list
 * through LayoutPlacer.NormalizeIfBroken, keeps the result as the local layout, and sends it to
 * OnLayoutChanged. Configure and remove clicks only forward the widget Id to the parent. The
 * parent's next Items replace any local edits in OnParametersSet.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.Dashboard;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard;

/// <summary>Lays dashboard widgets out on a CSS grid at their X/Y/W/H; in edit mode each cell can be moved, resized, configured or removed.</summary>
public class DashboardGrid : ComponentBase
{
    /// <summary>
    /// Height of one grid row, so a widget with H = 2 covers two 110px rows plus the gap between
    /// them.
    /// </summary>
    private const int RowHeightPx = 110;

    [Parameter] public IReadOnlyList<DashboardItemDto> Items { get; set; } = [];
    [Parameter] public int Columns { get; set; } = LayoutPlacer.DefaultColumns;
    [Parameter] public bool Editable { get; set; }
    /// <summary>
    /// Receives the whole edited list after each move or resize that actually changes a widget's
    /// box.
    /// </summary>
    [Parameter] public EventCallback<IReadOnlyList<DashboardItemDto>> OnLayoutChanged { get; set; }
    [Parameter] public EventCallback<string> OnRemove { get; set; }
    [Parameter] public EventCallback<string> OnConfigure { get; set; }

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;

    /// <summary>
    /// Local layout. Change replaces it so the grid redraws at once, and OnParametersSet overwrites
    /// it with Items whenever parameters are set.
    /// </summary>
    private IReadOnlyList<DashboardItemDto> _items = [];

    /// <summary>
    /// Never below 1, so a Columns of 0 or less still yields one column, and Cols - w below is
    /// never negative.
    /// </summary>
    private int Cols => Math.Max(1, Columns);

    protected override void OnParametersSet() => _items = Items ?? [];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "dashboard-grid");
        builder.AddAttribute(2, "style", $"display:grid;grid-template-columns:repeat({Cols},minmax(0,1fr));grid-auto-rows:{RowHeightPx}px;gap:16px;");
        foreach (var item in _items)
        {
            // Clamps the width to the grid, then shifts x left so the widget fits. With Cols = 4,
            // W = 6 and X = 3, this gives w = 4 and x = 0.
            var w = Math.Clamp(item.W, 1, Cols);
            var x = Math.Clamp(item.X, 0, Cols - w);
            builder.OpenElement(3, "div");
            // Keys each cell by widget Id, so an element and its WidgetHost stay with the same
            // widget when the list order changes.
            builder.SetKey(item.Id);
            builder.AddAttribute(4, "data-testid", $"widget-{item.Id}");
            // CSS grid lines are 1-based, hence x + 1 and Y + 1. A negative Y is treated as 0 and
            // an H below 1 as 1.
            builder.AddAttribute(5, "style", $"grid-column:{x + 1} / span {w};grid-row:{Math.Max(0, item.Y) + 1} / span {Math.Max(1, item.H)};position:relative;min-width:0;min-height:0;"
                + (Editable ? "outline:1px dashed var(--mud-palette-lines-default);border-radius:20px;" : ""));
            if (Editable)
            {
                // The toolbar is absolutely positioned in the cell's top right corner, over the
                // widget content.
                builder.AddContent(6, (RenderFragment)(b => BuildControls(b, item.Id)));
            }
            builder.OpenComponent<WidgetHost>(7);
            builder.AddComponentParameter(8, nameof(WidgetHost.Type), item.Type);
            builder.AddComponentParameter(9, nameof(WidgetHost.Config), item.Config);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Each button is given a block of ten sequence numbers, because Button uses seq through seq +
    /// 6.
    /// </summary>
    private void BuildControls(RenderTreeBuilder b, string id)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "style", "position:absolute;top:4px;right:4px;z-index:2;display:flex;flex-wrap:wrap;justify-content:flex-end;gap:2px;max-width:100%;background:var(--mud-palette-surface);border-radius:8px;");
        Button(b, 10, id, "move-left", Icons.Material.Filled.ArrowBack, L["MoveLeft"].Value, () => Change(id, -1, 0, 0, 0));
        Button(b, 20, id, "move-right", Icons.Material.Filled.ArrowForward, L["MoveRight"].Value, () => Change(id, 1, 0, 0, 0));
        Button(b, 30, id, "move-up", Icons.Material.Filled.ArrowUpward, L["MoveUp"].Value, () => Change(id, 0, -1, 0, 0));
        Button(b, 40, id, "move-down", Icons.Material.Filled.ArrowDownward, L["MoveDown"].Value, () => Change(id, 0, 1, 0, 0));
        Button(b, 50, id, "wider", Icons.Material.Filled.KeyboardDoubleArrowRight, L["Wider"].Value, () => Change(id, 0, 0, 1, 0));
        Button(b, 60, id, "narrower", Icons.Material.Filled.KeyboardDoubleArrowLeft, L["Narrower"].Value, () => Change(id, 0, 0, -1, 0));
        Button(b, 70, id, "taller", Icons.Material.Filled.KeyboardDoubleArrowDown, L["Taller"].Value, () => Change(id, 0, 0, 0, 1));
        Button(b, 80, id, "shorter", Icons.Material.Filled.KeyboardDoubleArrowUp, L["Shorter"].Value, () => Change(id, 0, 0, 0, -1));
        Button(b, 90, id, "configure", Icons.Material.Filled.Settings, L["ConfigureWidget"].Value, () => OnConfigure.InvokeAsync(id));
        Button(b, 100, id, "remove", Icons.Material.Filled.Close, L["RemoveWidget"].Value, () => OnRemove.InvokeAsync(id));
        b.CloseElement();
    }

    /// <summary>
    /// Uses sequence numbers seq to seq + 6, so calls must be spaced at least seven apart. The
    /// callback is created with this component as receiver.
    /// </summary>
    private void Button(RenderTreeBuilder b, int seq, string id, string action, string icon, string label, Func<Task> onClick)
    {
        b.OpenComponent<MudIconButton>(seq);
        b.AddComponentParameter(seq + 1, "Icon", icon);
        b.AddComponentParameter(seq + 2, "Size", Size.Small);
        b.AddComponentParameter(seq + 3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        b.AddComponentParameter(seq + 4, "aria-label", label);
        b.AddComponentParameter(seq + 5, "title", label);
        b.AddComponentParameter(seq + 6, "data-testid", $"widget-{action}-{id}");
        b.CloseComponent();
    }

    /// <summary>
    /// Applies a delta to one widget. Width is clamped first and X second, so widening at the right
    /// edge moves the widget left. With Cols = 4, X = 3 and W = 1, "wider" gives W = 2 and X = 2.
    /// An unknown Id, or a delta that clamps to no change (move-left at X = 0), returns without
    /// raising OnLayoutChanged.
    /// </summary>
    private Task Change(string id, int dx, int dy, int dw, int dh)
    {
        var items = _items.ToList();
        var i = items.FindIndex(it => it.Id == id);
        if (i < 0)
        {
            return Task.CompletedTask;
        }

        var it = items[i];
        var w = Math.Clamp(it.W + dw, 1, Cols);
        var x = Math.Clamp(it.X + dx, 0, Cols - w);
        var next = it with { X = x, Y = Math.Max(0, it.Y + dy), W = w, H = Math.Max(1, it.H + dh) };
        if ((next.X, next.Y, next.W, next.H) == (it.X, it.Y, it.W, it.H))
        {
            return Task.CompletedTask;
        }

        items[i] = next;
        PushDown(items, id);
        _items = LayoutPlacer.NormalizeIfBroken(items, Cols);
        return OnLayoutChanged.InvokeAsync(_items);
    }

    /// <summary>
    /// Breadth-first push: every widget that overlaps the dequeued one moves to just below it and
    /// is queued to push its own overlaps. Boxes that only touch do not count as overlapping. The
    /// loop stops after 10,000 dequeues even if the queue still has entries.
    /// </summary>
    private static void PushDown(List<DashboardItemDto> items, string movedId)
    {
        var queue = new Queue<string>([movedId]);
        for (var guard = 0; queue.Count > 0 && guard < 10_000; guard++)
        {
            var movedNow = queue.Dequeue();
            // Re-read on each dequeue so that a widget already pushed is tested at its new Y.
            var a = items.First(it => it.Id == movedNow);
            for (var k = 0; k < items.Count; k++)
            {
                var b = items[k];
                if (b.Id != a.Id && a.X < b.X + b.W && a.X + a.W > b.X && a.Y < b.Y + b.H && a.Y + a.H > b.Y)
                {
                    // For example, a at Y = 0, H = 2 overlapping b at Y = 1 moves b to Y = 2.
                    items[k] = b with { Y = a.Y + a.H };
                    queue.Enqueue(b.Id);
                }
            }
        }
    }
}
