/*
 * Renders a visual site editor around a BuilderCanvas child component. On initialisation it loads
 * the editor DTO through the API client. While that load runs it shows a progress bar, and if no
 * DTO arrives it shows an error alert. Once loaded, it draws an undo/redo toolbar and a
 * three-column grid. The side columns need the captured canvas reference, which exists only after
 * the first layout pass. So OnAfterRender subscribes to the canvas's HostStateChanged event and
 * forces another render, and later canvas events re-render the shell the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site.Builder;

/// <summary>
/// Visual page builder for a MicroSite. The shell owns the editor DTO and the
/// left/right chrome: the page tree + widget palette on the left, the interactive canvas in
/// the middle, and the inspector (properties / theme panels) on the right.
/// </summary>
public class SiteBuilder : ComponentBase, IDisposable
{
    [Parameter, EditorRequired] public Guid WebsiteId { get; set; }
    [Parameter] public OrganizationKind OrgKind { get; set; }
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;
    [Inject] private ILogger<SiteBuilder> Logger { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Null after loading means the load failed, either through a caught HttpRequestException or
    /// because the API returned null; either way the error alert is shown instead of the layout.
    /// </summary>
    private SiteEditorDto? _editor;
    /// <summary>
    /// Set only by the reference capture in RenderLayout, so it is null during the first layout
    /// pass, and both side columns render nothing until it is assigned.
    /// </summary>
    private BuilderCanvas? _canvas;
    /// <summary>
    /// Any value other than "theme" shows the inspector, so an unexpected toggle value falls back
    /// to the inspector panel.
    /// </summary>
    private string _sidePanel = "inspector"; // "inspector" | "theme"
    /// <summary>
    /// Starts true so the render that happens before LoadAsync finishes shows the progress bar
    /// rather than the error alert.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// OnAfterRender runs after every render, so this flag keeps the HostStateChanged handler from
    /// being attached more than once.
    /// </summary>
    private bool _subscribedToCanvas;

    /// <summary>
    /// Uses the selected block if there is one, otherwise the lowest-Order block on the active
    /// page, otherwise null. For example, with no selection and active-page blocks of Order 2 and
    /// 1, the Order 1 block's Id is used.
    /// </summary>
    private Guid? TargetBlockId =>
        _canvas?.Selection?.BlockId
        ?? _editor?.Pages.FirstOrDefault(p => p.Id == _canvas?.ActivePageId)?
            .Blocks.OrderBy(b => b.Order).FirstOrDefault()?.Id;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed constants per source position, and Blazor's diffing relies on
        // them staying stable between renders.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "site-builder");
        builder.AddAttribute(2, "style", "height:80vh;min-height:600px");
        builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDownAsync));
        // A tabindex of -1 lets the div take focus without joining the tab order, so the keydown
        // handler can fire from it or from its children.
        builder.AddAttribute(4, "tabindex", "-1");

        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(5);
            builder.AddComponentParameter(6, "Indeterminate", true);
            builder.AddComponentParameter(7, "Color", Color.Primary);
            builder.CloseComponent();
        }
        else if (_editor is null)
        {
            builder.OpenComponent<MudAlert>(8);
            builder.AddComponentParameter(9, "Severity", Severity.Error);
            builder.AddComponentParameter(10, "data-testid", "site-builder-load-error");
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(alert =>
                alert.AddContent(12, L["BuilderLoadError"].Value)));
            builder.CloseComponent();
        }
        else
        {
            // Passes the DTO on as a non-null local, so the layout methods and their nested
            // fragments do not re-read the nullable field.
            var editor = _editor;
            RenderToolbar(builder);
            RenderLayout(builder, editor);
        }

        builder.CloseElement();
    }

    private void RenderToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "d-flex align-center gap-2 mb-2");

        builder.OpenComponent<MudIconButton>(15);
        builder.AddComponentParameter(16, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12.5 8c-2.65 0-5.05.99-6.9 2.6L2 7v9h9l-3.62-3.62c1.39-1.16 3.16-1.88 5.12-1.88 3.54 0 6.55 2.31 7.6 5.5l2.37-.78C21.08 11.03 17.15 8 12.5 8z\"/>");
        // The `!= true` test also disables the button while the canvas is null, which is why the
        // click handler can dereference _canvas with `!`.
        builder.AddComponentParameter(17, "Disabled", _canvas?.CanUndo != true);
        builder.AddComponentParameter(18, "aria-label", L["Undo"]);
        builder.AddComponentParameter(19, "data-testid", "builder-undo");
        builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _canvas!.UndoAsync()));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(22);
        builder.AddComponentParameter(23, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M18.4 10.6C16.55 8.99 14.15 8 11.5 8c-4.65 0-8.58 3.03-9.96 7.22L3.9 16c1.05-3.19 4.05-5.5 7.6-5.5 1.95 0 3.73.72 5.12 1.88L13 16h9V7l-3.6 3.6z\"/>");
        builder.AddComponentParameter(24, "Disabled", _canvas?.CanRedo != true);
        builder.AddComponentParameter(25, "aria-label", L["Redo"]);
        builder.AddComponentParameter(26, "data-testid", "builder-redo");
        builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _canvas!.RedoAsync()));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderLayout(RenderTreeBuilder builder, SiteEditorDto editor)
    {
        builder.OpenComponent<MudGrid>(28);
        builder.AddComponentParameter(29, "Spacing", 2);
        builder.AddComponentParameter(30, "Class", "flex-grow-1");
        builder.AddComponentParameter(31, "Style", "height:calc(100% - 44px)");
        builder.AddComponentParameter(32, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(33);
            grid.AddComponentParameter(34, "xs", 12);
            grid.AddComponentParameter(35, "md", 3);
            grid.AddComponentParameter(36, "Class", "d-flex flex-column x-builder-side");
            grid.AddComponentParameter(37, "Style", "height:100%;overflow-y:auto");
            grid.AddComponentParameter(38, "ChildContent", (RenderFragment)(left => RenderLeftColumn(left, editor)));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(55);
            grid.AddComponentParameter(56, "xs", 12);
            grid.AddComponentParameter(57, "md", 6);
            grid.AddComponentParameter(58, "Style", "height:100%");
            grid.AddComponentParameter(59, "ChildContent", (RenderFragment)(middle =>
            {
                middle.OpenComponent<BuilderCanvas>(60);
                middle.AddComponentParameter(61, "WebsiteId", editor.WebsiteId);
                middle.AddComponentParameter(62, "Slug", editor.Slug);
                middle.AddComponentParameter(63, "Pages", editor.Pages);
                // Assigning the reference does not trigger a render of this component, which is
                // why OnAfterRender forces one.
                middle.AddComponentReferenceCapture(64, value => _canvas = (BuilderCanvas)value);
                middle.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(66);
            grid.AddComponentParameter(67, "xs", 12);
            grid.AddComponentParameter(68, "md", 3);
            grid.AddComponentParameter(69, "Class", "x-builder-side");
            grid.AddComponentParameter(70, "Style", "height:100%;overflow-y:auto");
            grid.AddComponentParameter(71, "ChildContent", (RenderFragment)(right => RenderRightColumn(right, editor)));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderLeftColumn(RenderTreeBuilder builder, SiteEditorDto editor)
    {
        // On the first layout pass the canvas is not yet captured, so this column stays empty
        // until the re-render forced in OnAfterRender.
        if (_canvas is null) return;

        builder.OpenComponent<PageTree>(39);
        builder.AddComponentParameter(40, "Pages", editor.Pages);
        builder.AddComponentParameter(41, "ActivePageId", _canvas.ActivePageId);
        // The canvas itself is the edit host, so the page tree, the palette and the inspector all
        // apply edits through the same canvas instance.
        builder.AddComponentParameter(42, "Host", (IBuilderEditHost)_canvas);
        builder.AddComponentParameter(43, "OnNavigate", EventCallback.Factory.Create<Guid>(this, NavigateAsync));
        // The tuple carries the page id and the block ids in their new order, and ReorderAsync
        // receives it.
        builder.AddComponentParameter(44, "OnReorder", EventCallback.Factory.Create<(Guid, IReadOnlyList<Guid>)>(this, ReorderAsync));
        builder.CloseComponent();

        builder.OpenComponent<MudDivider>(46);
        builder.AddComponentParameter(47, "Class", "my-2");
        builder.CloseComponent();

        builder.OpenComponent<WidgetPalette>(49);
        builder.AddComponentParameter(50, "Host", (IBuilderEditHost)_canvas);
        builder.AddComponentParameter(51, "TargetBlockId", TargetBlockId);
        // Row and column targets come straight from the canvas selection and are null when nothing
        // is selected.
        builder.AddComponentParameter(52, "TargetRowId", _canvas.Selection?.RowId);
        builder.AddComponentParameter(53, "TargetColId", _canvas.Selection?.ColId);
        builder.CloseComponent();
    }

    private void RenderRightColumn(RenderTreeBuilder builder, SiteEditorDto editor)
    {
        if (_canvas is null) return;

        builder.OpenComponent<MudToggleGroup<string>>(72);
        builder.AddComponentParameter(73, "Color", Color.Primary);
        builder.AddComponentParameter(74, "Size", Size.Small);
        builder.AddComponentParameter(75, "CheckMark", true);
        builder.AddComponentParameter(76, "FixedContent", true);
        builder.AddComponentParameter(77, "Class", "mb-2");
        builder.AddComponentParameter(78, "data-testid", "builder-side-panel-switch");
        builder.AddComponentParameter(79, "Value", _sidePanel);
        // An EventCallback created with this component as receiver re-renders it after the
        // handler, so the panel below switches without an explicit StateHasChanged.
        builder.AddComponentParameter(80, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _sidePanel = value));
        builder.AddComponentParameter(81, "ChildContent", (RenderFragment)(items =>
        {
            items.OpenComponent<MudToggleItem<string>>(82);
            items.AddComponentParameter(83, "Value", "inspector");
            items.AddComponentParameter(84, "Text", L["InspectorTab"].Value);
            items.CloseComponent();

            items.OpenComponent<MudToggleItem<string>>(86);
            items.AddComponentParameter(87, "Value", "theme");
            items.AddComponentParameter(88, "Text", L["ThemeTabBuilder"].Value);
            items.CloseComponent();
        }));
        builder.CloseComponent();

        if (_sidePanel == "theme")
        {
            builder.OpenComponent<BuilderThemePanel>(89);
            builder.AddComponentParameter(90, "WebsiteId", editor.WebsiteId);
            builder.AddComponentParameter(91, "OrgKind", OrgKind);
            // The `!` is sound here because this column returns early while the canvas is null.
            builder.AddComponentParameter(92, "OnPreview", EventCallback.Factory.Create<string>(this, css => _canvas!.PreviewThemeAsync(css)));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<BuilderInspector>(93);
            builder.AddComponentParameter(94, "Host", (IBuilderEditHost)_canvas);
            builder.AddComponentParameter(95, "WebsiteId", editor.WebsiteId);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Blazor renders once while the awaited load is pending and again when it completes, which
    /// gives the loading, then loaded or error, sequence.
    /// </summary>
    protected override async Task OnInitializedAsync() => await LoadAsync();

    // The canvas arrives via @ref *during* render, after this component has already
    // laid out — so subscribe on the first post-render pass that finds it.
    protected override void OnAfterRender(bool firstRender)
    {
        // The flag is set before subscribing, and a null canvas simply defers the attempt to a
        // later render.
        if (_subscribedToCanvas || _canvas is null) return;
        _subscribedToCanvas = true;
        _canvas.HostStateChanged += HandleCanvasStateChanged;
        // Forces the render that fills in the side columns left empty while the canvas reference
        // was missing.
        StateHasChanged();
    }

    /// <summary>
    /// InvokeAsync runs StateHasChanged on the renderer's synchronization context, in case the
    /// canvas raises the event from another context; the returned task is discarded.
    /// </summary>
    private void HandleCanvasStateChanged() => _ = InvokeAsync(StateHasChanged);

    private async Task LoadAsync()
    {
        _loading = true;
        // Only HttpRequestException is caught. Any other exception propagates out of
        // OnInitializedAsync, but the finally block still clears _loading.
        try { _editor = await Api.GetSiteEditorAsync(WebsiteId); }
        catch (HttpRequestException ex)
        {
            Logger.LogWarning(ex, "SiteBuilder: failed to load editor DTO for website {WebsiteId}", WebsiteId);
            _editor = null;
        }
        finally { _loading = false; }
    }

    /// <summary>
    /// Does nothing while the canvas is not yet captured.
    /// </summary>
    private Task NavigateAsync(Guid pageId) => _canvas?.NavigateToPageAsync(pageId) ?? Task.CompletedTask;

    private async Task ReorderAsync((Guid PageId, IReadOnlyList<Guid> OrderedIds) request)
    {
        // Does nothing when the editor failed to load, since there is no website id to send.
        if (_editor is null) return;
        try
        {
            // After a reorder the DTO is fetched again so the tree shows the server's order. A
            // null reload keeps the previous DTO, and an exception in either call produces the
            // failure snackbar instead of the success one.
            await Api.ReorderSiteBlocksAsync(_editor.WebsiteId, request.PageId, request.OrderedIds);
            _editor = await Api.GetSiteEditorAsync(_editor.WebsiteId) ?? _editor;
            Snackbar.Add(L["SectionsReordered"], Severity.Success);
        }
        catch
        {
            Snackbar.Add(L["BuilderReorderFailed"], Severity.Error);
        }
    }

    // The keyboard shortcuts are scoped to the builder's root element.
    private Task OnKeyDownAsync(KeyboardEventArgs e)
    {
        // Only Ctrl combinations are handled. The key is lowercased because Shift changes the
        // reported key from "z" to "Z".
        if (_canvas is null || !e.CtrlKey) return Task.CompletedTask;
        // Arms are tested in order: Ctrl+Z without Shift undoes, while Ctrl+Y and Ctrl+Shift+Z
        // both redo.
        return e.Key.ToLowerInvariant() switch
        {
            "z" when !e.ShiftKey => _canvas.UndoAsync(),
            "y" => _canvas.RedoAsync(),
            "z" when e.ShiftKey => _canvas.RedoAsync(),
            _ => Task.CompletedTask,
        };
    }

    void IDisposable.Dispose()
    {
        // If the canvas was never captured, no handler was attached, so there is nothing to
        // remove.
        if (_canvas is not null) _canvas.HostStateChanged -= HandleCanvasStateChanged;
    }
}
