/*
 * A Blazor page for editing dashboard layouts for three device breakpoints (desktop, tablet and
 * phone), with changes saved through the API client. On load it fetches the widget catalog and one
 * layout per breakpoint into _layouts, and _items then aliases the selected breakpoint's list,
 * which the grid renders. Palette clicks, grid moves and config dialogs each replace the selected
 * breakpoint's list with a new list and add that breakpoint to _touched. Saving writes only the
 * touched breakpoints and then returns to ReturnUrl. On a phone-sized viewport the editor is
 * replaced by an info alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using MudBlazor.Services;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Dashboard;
using Cyvidex.App.Shared.Services;
using Cyvidex.Dashboard;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages;

/// <summary>
/// Routable page; Scope and ReturnUrl are parameters, and Scope drives the catalog, layout, save
/// and reset API calls as well as the cascaded scope context.
/// </summary>
[Route("/dashboard/edit")]
public class DashboardEditor : ComponentBase, IBrowserViewportObserver, IAsyncDisposable
{
    [Inject] private IStringLocalizer<Resources.Pages.DashboardEditor> L { get; set; } = default!;
    [Inject] private IDialogService Dialogs { get; set; } = default!;
    [Inject] private ILogger<DashboardEditor> Logger { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IBrowserViewportService Viewport { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    [Parameter]
    public string Scope { get; set; } = "member";

    [Parameter]
    public string ReturnUrl { get; set; } = "/";

    /// <summary>
    /// Id and ResizeOptions are the observer members read by the viewport service; with
    /// NotifyOnBreakpointOnly set, notifications arrive only when the breakpoint changes.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();
    public ResizeOptions ResizeOptions { get; } = new() { ReportRate = 250, NotifyOnBreakpointOnly = true };

    private IReadOnlyList<WidgetCatalogEntryDto> _catalog = Array.Empty<WidgetCatalogEntryDto>();
    private DashboardScopeContextValue _scopeCtx = DashboardScopeContextValue.Member;
    private DashboardBreakpoint _selectedBp = DashboardBreakpoint.Lg;
    private bool _isPhone;
    /// <summary>
    /// Stays null until OnInitializedAsync has loaded all three layouts, so the grid canvas is not
    /// rendered before then.
    /// </summary>
    private List<DashboardItemDto>? _items;
    /// <summary>
    /// Used as the grid's render key, so incrementing it makes Blazor throw away the DashboardGrid
    /// instance and build a fresh one from _items.
    /// </summary>
    private int _gridVersion;
    /// <summary>
    /// Working copy of each breakpoint's item list; edits only ever change this dictionary until
    /// SaveAsync sends it.
    /// </summary>
    private readonly Dictionary<DashboardBreakpoint, List<DashboardItemDto>> _layouts = new();
    /// <summary>
    /// Breakpoints whose working list should be written on save, either because the user edited
    /// them or because loading had to normalize them.
    /// </summary>
    private readonly HashSet<DashboardBreakpoint> _touched = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddComponentParameter(1, "ChildContent", Text(L["Title"]));
        builder.CloseComponent();

        // _isPhone starts false and is only set by viewport notifications, so the full editor
        // renders until the first notification says Xs.
        if (_isPhone)
        {
            builder.OpenComponent<MudAlert>(2);
            builder.AddComponentParameter(3, "Severity", Severity.Info);
            builder.AddComponentParameter(4, "data-testid", "editor-phone-blocked");
            builder.AddComponentParameter(5, "ChildContent", Text("Edit your dashboard on a larger screen (desktop or tablet)."));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<PageShell>(6);
        builder.AddComponentParameter(7, "Title", (string)L["Title"]);
        builder.AddComponentParameter(8, "Actions", new RenderFragment(RenderActions));
        builder.AddComponentParameter(9, "ChildContent", new RenderFragment(RenderContent));
        builder.CloseComponent();
    }

    private static RenderFragment Text(string text) => b => b.AddContent(0, text);

    private void RenderActions(RenderTreeBuilder b)
    {
        b.OpenComponent<MudButton>(0);
        b.AddComponentParameter(1, "Variant", Variant.Filled);
        b.AddComponentParameter(2, "Color", Color.Primary);
        b.AddComponentParameter(3, "StartIcon", Icons.Material.Filled.Save);
        b.AddComponentParameter(4, "data-testid", "editor-save");
        b.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        b.AddComponentParameter(6, "ChildContent", Text(L["Save"]));
        b.CloseComponent();

        b.OpenComponent<MudButton>(7);
        b.AddComponentParameter(8, "Variant", Variant.Outlined);
        b.AddComponentParameter(9, "data-testid", "editor-discard");
        b.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Discard));
        b.AddComponentParameter(11, "ChildContent", Text(L["Discard"]));
        b.CloseComponent();

        b.OpenComponent<MudButton>(12);
        b.AddComponentParameter(13, "Variant", Variant.Text);
        b.AddComponentParameter(14, "Color", Color.Error);
        b.AddComponentParameter(15, "StartIcon", Icons.Material.Filled.Replay);
        b.AddComponentParameter(16, "data-testid", "editor-reset");
        b.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetAsync));
        b.AddComponentParameter(18, "ChildContent", Text(L["ResetToDefaults"]));
        b.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder b)
    {
        b.OpenComponent<MudPaper>(0);
        b.AddComponentParameter(1, "Class", "pa-4 mb-4");
        b.AddComponentParameter(2, "Elevation", 1);
        b.AddComponentParameter(3, "data-testid", "editor-palette");
        b.AddComponentParameter(4, "ChildContent", new RenderFragment(RenderPalette));
        b.CloseComponent();

        b.OpenElement(5, "div");
        b.AddAttribute(6, "class", "d-flex align-center gap-2 mb-4");
        b.AddAttribute(7, "data-testid", "bp-switcher");
        b.OpenComponent<MudText>(8);
        b.AddComponentParameter(9, "Typo", Typo.caption);
        b.AddComponentParameter(10, "Class", "mud-text-secondary");
        b.AddComponentParameter(11, "ChildContent", Text("Device:"));
        b.CloseComponent();
        RenderBreakpointButton(b, DashboardBreakpoint.Lg, "bp-lg", "Desktop");
        RenderBreakpointButton(b, DashboardBreakpoint.Md, "bp-md", "Tablet");
        RenderBreakpointButton(b, DashboardBreakpoint.Sm, "bp-sm", "Phone");
        b.CloseElement();

        // The canvas wraps the grid in a cascading scope context so widgets inside the grid can
        // read the scope and org kind.
        if (_items is not null)
        {
            b.OpenElement(12, "div");
            b.AddAttribute(13, "style", CanvasStyle());
            b.OpenComponent<CascadingValue<DashboardScopeContextValue>>(14);
            b.AddComponentParameter(15, "Value", _scopeCtx);
            b.AddComponentParameter(16, "ChildContent", new RenderFragment(RenderGrid));
            b.CloseComponent();
            b.CloseElement();
        }
    }

    private void RenderPalette(RenderTreeBuilder b)
    {
        b.OpenComponent<MudText>(0);
        b.AddComponentParameter(1, "Typo", Typo.subtitle1);
        b.AddComponentParameter(2, "Class", "mb-3");
        b.AddComponentParameter(3, "ChildContent", Text("Add widgets"));
        b.CloseComponent();

        // GroupBy keeps the catalog order, both of the categories (by first appearance) and of the
        // entries inside each one.
        foreach (var group in _catalog.GroupBy(e => e.Category))
        {
            b.OpenComponent<MudText>(4);
            b.AddComponentParameter(5, "Typo", Typo.caption);
            b.AddComponentParameter(6, "Class", "mud-text-secondary mb-1");
            b.AddComponentParameter(7, "ChildContent", Text(group.Key));
            b.CloseComponent();

            b.OpenElement(8, "div");
            b.AddAttribute(9, "class", "d-flex flex-wrap gap-2 mb-3");
            foreach (var entry in group)
            {
                // Each button's click handler closes over its own catalog entry.
                var captured = entry;
                b.OpenComponent<MudButton>(10);
                b.AddComponentParameter(11, "Variant", Variant.Outlined);
                b.AddComponentParameter(12, "Size", Size.Small);
                b.AddComponentParameter(13, "StartIcon", WidgetPresentation.Icon(captured.Type, captured.Config));
                b.AddComponentParameter(14, "data-testid", PaletteTestId(captured));
                b.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddWidget(captured)));
                b.AddComponentParameter(16, "ChildContent", Text(WidgetPresentation.Title(captured.Type, captured.Config, null)));
                b.CloseComponent();
            }
            b.CloseElement();
        }
    }

    private void RenderBreakpointButton(RenderTreeBuilder b, DashboardBreakpoint bp, string testId, string label)
    {
        b.OpenComponent<MudButton>(30);
        b.AddComponentParameter(31, "data-testid", testId);
        b.AddComponentParameter(32, "Size", Size.Small);
        // A filled button marks the breakpoint currently being edited; the others are outlined.
        b.AddComponentParameter(33, "Variant", _selectedBp == bp ? Variant.Filled : Variant.Outlined);
        b.AddComponentParameter(34, "Color", Color.Primary);
        b.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnBreakpointChanged(bp)));
        b.AddComponentParameter(36, "ChildContent", Text(label));
        b.CloseComponent();
    }

    private void RenderGrid(RenderTreeBuilder b)
    {
        b.OpenComponent<DashboardGrid>(0);
        // The null-forgiving cast holds because RenderGrid is only reached from the _items null
        // check in RenderContent.
        b.AddComponentParameter(1, "Items", (IReadOnlyList<DashboardItemDto>)_items!);
        b.AddComponentParameter(2, "Editable", true);
        b.AddComponentParameter(3, "Columns", DashboardBreakpoints.Columns(_selectedBp));
        b.AddComponentParameter(4, "OnLayoutChanged", EventCallback.Factory.Create<IReadOnlyList<DashboardItemDto>>(this, OnGridChanged));
        b.AddComponentParameter(5, "OnRemove", EventCallback.Factory.Create<string>(this, RemoveWidget));
        b.AddComponentParameter(6, "OnConfigure", EventCallback.Factory.Create<string>(this, ConfigureWidget));
        // Keying on _gridVersion rebuilds the grid whenever the version changes, instead of
        // updating the existing one.
        b.SetKey(_gridVersion);
        b.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // A provisional context with no org kind; it is rebuilt once the layouts have been read.
        _scopeCtx = DashboardScopeContextValue.From(Scope);
        _catalog = await Api.GetDashboardCatalogAsync(Scope);

        string? orgKind = null;
        DashboardBreakpoint[] bps = [DashboardBreakpoint.Lg, DashboardBreakpoint.Md, DashboardBreakpoint.Sm];
        foreach (var bp in bps)
        {
            var layout = await Api.GetDashboardLayoutAsync(Scope, DashboardBreakpoints.Key(bp));
            var items = layout?.Items ?? Array.Empty<DashboardItemDto>();
            // If the list comes back as a different object than the server's items, the breakpoint
            // is marked touched so the fixed layout gets saved. A missing layout also counts,
            // because layout?.Items is then null.
            var normalized = LayoutPlacer.NormalizeIfBroken(items, DashboardBreakpoints.Columns(bp));
            if (!ReferenceEquals(normalized, layout?.Items))
            {
                _touched.Add(bp);
            }

            _layouts[bp] = normalized.ToList();
            // The org kind comes from the first layout that has one, checked in the order Lg, Md,
            // Sm.
            orgKind ??= layout?.OrgKind;
        }

        _scopeCtx = DashboardScopeContextValue.From(Scope, orgKind);
        // _selectedBp starts at Lg, so the desktop list is shown first.
        _items = _layouts[_selectedBp];
    }

    protected override void OnParametersSet()
    {
        // Rebuilds the context from the current Scope while keeping the org kind already found.
        _scopeCtx = DashboardScopeContextValue.From(Scope, _scopeCtx.OrgKind);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // fireImmediately delivers the current breakpoint at once, so the phone check happens
            // right after the first render.
            await Viewport.SubscribeAsync(this, fireImmediately: true);
        }
    }

    public Task NotifyBrowserViewportChangeAsync(BrowserViewportEventArgs args)
    {
        // Only MudBlazor's Xs breakpoint counts as a phone; when the value has not changed,
        // nothing re-renders.
        var isPhone = args.Breakpoint == Breakpoint.Xs;
        if (isPhone == _isPhone)
        {
            return Task.CompletedTask;
        }

        _isPhone = isPhone;
        // InvokeAsync runs StateHasChanged through the component's dispatcher.
        return InvokeAsync(StateHasChanged);
    }

    private void OnBreakpointChanged(DashboardBreakpoint bp)
    {
        if (bp == _selectedBp)
        {
            return;
        }

        _selectedBp = bp;
        // Switching only re-points _items and rebuilds the grid; the list being left is already
        // stored in _layouts, so nothing is lost.
        _items = _layouts[bp];
        _gridVersion++;
        Logger.LogDebug("Dashboard.Editor.switch bp={Bp}", DashboardBreakpoints.Key(bp));
        StateHasChanged();
    }

    /// <summary>
    /// Previews the chosen device by limiting the canvas width: 420px for Sm, 820px for Md, and no
    /// limit for Lg.
    /// </summary>
    private string CanvasStyle() => _selectedBp switch
    {
        DashboardBreakpoint.Sm => "max-width:420px;margin:0 auto;",
        DashboardBreakpoint.Md => "max-width:820px;margin:0 auto;",
        _ => string.Empty,
    };

    private void AddWidget(WidgetCatalogEntryDto entry)
    {
        // Takes the first 9 characters of "w" plus 32 hex digits, giving "w" and 8 hex digits,
        // e.g. "w3f9a0c12".
        var id = $"w{Guid.NewGuid():N}"[..9];
        var cols = DashboardBreakpoints.Columns(_selectedBp);
        // The default width is clamped to the column count, e.g. DefaultW 6 on a 4-column
        // breakpoint gives 4. The height is used as is.
        var w = Math.Min(entry.DefaultW, cols);
        // Asks LayoutPlacer for a free spot among the existing items of this breakpoint only; the
        // other breakpoints are not changed.
        var (x, y) = LayoutPlacer.PlaceNext(_layouts[_selectedBp], w, entry.DefaultH, cols);
        var item = new DashboardItemDto(id, entry.Type, entry.Config, X: x, Y: y, W: w, H: entry.DefaultH);
        // A new list is built instead of appending in place, so _items and the grid receive a new
        // reference.
        _layouts[_selectedBp] = _layouts[_selectedBp].Append(item).ToList();
        _items = _layouts[_selectedBp];
        _touched.Add(_selectedBp);
        _gridVersion++;
        Logger.LogInformation("Dashboard.Editor.add type={Type} id={Id} bp={Bp}", entry.Type, id, DashboardBreakpoints.Key(_selectedBp));
        StateHasChanged();
    }

    private void RemoveWidget(string id)
    {
        // Drops every item with this id. An unknown id leaves the contents unchanged but still
        // marks the breakpoint touched.
        _layouts[_selectedBp] = _layouts[_selectedBp].Where(i => i.Id != id).ToList();
        _items = _layouts[_selectedBp];
        _touched.Add(_selectedBp);
        _gridVersion++;
        Logger.LogInformation("Dashboard.Editor.remove bp={Bp}", DashboardBreakpoints.Key(_selectedBp));
        StateHasChanged();
    }

    private async Task ConfigureWidget(string id)
    {
        var item = _layouts[_selectedBp].FirstOrDefault(i => i.Id == id);
        if (item is null)
        {
            return;
        }

        // The config fields come from the first catalog entry with the same Type. Widgets with no
        // entry or no fields open no dialog.
        var entry = _catalog.FirstOrDefault(e => e.Type == item.Type);
        if (entry?.ConfigFields is not { Count: > 0 } fields)
        {
            return; // nothing to configure for this widget
        }

        var dlgParams = new DialogParameters
        {
            { "Fields", fields },
            { "CurrentConfig", item.Config },
        };
        var dialog = await Dialogs.ShowAsync<WidgetConfigDialog>("Configure widget", dlgParams);
        var result = await dialog.Result;

        // Only a non-cancelled dialog whose data is a JsonElement replaces the config; any other
        // result is ignored.
        if (result is null || result.Canceled || result.Data is not JsonElement newConfig)
        {
            return;
        }

        // Replaces the config of the matching item, keeping its geometry, and rebuilds the list.
        _layouts[_selectedBp] = _layouts[_selectedBp]
            .Select(i => i.Id == id ? i with { Config = newConfig } : i)
            .ToList();
        _items = _layouts[_selectedBp];
        _touched.Add(_selectedBp);
        _gridVersion++;
        Logger.LogInformation("Dashboard.Editor.configure type={Type} id={Id}", item.Type, id);
        StateHasChanged();
    }

    private void OnGridChanged(IReadOnlyList<DashboardItemDto> items)
    {
        // ToDictionary throws if the grid reports two items with the same id.
        var geo = items.ToDictionary(i => i.Id);
        // Copies only X, Y, W and H from the grid. Items the grid omits keep their old geometry,
        // ids the grid adds are ignored, and type and config always come from the working list.
        _layouts[_selectedBp] = _layouts[_selectedBp]
            .Select(i => geo.TryGetValue(i.Id, out var g) ? i with { X = g.X, Y = g.Y, W = g.W, H = g.H } : i)
            .ToList();
        // No _gridVersion bump here, so the grid instance that raised the change is kept.
        _items = _layouts[_selectedBp];
        _touched.Add(_selectedBp);
        Logger.LogDebug("Dashboard.Editor.change bp={Bp} count={Count}", DashboardBreakpoints.Key(_selectedBp), _items.Count);
    }

    private async Task SaveAsync()
    {
        // Saves run one after another in HashSet order. If a save throws, the remaining
        // breakpoints are skipped and no navigation happens.
        foreach (var bp in _touched)
        {
            await Api.SaveDashboardLayoutAsync(Scope, _layouts[bp], DashboardBreakpoints.Key(bp));
            Logger.LogInformation("Dashboard.Editor.save bp={Bp} count={Count}", DashboardBreakpoints.Key(bp), _layouts[bp].Count);
        }

        // _touched is not cleared, because the page is left right after saving.
        Nav.NavigateTo(ReturnUrl, forceLoad: false);
    }

    /// <summary>
    /// Unsaved working copies are dropped simply by leaving the page; nothing is sent to the API.
    /// </summary>
    private void Discard()
    {
        Logger.LogInformation("Dashboard.Editor.discard");
        Nav.NavigateTo(ReturnUrl, forceLoad: false);
    }

    private async Task ResetAsync()
    {
        // Resets on the server first, then reloads all three breakpoints. These reloaded lists are
        // not normalized, and a missing layout becomes an empty list.
        await Api.ResetDashboardLayoutAsync(Scope);
        foreach (var bp in new[] { DashboardBreakpoint.Lg, DashboardBreakpoint.Md, DashboardBreakpoint.Sm })
        {
            var layout = await Api.GetDashboardLayoutAsync(Scope, DashboardBreakpoints.Key(bp));
            _layouts[bp] = layout?.Items.ToList() ?? [];
        }

        // After a reset the server copy is current, so nothing is left to save.
        _touched.Clear();
        _items = _layouts[_selectedBp];
        _gridVersion++;
        Logger.LogInformation("Dashboard.Editor.reset");
        StateHasChanged();
    }

    /// <summary>
    /// Unsubscribes from the viewport service that OnAfterRenderAsync subscribed to.
    /// </summary>
    public async ValueTask DisposeAsync() => await Viewport.UnsubscribeAsync(this);

    /// <summary>
    /// Builds a test id from the widget type plus a "series" config value, or a "key" value when
    /// there is no series. For example, type "chart" with {"series":"cpu"} gives
    /// "palette-chart-cpu". GetString throws if that property is neither a string nor null.
    /// </summary>
    private static string PaletteTestId(WidgetCatalogEntryDto entry)
    {
        if (entry.Config is { } cfg)
        {
            if (cfg.TryGetProperty("series", out var sp))
            {
                return "palette-" + entry.Type + "-" + sp.GetString();
            }

            if (cfg.TryGetProperty("key", out var kp))
            {
                return "palette-" + entry.Type + "-" + kp.GetString();
            }
        }

        return "palette-" + entry.Type;
    }
}
