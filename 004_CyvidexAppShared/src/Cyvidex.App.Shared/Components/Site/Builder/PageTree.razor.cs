/*
 * Renders a nested, clickable outline of the draft site for the page builder. The outline has
 * pages, then the active page's sections, then each section's layout rows, columns and elements.
 * The component holds no content of its own. Every click either raises one of its callbacks or
 * calls a method on the host object. The host owns the selection, the layouts and all edits, and
 * it re-renders the tree with fresh parameters. A private busy flag is shared by reordering,
 * duplicating and confirmed deleting. It turns away further clicks while one of those awaited
 * operations is still running.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Content;
using Cyvidex.Sites.Layout;
using Cyvidex.Sites.Widgets;

namespace Cyvidex.App.Shared.Components.Site.Builder;

/// <summary>
/// The builder's structure panel: the draft page tree with selection,
/// section reordering, and duplicate and delete per node. Presentational;
/// the host owns every mutation and re-renders.
/// </summary>
public class PageTree : ComponentBase
{
    /// <summary>
    /// These are SVG markup strings passed as the Icon or StartIcon parameter of the MudBlazor
    /// buttons and icons below; the grid one also appears as the section badge.
    /// </summary>
    private const string GridIcon = "<g fill-rule=\"evenodd\"><path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 3v8h8V3H3zm6 6H5V5h4v4zm-6 4v8h8v-8H3zm6 6H5v-4h4v4zm4-16v8h8V3h-8zm6 6h-4V5h4v4zm-6 4v8h8v-8h-8zm6 6h-4v-4h4v4z\"/></g>";
    private const string MoveUpIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7.41 15.41 12 10.83l4.59 4.58L18 14l-6-6-6 6z\"/>";
    private const string MoveDownIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7.41 8.59 12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z\"/>";
    private const string RowIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\" x=\"0\" y=\"0\"/></g><g><g><path d=\"M19,13H5c-1.1,0-2,0.9-2,2v4c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2v-4C21,13.9,20.1,13,19,13z\"/><path d=\"M19,3H5C3.9,3,3,3.9,3,5v4c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z\"/></g></g>";
    private const string ColumnIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M14.67,5v14H9.33V5H14.67z M15.67,19H21V5h-5.33V19z M8.33,19V5H3v14H8.33z\"/></g>";
    private const string ElementIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M13 13v8h8v-8h-8zM3 21h8v-8H3v8zM3 3v8h8V3H3zm13.66-1.31L11 7.34 16.66 13l5.66-5.66-5.66-5.65z\"/>";
    private const string DuplicateIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm3 4H8c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";

    /// <summary>
    /// Pages are listed in ascending Order, not in the order given, so the host may pass them in
    /// any sequence.
    /// </summary>
    [Parameter, EditorRequired]
    public IReadOnlyList<EditorPageDto> Pages { get; set; } = [];

    /// <summary>
    /// Only the page whose Id equals this value shows its sections. When it is null, no page
    /// matches and every page shows as a collapsed button.
    /// </summary>
    [Parameter, EditorRequired]
    public Guid? ActivePageId { get; set; }

    /// <summary>
    /// The host supplies the current Selection and the Layouts dictionary keyed by section (block)
    /// id. It also performs select, duplicate and delete, so every structural change goes through
    /// it.
    /// </summary>
    [Parameter, EditorRequired]
    public IBuilderEditHost Host { get; set; } = null!;

    /// <summary>
    /// Raised with the clicked page's Id; this component does not change ActivePageId itself.
    /// </summary>
    [Parameter, EditorRequired]
    public EventCallback<Guid> OnNavigate { get; set; }

    /// <summary>
    /// Raised with the page Id and that page's complete list of block ids in their new order, not
    /// just the two ids that moved.
    /// </summary>
    [Parameter, EditorRequired]
    public EventCallback<(Guid PageId, IReadOnlyList<Guid> OrderedBlockIds)> OnReorder { get; set; }

    /// <summary>
    /// Builds the tree by hand with RenderTreeBuilder. Each sequence number is a fixed constant for
    /// its call site and is reused on every loop pass. Blazor's diff uses these numbers to match
    /// output to source positions, so they must not be generated at run time.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // This outer div carries the test id that anchors all the other data-testid values used in
        // tests.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "page-tree");

        foreach (var page in Pages.OrderBy(p => p.Order))
        {
            // A Guid compared with a nullable Guid is false when ActivePageId is null, so nothing
            // expands in that case.
            var isActive = page.Id == ActivePageId;

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "mb-2");
            builder.AddAttribute(4, "data-testid", "page-tree-page");

            builder.OpenComponent<MudButton>(5);
            builder.AddComponentParameter(6, "FullWidth", true);
            builder.AddComponentParameter(7, "Variant", isActive ? Variant.Filled : Variant.Text);
            builder.AddComponentParameter(8, "Color", Color.Primary);
            builder.AddComponentParameter(9, "Class", "justify-start x-page-tree-label");
            builder.AddComponentParameter(10, "data-testid", "page-tree-page-select");
            // The full title is passed as a plain title attribute, giving a hover hint when the
            // label text is shortened.
            builder.AddComponentParameter(11, "title", page.Title);
            builder.AddComponentParameter(12, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OnNavigate.InvokeAsync(page.Id)));
            // The button text comes from SitePageLabel using the site-editor localizer, rather
            // than from the raw title.
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(content =>
                content.AddContent(14, SitePageLabel.For(L, page))));
            builder.CloseComponent();

            // Only the active page renders its sections, rows, columns and elements. Every other
            // page stays a single button.
            if (isActive)
            {
                // The block list is sorted once and turned into a list. The index used to disable
                // the move buttons and the list passed to MoveBlockAsync then describe the same
                // order.
                var ordered = page.Blocks.OrderBy(b => b.Order).ToList();

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "ml-4 mt-1");

                for (var i = 0; i < ordered.Count; i++)
                {
                    var block = ordered[i];
                    // The loop counter is copied into a new local for each pass. A for loop shares
                    // one counter across passes, so lambdas capturing i directly would all see its
                    // final value.
                    var index = i;
                    // A section counts as selected only when the selection points at the block
                    // itself, with no row. Selecting a row, column or element inside it leaves the
                    // section button unhighlighted. A null Selection fails the pattern, so nothing
                    // is highlighted.
                    var blockSelected = Host.Selection is { RowId: null } selection
                        && selection.BlockId == block.Id;
                    // The grid badge needs both a layout entry for this block and that layout's
                    // Mode set to Grid. A block with no entry gets no badge.
                    var isGrid = Host.Layouts.TryGetValue(block.Id, out var gridLayout)
                        && gridLayout.Mode == LayoutMode.Grid;

                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "d-flex align-center");
                    builder.AddAttribute(19, "data-testid", "page-tree-block-row");

                    builder.OpenComponent<MudButton>(20);
                    builder.AddComponentParameter(21, "FullWidth", true);
                    builder.AddComponentParameter(22, "Variant", blockSelected ? Variant.Filled : Variant.Text);
                    builder.AddComponentParameter(23, "Size", Size.Small);
                    builder.AddComponentParameter(24, "Class", "justify-start flex-grow-1");
                    builder.AddComponentParameter(25, "data-testid", "page-tree-block-select");
                    // Selecting a section sends an address with only the block id set. The row,
                    // column and element parts are null, which is the shape the check above
                    // recognises.
                    builder.AddComponentParameter(26, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this,
                            () => Host.SelectAsync(new NodeAddress(block.Id, null, null, null))));
                    // The block type is turned into localized text by BlockLabel; unknown types
                    // show their raw key.
                    builder.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
                        content.AddContent(28, BlockLabel(block.Type))));
                    builder.CloseComponent();

                    // The badge is a MudIcon inside a MudTooltip, so the localized explanation
                    // appears on hover only.
                    if (isGrid)
                    {
                        builder.OpenComponent<MudTooltip>(29);
                        builder.AddComponentParameter(30, "Text", (string)L["PageTreeGridModeBadge"]);
                        builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudIcon>(32);
                            content.AddComponentParameter(33, "Icon", GridIcon);
                            content.AddComponentParameter(34, "Size", Size.Small);
                            content.AddComponentParameter(35, "Color", Color.Primary);
                            content.AddComponentParameter(36, "Class", "mr-1");
                            content.AddComponentParameter(37, "data-testid", "page-tree-grid-badge");
                            content.CloseComponent();
                        }));
                        builder.CloseComponent();
                    }

                    builder.OpenComponent<MudIconButton>(38);
                    builder.AddComponentParameter(39, "Icon", MoveUpIcon);
                    builder.AddComponentParameter(40, "Size", Size.Small);
                    // Move up is disabled on the first section, and move down is disabled on the
                    // last one below. The bounds check in MoveBlockAsync repeats this rule for any
                    // click that gets through.
                    builder.AddComponentParameter(41, "Disabled", index == 0);
                    builder.AddComponentParameter(42, "aria-label", (string)L["MoveSectionUp"]);
                    builder.AddComponentParameter(43, "data-testid", "page-tree-block-move-up");
                    builder.AddComponentParameter(44, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this,
                            () => MoveBlockAsync(page, ordered, index, -1)));
                    builder.CloseComponent();
                    // A plain space goes between the icon buttons so they do not touch in the flex
                    // row.
                    builder.AddMarkupContent(45, " ");

                    builder.OpenComponent<MudIconButton>(46);
                    builder.AddComponentParameter(47, "Icon", MoveDownIcon);
                    builder.AddComponentParameter(48, "Size", Size.Small);
                    builder.AddComponentParameter(49, "Disabled", index == ordered.Count - 1);
                    builder.AddComponentParameter(50, "aria-label", (string)L["MoveSectionDown"]);
                    builder.AddComponentParameter(51, "data-testid", "page-tree-block-move-down");
                    builder.AddComponentParameter(52, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this,
                            () => MoveBlockAsync(page, ordered, index, 1)));
                    builder.CloseComponent();

                    builder.CloseElement();

                    // Rows are shown for any block with a layout entry, whether or not its mode is
                    // Grid. A block without an entry shows no rows at all.
                    if (Host.Layouts.TryGetValue(block.Id, out var layout))
                    {
                        builder.OpenElement(53, "div");
                        builder.AddAttribute(54, "class", "ml-4");

                        foreach (var row in layout.Rows)
                        {
                            // Each level adds one more id to the address: row here, then column,
                            // then element. Selection is compared with == against the address
                            // built for that exact level.
                            var rowAddress = new NodeAddress(block.Id, row.Id, null, null);
                            var rowSelected = Host.Selection == rowAddress;

                            builder.OpenElement(55, "div");
                            builder.AddAttribute(56, "class", "d-flex align-center");
                            builder.AddAttribute(57, "data-testid", "page-tree-row-row");

                            builder.OpenComponent<MudButton>(58);
                            builder.AddComponentParameter(59, "FullWidth", true);
                            builder.AddComponentParameter(60, "Variant", rowSelected ? Variant.Filled : Variant.Text);
                            builder.AddComponentParameter(61, "Size", Size.Small);
                            builder.AddComponentParameter(62, "Class", "justify-start flex-grow-1");
                            builder.AddComponentParameter(63, "StartIcon", RowIcon);
                            builder.AddComponentParameter(64, "data-testid", "page-tree-row-select");
                            builder.AddComponentParameter(65, "OnClick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, () => Host.SelectAsync(rowAddress)));
                            builder.AddAttribute(66, "ChildContent", (RenderFragment)(content =>
                                content.AddContent(67, (string)L["TreeRow"])));
                            builder.CloseComponent();
                            builder.AddMarkupContent(68, " ");

                            builder.OpenComponent<MudIconButton>(69);
                            builder.AddComponentParameter(70, "Icon", DuplicateIcon);
                            builder.AddComponentParameter(71, "Size", Size.Small);
                            builder.AddComponentParameter(72, "aria-label", (string)L["DuplicateNode"]);
                            builder.AddComponentParameter(73, "data-testid", "page-tree-row-duplicate");
                            builder.AddComponentParameter(74, "OnClick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, () => DuplicateAsync(rowAddress)));
                            builder.CloseComponent();
                            builder.AddMarkupContent(75, " ");

                            // Row deletion goes through DeleteRowAsync, which asks for
                            // confirmation first; duplication goes straight to the host.
                            builder.OpenComponent<MudIconButton>(76);
                            builder.AddComponentParameter(77, "Icon", DeleteIcon);
                            builder.AddComponentParameter(78, "Size", Size.Small);
                            builder.AddComponentParameter(79, "aria-label", (string)L["DeleteNode"]);
                            builder.AddComponentParameter(80, "data-testid", "page-tree-row-delete");
                            builder.AddComponentParameter(81, "OnClick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteRowAsync(rowAddress)));
                            builder.CloseComponent();

                            builder.CloseElement();

                            builder.OpenElement(82, "div");
                            builder.AddAttribute(83, "class", "ml-4");

                            foreach (var col in row.Columns)
                            {
                                var colAddress = new NodeAddress(block.Id, row.Id, col.Id, null);
                                var colSelected = Host.Selection == colAddress;

                                builder.OpenElement(84, "div");
                                builder.AddAttribute(85, "class", "d-flex align-center");
                                builder.AddAttribute(86, "data-testid", "page-tree-column-row");

                                builder.OpenComponent<MudButton>(87);
                                builder.AddComponentParameter(88, "FullWidth", true);
                                builder.AddComponentParameter(89, "Variant", colSelected ? Variant.Filled : Variant.Text);
                                builder.AddComponentParameter(90, "Size", Size.Small);
                                builder.AddComponentParameter(91, "Class", "justify-start flex-grow-1");
                                builder.AddComponentParameter(92, "StartIcon", ColumnIcon);
                                builder.AddComponentParameter(93, "data-testid", "page-tree-column-select");
                                builder.AddComponentParameter(94, "OnClick",
                                    EventCallback.Factory.Create<MouseEventArgs>(this, () => Host.SelectAsync(colAddress)));
                                // The column label adds its span out of twelve. For example, Span
                                // 6 shows the localized column word followed by "(6/12)".
                                builder.AddAttribute(95, "ChildContent", (RenderFragment)(content =>
                                    content.AddContent(96, $"{(string)L["TreeColumn"]} ({col.Span}/12)")));
                                builder.CloseComponent();
                                builder.AddMarkupContent(97, " ");

                                builder.OpenComponent<MudIconButton>(98);
                                builder.AddComponentParameter(99, "Icon", DuplicateIcon);
                                builder.AddComponentParameter(100, "Size", Size.Small);
                                builder.AddComponentParameter(101, "aria-label", (string)L["DuplicateNode"]);
                                builder.AddComponentParameter(102, "data-testid", "page-tree-column-duplicate");
                                builder.AddComponentParameter(103, "OnClick",
                                    EventCallback.Factory.Create<MouseEventArgs>(this, () => DuplicateAsync(colAddress)));
                                builder.CloseComponent();
                                builder.AddMarkupContent(104, " ");

                                builder.OpenComponent<MudIconButton>(105);
                                builder.AddComponentParameter(106, "Icon", DeleteIcon);
                                builder.AddComponentParameter(107, "Size", Size.Small);
                                builder.AddComponentParameter(108, "aria-label", (string)L["DeleteNode"]);
                                builder.AddComponentParameter(109, "data-testid", "page-tree-column-delete");
                                builder.AddComponentParameter(110, "OnClick",
                                    EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteColumnAsync(colAddress)));
                                builder.CloseComponent();

                                builder.CloseElement();

                                builder.OpenElement(111, "div");
                                builder.AddAttribute(112, "class", "ml-4");

                                foreach (var element in col.Elements)
                                {
                                    // This address has all four parts set, so it names a single
                                    // element inside its block, row and column.
                                    var address = new NodeAddress(block.Id, row.Id, col.Id, element.Id);
                                    var elementSelected = Host.Selection == address;

                                    builder.OpenElement(113, "div");
                                    builder.AddAttribute(114, "class", "d-flex align-center");
                                    builder.AddAttribute(115, "data-testid", "page-tree-element-row");

                                    builder.OpenComponent<MudButton>(116);
                                    builder.AddComponentParameter(117, "FullWidth", true);
                                    builder.AddComponentParameter(118, "Variant", elementSelected ? Variant.Filled : Variant.Text);
                                    builder.AddComponentParameter(119, "Size", Size.Small);
                                    builder.AddComponentParameter(120, "Class", "justify-start flex-grow-1");
                                    builder.AddComponentParameter(121, "StartIcon", ElementIcon);
                                    builder.AddComponentParameter(122, "data-testid", "page-tree-element-select");
                                    builder.AddComponentParameter(123, "OnClick",
                                        EventCallback.Factory.Create<MouseEventArgs>(this, () => Host.SelectAsync(address)));
                                    // Elements are labelled through WidgetLabel, which looks the
                                    // widget key up in the widget catalog.
                                    builder.AddAttribute(124, "ChildContent", (RenderFragment)(content =>
                                        content.AddContent(125, WidgetLabel(element.Widget))));
                                    builder.CloseComponent();
                                    builder.AddMarkupContent(126, " ");

                                    builder.OpenComponent<MudIconButton>(127);
                                    builder.AddComponentParameter(128, "Icon", DuplicateIcon);
                                    builder.AddComponentParameter(129, "Size", Size.Small);
                                    builder.AddComponentParameter(130, "aria-label", (string)L["DuplicateNode"]);
                                    builder.AddComponentParameter(131, "data-testid", "page-tree-element-duplicate");
                                    builder.AddComponentParameter(132, "OnClick",
                                        EventCallback.Factory.Create<MouseEventArgs>(this, () => DuplicateAsync(address)));
                                    builder.CloseComponent();
                                    builder.AddMarkupContent(133, " ");

                                    builder.OpenComponent<MudIconButton>(134);
                                    builder.AddComponentParameter(135, "Icon", DeleteIcon);
                                    builder.AddComponentParameter(136, "Size", Size.Small);
                                    builder.AddComponentParameter(137, "aria-label", (string)L["DeleteNode"]);
                                    builder.AddComponentParameter(138, "data-testid", "page-tree-element-delete");
                                    // Element deletion calls the host directly. It has no
                                    // confirmation dialog and does not check or set the busy flag,
                                    // unlike row and column deletion.
                                    builder.AddComponentParameter(139, "OnClick",
                                        EventCallback.Factory.Create<MouseEventArgs>(this, () => Host.DeleteNodeAsync(address)));
                                    builder.CloseComponent();

                                    builder.CloseElement();
                                }

                                builder.CloseElement();
                            }

                            builder.CloseElement();
                        }

                        builder.CloseElement();
                    }
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Swaps one block with its neighbour and reports the whole new order; delta is -1 for up and 1
    /// for down. For example, with ids [A, B, C], index 1 and delta -1, the target is 0. The list
    /// becomes [B, A, C] and is sent with the page id.
    /// </summary>
    private async Task MoveBlockAsync(EditorPageDto page,
        List<EditorBlockDto> ordered, int index, int delta)
    {
        // A click that arrives while another operation is awaiting is dropped silently, not
        // queued.
        if (_busy)
            return;

        var target = index + delta;
        // A target outside the list ends the call without doing anything, so a first-up or
        // last-down click that slips past a disabled button changes nothing.
        if (target < 0 || target >= ordered.Count)
            return;

        // The ids are copied into a new list so the swap does not touch the rendered list. Order
        // only changes once the host applies the reorder and re-renders.
        var ids = ordered.Select(b => b.Id).ToList();
        (ids[index], ids[target]) = (ids[target], ids[index]);

        // The flag is set before the await and cleared in finally. An exception from the callback
        // therefore still frees the tree for later clicks.
        _busy = true;
        try
        {
            await OnReorder.InvokeAsync((page.Id, ids));
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Duplication is fully delegated to the host by address. The same method serves rows, columns
    /// and elements, and the busy flag guards all of them.
    /// </summary>
    private async Task DuplicateAsync(NodeAddress address)
    {
        if (_busy)
            return;

        _busy = true;
        try
        {
            await Host.DuplicateNodeAsync(address);
        }
        finally
        {
            _busy = false;
        }
    }

    /// <summary>
    /// Each localized string is converted to a plain string for the confirmation dialog. Rows and
    /// columns use different title and message keys but share the same deletion path.
    /// </summary>
    private Task DeleteRowAsync(NodeAddress address) =>
        ConfirmAndDeleteAsync(address, L["ConfirmDeleteRowTitle"], L["ConfirmDeleteRow"]);

    private Task DeleteColumnAsync(NodeAddress address) =>
        ConfirmAndDeleteAsync(address, L["ConfirmDeleteColumnTitle"], L["ConfirmDeleteColumn"]);

    /// <summary>
    /// The busy check happens before the dialog, but the flag is set only after the user confirms.
    /// Operations started while the dialog is open are not blocked by it.
    /// </summary>
    private async Task ConfirmAndDeleteAsync(NodeAddress address, string title, string message)
    {
        if (_busy)
            return;

        // The dialog gets a localized Delete button, no middle button, and a localized Cancel
        // button, with labels from the common localizer.
        var confirmed = await DialogService.ShowMessageBoxAsync(
            title, message, CL["Delete"], null, CL["Cancel"]);
        // The result is a nullable bool. Only an explicit true continues, so Cancel or closing the
        // dialog some other way deletes nothing.
        if (confirmed != true)
            return;

        _busy = true;
        try
        {
            // The host performs the deletion; this component only decides whether to ask it.
            await Host.DeleteNodeAsync(address);
        }
        finally
        {
            _busy = false;
        }
    }

    // Shows the localized block title; an unknown block type falls back to
    // its raw key.
    private string BlockLabel(string blockType) => blockType switch
    {
        "Banner" => L["BlockBanner"],
        "Features" => L["BlockFeatures"],
        "CustomerQuote" => L["BlockTestimonials"],
        "ContactForm" => L["BlockContactForm"],
        "Map" => L["BlockMap"],
        _ => blockType
    };

    // Element widgets get the same treatment via the widget catalog.
    private string WidgetLabel(string widgetKey) =>
        WidgetCatalog.TryGet(widgetKey, out var widget) && widget is not null
            ? L[widget.DisplayNameResourceKey]
            : widgetKey;

    /// <summary>
    /// The common localizer provides the shared Delete and Cancel labels for the confirmation
    /// dialog.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    /// <summary>
    /// The site-editor localizer provides every tree label, tooltip, aria-label and confirmation
    /// text in this component.
    /// </summary>
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = null!;
    /// <summary>
    /// The dialog service is used only for the row and column delete confirmations.
    /// </summary>
    [Inject] private IDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// A single flag shared by reordering, duplicating and confirmed deleting. At most one of those
    /// awaited operations runs at a time, and clicks made meanwhile are dropped.
    /// </summary>
    private bool _busy;
}
