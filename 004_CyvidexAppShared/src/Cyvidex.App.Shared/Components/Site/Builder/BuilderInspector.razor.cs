/*
 * Renders the site builder's side panel for whatever node the host has selected, and passes each
 * edit back to IBuilderEditHost instead of changing layout data itself. BuildRenderTree shows an
 * empty state, a duplicate/delete toolbar, or a restore button for grid-mode blocks, and then two
 * tabs. The content tab finds the selected element in Host.Layouts, looks up its widget definition
 * in WidgetCatalog and builds one control per schema prop, saving a cloned props object on each
 * change. The style tab walks the static StyleFields table group by group and resolves the
 * effective style for the active breakpoint. It then sends each change to the host as a property
 * name and a typed value. Duplicate, delete and restore all check one shared busy flag before they
 * start.
 */
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Layout;
using Cyvidex.Sites.Theme;
using Cyvidex.Sites.Widgets;

namespace Cyvidex.App.Shared.Components.Site.Builder;

/// <summary>
/// The builder inspector: a node toolbar, the Inhalt tab with form fields generated from the
/// selected element's widget prop schema (one tight control per prop type) and the Stil tab;
/// every change goes through the host.
/// </summary>
public class BuilderInspector : ComponentBase
{
    /// <summary>
    /// Localizer over the Common resources; it supplies the Cancel and Delete button labels of the
    /// confirmation dialogs.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;

    /// <summary>
    /// Localizer over the SiteEditor resources. Every tab title, notice, chip, style-field label
    /// (looked up through StyleField.ResourceKey) and dialog text comes from it.
    /// </summary>
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = null!;

    /// <summary>
    /// Shows the confirmation message boxes before a row or column is deleted and before a block is
    /// restored to the classic layout.
    /// </summary>
    [Inject] private IDialogService DialogService { get; set; } = null!;

    /// <summary>The editing host — owns Selection and Layouts.</summary>
    [Parameter, EditorRequired] public IBuilderEditHost Host { get; set; } = null!;

    /// <summary>The Website being edited — media-typed props pick from its Media Library.</summary>
    [Parameter, EditorRequired] public Guid WebsiteId { get; set; }

    // The four style groups, in the fixed display order.
    private enum StyleGroup
    {
        Spacing,
        Typography,
        Appearance,
        Visibility,
    }

    /// <summary>
    /// Chooses which control RenderStyleControl builds for a field. No entry in StyleFields uses
    /// Text, so that kind only reaches the default branch.
    /// </summary>
    private enum StyleFieldKind
    {
        Pixel,
        Text,
        FontFamily,
        FontWeight,
        TextAlign,
        Boolean,
        ColorToken,
        Background,
    }

    /// <summary>
    /// The typed style-property surface — one slot per StyleSet property, driving
    /// the Stil tab. <see cref="PropertyName"/> is the StyleSet property
    /// (and the IBuilderEditHost.SetStylePropertyAsync propertyName),
    /// <see cref="ResourceKey"/> the SiteEditor label, <see cref="Kind"/> the control kind.
    /// </summary>
    private sealed record StyleField(
        string PropertyName,
        string ResourceKey,
        StyleFieldKind Kind,
        StyleGroup Group);

    // The fixed style surface.
    private static readonly StyleField[] StyleFields =
    {
        new("PaddingTop", "StylePaddingTop", StyleFieldKind.Pixel, StyleGroup.Spacing),
        new("PaddingRight", "StylePaddingRight", StyleFieldKind.Pixel, StyleGroup.Spacing),
        new("PaddingBottom", "StylePaddingBottom", StyleFieldKind.Pixel, StyleGroup.Spacing),
        new("PaddingLeft", "StylePaddingLeft", StyleFieldKind.Pixel, StyleGroup.Spacing),
        new("MarginTop", "StyleMarginTop", StyleFieldKind.Pixel, StyleGroup.Spacing),
        new("MarginBottom", "StyleMarginBottom", StyleFieldKind.Pixel, StyleGroup.Spacing),
        new("Gap", "StyleGap", StyleFieldKind.Pixel, StyleGroup.Spacing),
        new("FontFamily", "StyleFontFamily", StyleFieldKind.FontFamily, StyleGroup.Typography),
        new("FontSize", "StyleFontSize", StyleFieldKind.Pixel, StyleGroup.Typography),
        new("FontWeight", "StyleFontWeight", StyleFieldKind.FontWeight, StyleGroup.Typography),
        new("TextAlign", "StyleTextAlign", StyleFieldKind.TextAlign, StyleGroup.Typography),
        new("TextColor", "StyleTextColor", StyleFieldKind.ColorToken, StyleGroup.Typography),
        new("Background", "StyleBackground", StyleFieldKind.Background, StyleGroup.Appearance),
        new("BorderRadius", "StyleBorderRadius", StyleFieldKind.Pixel, StyleGroup.Appearance),
        new("MinHeight", "StyleMinHeight", StyleFieldKind.Pixel, StyleGroup.Appearance),
        new("Visible", "StyleVisible", StyleFieldKind.Boolean, StyleGroup.Visibility),
    };

    // Group order + display label — "Visibility" last.
    private static readonly (StyleGroup Group, string ResourceKey)[] StyleGroups =
    {
        (StyleGroup.Spacing, "BuilderStyleGroupSpacing"),
        (StyleGroup.Typography, "BuilderStyleGroupTypography"),
        (StyleGroup.Appearance, "BuilderStyleGroupAppearance"),
        (StyleGroup.Visibility, "BuilderStyleGroupVisibility"),
    };

    // The closed color vocabulary of the style editor — base theme token names.
    private static readonly string[] PaletteTokens =
    {
        "primary", "secondary", "accent", "background", "surface", "text", "textMuted", "border",
    };

    // The closed gradient roles — base theme tokens only.
    private static readonly string[] GradientTokens = { "primaryToSecondary", "surfaceFade", "inkOverlay" };

    /// <summary>
    /// Shared by duplicate, delete and restore so a second click returns at once while a host call
    /// is still awaited. Each method clears it in a finally block, so a host call that throws does
    /// not leave the toolbar stuck.
    /// </summary>
    private bool _nodeOpBusy;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "data-testid", "builder-inspector");
        // Read once per render. The click handlers below close over this local, so a click acts on
        // the node that was selected when the buttons were drawn.
        var address = Host.Selection;
        if (address is null)
        {
            // Explicit empty state.
            __builder.OpenComponent<MudAlert>(2);
            __builder.AddComponentParameter(3, "Severity", Severity.Info);
            __builder.AddComponentParameter(4, "Dense", true);
            __builder.AddComponentParameter(5, "data-testid", "inspector-empty-state");
            __builder.AddAttribute(6, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.AddContent(7, L["InspectorNoSelection"]);
            }
            ));
            __builder.CloseComponent();
        }
        else
        {
            // Rows, columns and elements get the duplicate/delete toolbar. A block-only selection
            // gets the restore button instead, and only when its layout is in grid mode; a block
            // in any other mode shows no toolbar.
            if (!address.IsBlockOnly)
            {
                // Node-level operations — duplicate / delete (rows and columns are confirmed).
                __builder.OpenElement(8, "div");
                __builder.AddAttribute(9, "class", "d-flex gap-2 mb-2");
                __builder.AddAttribute(10, "data-testid", "inspector-node-toolbar");
                __builder.OpenComponent<MudButton>(11);
                __builder.AddComponentParameter(12, "Variant", Variant.Outlined);
                __builder.AddComponentParameter(13, "Size", Size.Small);
                __builder.AddComponentParameter(14, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm3 4H8c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z\"/>");
                __builder.AddComponentParameter(15, "data-testid", "inspector-duplicate-node");
                __builder.AddComponentParameter(16, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => DuplicateAsync(address)));
                __builder.AddAttribute(17, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.AddContent(18, L["DuplicateNode"]);
                }
                ));
                __builder.CloseComponent();
                __builder.AddMarkupContent(19, "\r\n                ");
                __builder.OpenComponent<MudButton>(20);
                __builder.AddComponentParameter(21, "Variant", Variant.Outlined);
                __builder.AddComponentParameter(22, "Size", Size.Small);
                __builder.AddComponentParameter(23, "Color", Color.Error);
                __builder.AddComponentParameter(24, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                __builder.AddComponentParameter(25, "data-testid", "inspector-delete-node");
                __builder.AddComponentParameter(26, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => DeleteAsync(address)));
                __builder.AddAttribute(27, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.AddContent(28, L["DeleteNode"]);
                }
                ));
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            else if (IsBlockInGridMode(address.BlockId))
            {
                __builder.OpenElement(29, "div");
                __builder.AddAttribute(30, "class", "d-flex gap-2 mb-2");
                __builder.AddAttribute(31, "data-testid", "inspector-block-toolbar");
                __builder.OpenComponent<MudButton>(32);
                __builder.AddComponentParameter(33, "Variant", Variant.Outlined);
                __builder.AddComponentParameter(34, "Size", Size.Small);
                __builder.AddComponentParameter(35, "Color", Color.Error);
                __builder.AddComponentParameter(36, "StartIcon", "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><path d=\"M12,5V2L8,6l4,4V7c3.31,0,6,2.69,6,6c0,2.97-2.17,5.43-5,5.91v2.02c3.95-0.49,7-3.85,7-7.93C20,8.58,16.42,5,12,5z\"/><path d=\"M6,13c0-1.65,0.67-3.15,1.76-4.24L6.34,7.34C4.9,8.79,4,10.79,4,13c0,4.08,3.05,7.44,7,7.93v-2.02 C8.17,18.43,6,15.97,6,13z\"/></g></g>");
                __builder.AddComponentParameter(37, "data-testid", "inspector-restore-classic-layout");
                // Only the block id is passed, because RestoreClassicLayoutAsync reads the current
                // layout itself after its confirmation dialog.
                __builder.AddComponentParameter(38, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => RestoreClassicLayoutAsync(address.BlockId)));
                __builder.AddAttribute(39, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.AddContent(40, L["RestoreClassicLayout"]);
                }
                ));
                __builder.CloseComponent();
                __builder.CloseElement();
            }

            // Both tabs render for every selection, block-only ones included. The content tab then
            // shows a notice for anything that is not an element, while the style tab works on any
            // node.
            __builder.OpenComponent<MudTabs>(41);
            __builder.AddAttribute(42, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<MudTabPanel>(43);
                __builder2.AddComponentParameter(44, "Text", (string)L["InspectorContentTab"]);
                __builder2.AddComponentParameter(45, "data-testid", "inspector-content-tab");
                __builder2.AddAttribute(46, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(47, RenderContentTab(address));
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(48, "\r\n            ");
                __builder2.OpenComponent<MudTabPanel>(49);
                __builder2.AddComponentParameter(50, "Text", (string)L["InspectorStyleTab"]);
                __builder2.AddComponentParameter(51, "data-testid", "inspector-style-tab");
                __builder2.AddAttribute(52, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(53, RenderStyleTab(address));
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }

        __builder.CloseElement();
    }

    /// <summary>
    /// Returns at once while another node operation is in flight. Otherwise it hands the address to
    /// the host and clears the busy flag in finally, even if the host call throws.
    /// </summary>
    private async Task DuplicateAsync(NodeAddress address)
    {
        if (_nodeOpBusy)
        {
            return;
        }

        _nodeOpBusy = true;
        try
        {
            await Host.DuplicateNodeAsync(address);
        }
        finally
        {
            _nodeOpBusy = false;
        }
    }

    /// <summary>
    /// True only when the block has an entry in Host.Layouts and that layout's Mode is Grid. A
    /// block missing from the dictionary counts as not in grid mode.
    /// </summary>
    private bool IsBlockInGridMode(Guid blockId) =>
        Host.Layouts.TryGetValue(blockId, out BlockLayout? layout) && layout.Mode == LayoutMode.Grid;

    /// <summary>
    /// Asks first, then looks the layout up again once the dialog has closed, so the replacement
    /// starts from the layout as it is now rather than one captured before the prompt.
    /// </summary>
    private async Task RestoreClassicLayoutAsync(Guid blockId)
    {
        if (_nodeOpBusy)
        {
            return;
        }

        // Reverting to the classic layout wipes the grid rows, so it is always confirmed.
        bool? confirmed = await DialogService.ShowMessageBoxAsync(
            L["ConfirmRestoreClassicLayoutTitle"],
            L["ConfirmRestoreClassicLayout"],
            L["RestoreClassicLayout"],
            null,
            CL["Cancel"]);
        // Anything but an explicit true, whether from the cancel button or from closing the box,
        // leaves the layout untouched.
        if (confirmed != true)
        {
            return;
        }

        // The block can be gone by the time the dialog closes; without a layout there is nothing
        // to revert, so the method returns quietly.
        if (!Host.Layouts.TryGetValue(blockId, out BlockLayout? layout))
        {
            return;
        }

        _nodeOpBusy = true;
        try
        {
            // The with-expression keeps every other member of the existing layout and only sets
            // Mode to Template and Rows to empty. The grid rows are therefore discarded in a
            // single host call.
            await Host.ReplaceBlockLayoutAsync(
                blockId,
                layout with { Mode = LayoutMode.Template, Rows = Array.Empty<RowLayout>() });
        }
        finally
        {
            _nodeOpBusy = false;
        }
    }

    /// <summary>
    /// Elements go straight to the host, while rows and columns are confirmed first. The title and
    /// text are chosen by IsRow, so any non-element that is not a row gets the column wording.
    /// </summary>
    private async Task DeleteAsync(NodeAddress address)
    {
        if (_nodeOpBusy)
        {
            return;
        }

        // Rows and Columns ask before deletion; elements are deleted directly.
        if (!address.IsElement)
        {
            bool DoingRow = address.IsRow;
            bool? confirmed = await DialogService.ShowMessageBoxAsync(
                DoingRow ? L["ConfirmDeleteRowTitle"] : L["ConfirmDeleteColumnTitle"],
                DoingRow ? L["ConfirmDeleteRow"] : L["ConfirmDeleteColumn"],
                CL["Delete"],
                null,
                CL["Cancel"]);
            if (confirmed != true)
            {
                return;
            }
        }

        // The busy flag is taken only after the prompt, so it covers just the host call and not
        // the time the dialog is open.
        _nodeOpBusy = true;
        try
        {
            await Host.DeleteNodeAsync(address);
        }
        finally
        {
            _nodeOpBusy = false;
        }
    }

    /// <summary>
    /// Returns null for an address that is not an element or whose block has no layout. Otherwise
    /// it flattens the block's rows and columns and returns the first element whose Id equals
    /// ElementId, or null when none matches.
    /// </summary>
    private ElementLayout? FindElement(NodeAddress address)
    {
        if (!address.IsElement || !Host.Layouts.TryGetValue(address.BlockId, out BlockLayout? layout))
        {
            return null;
        }

        return layout.Rows.SelectMany(r => r.Columns).SelectMany(c => c.Elements)
            .FirstOrDefault(e => e.Id == address.ElementId);
    }

    // ── Inhalt tab: props schema → form (one tight control per PropType) ─────────────────
    private RenderFragment RenderContentTab(NodeAddress address) => builder =>
        {
            ElementLayout? element = FindElement(address);
            // A row, column or block-only selection, or an element id that no longer exists, lands
            // here and gets a short notice instead of a form.
            if (element is null)
            {
                builder.OpenComponent<MudText>(0);
                builder.AddAttribute(1, "Typo", Typo.body2);
                builder.AddAttribute(
                    2,
                    "ChildContent",
                    (RenderFragment)(b => b.AddContent(0, L["InspectorNotAnElement"])));
                builder.CloseComponent();
                return;
            }

            // An element whose widget name is unknown to WidgetCatalog gets a warning instead of a
            // form. The null check also covers a TryGet that reports success with a null
            // definition.
            if (!WidgetCatalog.TryGet(element.Widget, out WidgetDefinition? definition) || definition is null)
            {
                builder.OpenComponent<MudAlert>(0);
                builder.AddAttribute(1, "Severity", Severity.Warning);
                builder.AddAttribute(
                    2,
                    "ChildContent",
                    (RenderFragment)(b => b.AddContent(0, L["InspectorUnknownWidget"])));
                builder.CloseComponent();
                return;
            }

            // Sequence numbers are counted at run time because the number of props comes from the
            // schema. Each prop takes four consecutive numbers; for example, the third prop uses 8
            // to 11.
            var seq = 0;
            foreach (WidgetPropDefinition prop in definition.PropSchema)
            {
                builder.OpenElement(seq++, "div");
                builder.AddAttribute(seq++, "class", "mb-3");
                // Each prop sits in its own wrapper, whose test id carries the prop name from the
                // schema.
                builder.AddAttribute(seq++, "data-testid", $"widget-prop-{prop.Name}");
                builder.AddContent(seq++, RenderPropControl(address.BlockId, element, prop));
                builder.CloseElement();
            }
        };

    /// <summary>
    /// Reads the prop's current JSON from element.Props, which is null when the key is absent, and
    /// maps the schema type to one control. Every change is written back through SavePropAsync.
    /// Labels show the raw prop name, not a localized string, and types without their own case fall
    /// to a single-line text field.
    /// </summary>
    private RenderFragment RenderPropControl(Guid blockId, ElementLayout element, WidgetPropDefinition prop) =>
        builder =>
        {
            JsonNode? node = element.Props[prop.Name];
            switch (prop.Type)
            {
                case WidgetPropType.Boolean:
                    builder.OpenComponent<MudSwitch<bool>>(0);
                    builder.AddAttribute(1, "Label", prop.Name);
                    // A missing or null prop shows the switch as off.
                    builder.AddAttribute(2, "Value", node?.GetValue<bool?>() ?? false);
                    builder.AddAttribute(
                        3,
                        "ValueChanged",
                        EventCallback.Factory.Create<bool>(this, v => SavePropAsync(blockId, element, prop.Name, JsonValue.Create(v))));
                    builder.CloseComponent();
                    break;
                case WidgetPropType.Number:
                    builder.OpenComponent<MudNumericField<double?>>(0);
                    builder.AddAttribute(1, "Label", prop.Name);
                    // Clearing the number field sends a null value to SavePropAsync.
                    builder.AddAttribute(2, "Value", node?.GetValue<double?>());
                    builder.AddAttribute(
                        3,
                        "ValueChanged",
                        EventCallback.Factory.Create<double?>(this, v => SavePropAsync(blockId, element, prop.Name, v.HasValue ? JsonValue.Create(v.Value) : null)));
                    builder.CloseComponent();
                    break;
                case WidgetPropType.MediaId:
                    builder.OpenComponent<MediaField>(0);
                    builder.AddAttribute(1, "Label", prop.Name);
                    builder.AddAttribute(2, "WebsiteId", WebsiteId);
                    // Media ids are stored as strings. ReadGuid turns a missing or unparsable
                    // value into Guid.Empty, and a chosen id is saved back in Guid.ToString's
                    // default hyphenated form.
                    builder.AddAttribute(3, "Value", ReadGuid(node));
                    builder.AddAttribute(
                        4,
                        "ValueChanged",
                        EventCallback.Factory.Create<Guid>(this, v => SavePropAsync(blockId, element, prop.Name, JsonValue.Create(v.ToString()))));
                    builder.CloseComponent();
                    break;
                // Lists and tables are both edited as multi-line text. Each non-empty line becomes
                // one string item, so a table row is simply whatever text sits on its line.
                case WidgetPropType.List:
                case WidgetPropType.Table:
                    // One item / one row per line.
                    builder.OpenComponent<MudTextField<string>>(0);
                    builder.AddAttribute(1, "Label", prop.Name);
                    builder.AddAttribute(2, "Lines", 4);
                    builder.AddAttribute(3, "HelperText", (string)L["InspectorListHelp"]);
                    builder.AddAttribute(4, "Value", ReadListAsLines(node));
                    builder.AddAttribute(
                        5,
                        "ValueChanged",
                        EventCallback.Factory.Create<string>(this, v => SavePropAsync(blockId, element, prop.Name, LinesToJsonArray(v))));
                    builder.CloseComponent();
                    break;
                case WidgetPropType.RichText:
                    builder.OpenComponent<MudTextField<string>>(0);
                    builder.AddAttribute(1, "Label", prop.Name);
                    builder.AddAttribute(2, "Lines", 5);
                    // Rich text is edited as a raw string in a taller field and saved verbatim,
                    // unlike list lines, which are trimmed and filtered.
                    builder.AddAttribute(3, "Value", node?.GetValue<string>() ?? "");
                    builder.AddAttribute(
                        4,
                        "ValueChanged",
                        EventCallback.Factory.Create<string>(this, v => SavePropAsync(blockId, element, prop.Name, JsonValue.Create(v))));
                    builder.CloseComponent();
                    break;
                default:
                    builder.OpenComponent<MudTextField<string>>(0);
                    builder.AddAttribute(1, "Label", prop.Name);
                    builder.AddAttribute(2, "Value", node?.GetValue<string>() ?? "");
                    builder.AddAttribute(
                        3,
                        "ValueChanged",
                        EventCallback.Factory.Create<string>(this, v => SavePropAsync(blockId, element, prop.Name, JsonValue.Create(v))));
                    builder.CloseComponent();
                    break;
            }
        };

    /// <summary>
    /// A null node, or a string that is not a valid Guid, yields Guid.Empty, which the media field
    /// treats as no selection.
    /// </summary>
    private static Guid ReadGuid(JsonNode? node) =>
        Guid.TryParse(node?.GetValue<string>(), out Guid value) ? value : Guid.Empty;

    /// <summary>
    /// Anything that is not a JSON array shows as an empty box. Null items become empty lines, so
    /// ["a", null] reads as "a\n" and would be dropped on the next save.
    /// </summary>
    private static string ReadListAsLines(JsonNode? node) =>
        node is not JsonArray array
            ? ""
            : string.Join('\n', array.Select(n => n?.GetValue<string>() ?? ""));

    /// <summary>
    /// Splits on \n, trims each entry and drops blank ones. For example, "a\r\n  b \n\n" becomes
    /// ["a","b"], because trimming also strips the \r. Null text yields an empty array.
    /// </summary>
    private static JsonArray LinesToJsonArray(string text) =>
        new((text ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(JsonNode? (line) => JsonValue.Create(line))
            .ToArray());

    /// <summary>
    /// Works on a deep clone, so element.Props itself is never changed and the current render keeps
    /// reading the old values. The host receives a complete props object that differs only in this
    /// one key.
    /// </summary>
    private Task SavePropAsync(Guid blockId, ElementLayout element, string propName, JsonNode? value)
    {
        JsonObject props = element.Props.DeepClone().AsObject();
        // Assigning null stores an explicit JSON null under the key rather than removing the key.
        props[propName] = value;
        return Host.UpdateElementPropsAsync(blockId, element.Id, props);
    }

    // ── Stil tab: typed per-field controls over the effective style ───────────────
    private RenderFragment RenderStyleTab(NodeAddress address) => builder =>
        {
            // Groups in the fixed display order spacing/typography/appearance/visibility
            // (several may be open); Spacing open by default.
            var panelSeq = 0;
            // The style tab is one expansion-panel set, with one panel per entry in StyleGroups.
            builder.OpenComponent<MudExpansionPanels>(panelSeq++);
            builder.AddAttribute(panelSeq++, "Elevation", 0);
            builder.AddAttribute(panelSeq++, "MultiExpansion", true);
            builder.AddAttribute(panelSeq++, "ChildContent", (RenderFragment)(panels =>
            {
                var n = 0;
                // StyleGroups, not the enum, sets the panel order and labels. A group left out of
                // this array would never be shown, even if fields in StyleFields use it.
                foreach ((StyleGroup group, string key) in StyleGroups)
                {
                    StyleGroup captured = group;
                    panels.OpenComponent<MudExpansionPanel>(n++);
                    panels.AddAttribute(n++, "Text", (string)L[key]);
                    panels.AddAttribute(n++, "Expanded", captured == StyleGroup.Spacing);
                    panels.AddAttribute(n++, "data-testid", $"style-group-{captured}");
                    // The panel content is built by RenderStyleFields for this group only, so each
                    // panel lists just the StyleFields rows tagged with that group.
                    panels.AddAttribute(n++, "ChildContent", (RenderFragment)(inner => RenderStyleFields(address, captured)(inner)));
                    panels.CloseComponent();
                }
            }));
            builder.CloseComponent();
        };

    // Style settings apply to every node, not behind a type switch.
    private RenderFragment RenderStyleFields(NodeAddress address, StyleGroup group) => builder =>
        {
            (StyleSet? authored, BreakpointOverrides? overrides) =
                Host.Layouts.TryGetValue(address.BlockId, out BlockLayout? blockLayout)
                    ? BlockLayoutTree.ResolveNode(blockLayout, address)
                    : (null, null);
            // ResolveNode yields the node's authored StyleSet and its per-breakpoint overrides.
            // When the block has no layout both are null, and every field then shows the default
            // value of a fresh StyleSet.
            var seq = 0;
            foreach (StyleField field in StyleFields)
            {
                if (field.Group != group)
                {
                    continue;
                }

                // Per breakpoint: whether the active breakpoint overrides the field, and the
                // resolved value the control edits.
                bool isOverridden = LayoutResolver.IsOverridden(overrides, Host.Breakpoint, field.PropertyName);
                // Merges the authored style with the overrides for the active breakpoint. A null
                // result is replaced by an empty StyleSet, so the reflection read below always has
                // an instance to read from.
                StyleSet effective = LayoutResolver.ResolveEffectiveStyle(authored, overrides, Host.Breakpoint) ?? new StyleSet();
                // Reflection ties StyleFields to StyleSet by name. A PropertyName with no matching
                // public property makes GetProperty return null and this line throw, so a renamed
                // StyleSet property must be renamed in the table too.
                object? value = typeof(StyleSet).GetProperty(field.PropertyName)!.GetValue(effective);

                builder.OpenElement(seq++, "div");
                builder.AddAttribute(seq++, "class", "d-flex align-center gap-2 mb-2");
                // Each row's test id carries the StyleSet property name, and the control sits in a
                // growing inner div so the chip and reset button stay at its side.
                builder.AddAttribute(seq++, "data-testid", $"style-field-{field.PropertyName}");
                builder.OpenElement(seq++, "div");
                builder.AddAttribute(seq++, "class", "flex-grow-1");
                builder.AddContent(seq++, RenderStyleControl(address, field, value, isOverridden));
                builder.CloseElement();

                // On Desktop no chip or reset is drawn. On any other breakpoint each field is
                // marked either as overridden, with a reset button, or as inherited.
                if (Host.Breakpoint != Cyvidex.Sites.Layout.Breakpoint.Desktop)
                {
                    if (isOverridden)
                    {
                        builder.OpenComponent<MudChip<string>>(seq++);
                        builder.AddAttribute(seq++, "Color", Color.Warning);
                        builder.AddAttribute(seq++, "Size", Size.Small);
                        builder.AddAttribute(
                            seq++,
                            "ChildContent",
                            (RenderFragment)(b => b.AddContent(0, L["StyleOverridden"])));
                        builder.CloseComponent();
                        builder.OpenComponent<MudIconButton>(seq++);
                        builder.AddAttribute(seq++, "Icon", Icons.Material.Filled.SettingsBackupRestore);
                        builder.AddAttribute(seq++, "Size", Size.Small);
                        builder.AddAttribute(seq++, "aria-label", L["StyleResetToInherited"].Value);
                        builder.AddAttribute(seq++, "data-testid", $"style-reset-{field.PropertyName}");
                        // Reset hands the node and this one property name to the host, which is
                        // responsible for removing the override.
                        builder.AddAttribute(
                            seq++,
                            "OnClick",
                            EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
                                this,
                                () => Host.ResetStyleOverrideAsync(address, field.PropertyName)));
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<MudChip<string>>(seq++);
                        builder.AddAttribute(seq++, "Color", Color.Default);
                        builder.AddAttribute(seq++, "Size", Size.Small);
                        builder.AddAttribute(seq++, "data-testid", $"style-inherited-{field.PropertyName}");
                        builder.AddAttribute(
                            seq++,
                            "ChildContent",
                            (RenderFragment)(b => b.AddContent(0, L["StyleInherited"])));
                        builder.CloseComponent();
                    }
                }

                builder.CloseElement();
            }
        };

    /// <summary>
    /// Switches on the field's kind to draw one typed control. The new value is sent, typed as the
    /// control's value, to Host.SetStylePropertyAsync under the field's PropertyName.
    /// </summary>
    private RenderFragment RenderStyleControl(NodeAddress address, StyleField field, object? value, bool isOverridden) =>
        builder =>
        {
            switch (field.Kind)
            {
                case StyleFieldKind.Pixel:
                    builder.OpenComponent<MudNumericField<int?>>(0);
                    builder.AddAttribute(1, "Label", L[field.ResourceKey].Value);
                    // The unboxing cast requires the StyleSet property to hold an int or null;
                    // null leaves the field empty. Clearing the field sends null.
                    builder.AddAttribute(2, "Value", (int?)value);
                    builder.AddAttribute(3, "Adornment", Adornment.End);
                    builder.AddAttribute(4, "AdornmentText", "px");
                    builder.AddAttribute(
                        5,
                        "ValueChanged",
                        EventCallback.Factory.Create<int?>(this, v => Host.SetStylePropertyAsync(address, field.PropertyName, v)));
                    builder.CloseComponent();
                    break;
                case StyleFieldKind.Boolean:
                    builder.OpenComponent<MudSwitch<bool>>(0);
                    builder.AddAttribute(1, "Label", L[field.ResourceKey].Value);
                    // A missing value displays as on, so an unset Visible reads as visible.
                    builder.AddAttribute(2, "Value", value as bool? ?? true);
                    builder.AddAttribute(
                        3,
                        "ValueChanged",
                        EventCallback.Factory.Create<bool>(this, v => Host.SetStylePropertyAsync(address, field.PropertyName, v)));
                    builder.CloseComponent();
                    break;
                case StyleFieldKind.ColorToken:
                    // Colors are limited to the PaletteTokens names, and the select stores the
                    // token name itself, not a resolved color.
                    builder.OpenComponent<MudSelect<string>>(0);
                    builder.AddAttribute(1, "Label", L[field.ResourceKey].Value);
                    builder.AddAttribute(2, "Value", value as string);
                    builder.AddAttribute(
                        3,
                        "ValueChanged",
                        EventCallback.Factory.Create<string?>(this, v => Host.SetStylePropertyAsync(address, field.PropertyName, v)));
                    builder.AddAttribute(
                        4,
                        "ChildContent",
                        (RenderFragment)(b =>
                        {
                            var n = 0;
                            foreach (var token in PaletteTokens)
                            {
                                b.OpenComponent<MudSelectItem<string>>(n++);
                                b.AddAttribute(n++, "Value", token);
                                b.AddAttribute(n++, "ChildContent", (RenderFragment)(bb => bb.AddContent(0, token)));
                                b.CloseComponent();
                            }
                        }));
                    builder.CloseComponent();
                    break;
                case StyleFieldKind.FontFamily:
                    // Font choices come from FontAllowList.Allowed, and the value stored is the
                    // chosen entry as a string.
                    builder.OpenComponent<MudSelect<string>>(0);
                    builder.AddAttribute(1, "Label", L[field.ResourceKey].Value);
                    builder.AddAttribute(2, "Value", value as string);
                    builder.AddAttribute(
                        3,
                        "ValueChanged",
                        EventCallback.Factory.Create<string?>(this, v => Host.SetStylePropertyAsync(address, field.PropertyName, v)));
                    builder.AddAttribute(
                        4,
                        "ChildContent",
                        (RenderFragment)(b =>
                        {
                            var n = 0;
                            foreach (var font in FontAllowList.Allowed)
                            {
                                b.OpenComponent<MudSelectItem<string>>(n++);
                                b.AddAttribute(n++, "Value", font);
                                b.AddAttribute(n++, "ChildContent", (RenderFragment)(bb => bb.AddContent(0, font)));
                                b.CloseComponent();
                            }
                        }));
                    builder.CloseComponent();
                    break;
                case StyleFieldKind.FontWeight:
                    // FontWeight and TextAlign share the generic enum select. The StyleSet value
                    // must be a boxed FontWeightToken or TextAlignToken for the current choice to
                    // show.
                    RenderEnumSelect<FontWeightToken>(builder, field, value, v => Host.SetStylePropertyAsync(address, field.PropertyName, v));
                    break;
                case StyleFieldKind.TextAlign:
                    RenderEnumSelect<TextAlignToken>(builder, field, value, v => Host.SetStylePropertyAsync(address, field.PropertyName, v));
                    break;
                case StyleFieldKind.Background:
                    // A value that is not a BackgroundToken arrives here as null, so the control
                    // starts on the Color kind.
                    RenderBackgroundControl(builder, address, field, value as BackgroundToken);
                    break;
                default:
                    // StyleFieldKind.Text — no surface field uses it today; a plain field
                    // keeps the closed kind vocabulary exhaustive.
                    builder.OpenComponent<MudTextField<string>>(0);
                    builder.AddAttribute(1, "Label", L[field.ResourceKey].Value);
                    builder.AddAttribute(2, "Value", value?.ToString() ?? "");
                    builder.CloseComponent();
                    break;
            }
        };

    /// <summary>
    /// Builds a nullable select over every member of TEnum in Enum.GetValues order, labelled with
    /// member names rather than localized text. The "as TEnum?" cast gives null for a value that is
    /// not a boxed TEnum, which leaves the select empty. The save delegate receives whatever
    /// nullable value the select reports.
    /// </summary>
    private void RenderEnumSelect<TEnum>(RenderTreeBuilder builder, StyleField field, object? value, Func<TEnum?, Task> save)
        where TEnum : struct, Enum
    {
        builder.OpenComponent<MudSelect<TEnum?>>(0);
        builder.AddAttribute(1, "Label", L[field.ResourceKey].Value);
        builder.AddAttribute(2, "Value", value as TEnum?);
        builder.AddAttribute(
            3,
            "ValueChanged",
            EventCallback.Factory.Create<TEnum?>(this, v => save(v)));
        builder.AddAttribute(
            4,
            "ChildContent",
            (RenderFragment)(b =>
            {
                var n = 0;
                foreach (TEnum v in Enum.GetValues<TEnum>())
                {
                    b.OpenComponent<MudSelectItem<TEnum?>>(n++);
                    b.AddAttribute(n++, "Value", v);
                    b.AddAttribute(n++, "ChildContent", (RenderFragment)(bb => bb.AddContent(0, v.ToString())));
                    b.CloseComponent();
                }
            }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws two controls inside one wrapper: a kind select, and beneath it a reference select that
    /// depends on the current kind. Every change replaces the whole BackgroundToken through
    /// SetStylePropertyAsync instead of patching a single member.
    /// </summary>
    private void RenderBackgroundControl(
        RenderTreeBuilder builder,
        NodeAddress address,
        StyleField field,
        BackgroundToken? current)
    {
        // No token yet means the Color kind, so a node without a background starts with an empty
        // color select.
        BackgroundKind kind = current?.Kind ?? BackgroundKind.Color;

        // Kind first — a kind switch resets the other members: a fresh token
        // carries only the chosen kind.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "style-background-control");
        builder.OpenComponent<MudSelect<BackgroundKind>>(2);
        builder.AddAttribute(3, "Label", L[field.ResourceKey].Value);
        builder.AddAttribute(4, "Value", kind);
        builder.AddAttribute(5, "data-testid", "style-background-kind");
        builder.AddAttribute(
            6,
            "ValueChanged",
            EventCallback.Factory.Create<BackgroundKind>(this, newKind =>
                Host.SetStylePropertyAsync(
                    address,
                    field.PropertyName,
                    new BackgroundToken(newKind))));
        builder.AddAttribute(
            7,
            "ChildContent",
            (RenderFragment)(b =>
            {
                var n = 0;
                // The kind items list every BackgroundKind member, labelled by its enum name.
                foreach (BackgroundKind item in Enum.GetValues<BackgroundKind>())
                {
                    b.OpenComponent<MudSelectItem<BackgroundKind>>(n++);
                    b.AddAttribute(n++, "Value", item);
                    b.AddAttribute(n++, "ChildContent", (RenderFragment)(bb => bb.AddContent(0, item.ToString())));
                    b.CloseComponent();
                }
            }));
        builder.CloseComponent();

        // The reference select for the chosen kind.
        switch (kind)
        {
            // Only the branch for the current kind renders, so each branch can reuse sequence
            // numbers 8 to 13. A kind with no case here shows just the kind select.
            case BackgroundKind.Color:
                builder.OpenComponent<MudSelect<string>>(8);
                builder.AddAttribute(9, "Label", L["StyleBackgroundColor"].Value);
                builder.AddAttribute(10, "Value", current?.ColorToken);
                builder.AddAttribute(11, "data-testid", "style-background-color");
                // Picking a color builds a new Color token that holds only the chosen palette
                // name.
                builder.AddAttribute(
                    12,
                    "ValueChanged",
                    EventCallback.Factory.Create<string?>(this, v =>
                        Host.SetStylePropertyAsync(
                            address,
                            field.PropertyName,
                            new BackgroundToken(BackgroundKind.Color, ColorToken: v))));
                builder.AddAttribute(
                    13,
                    "ChildContent",
                    (RenderFragment)(b =>
                    {
                        var n = 0;
                        foreach (var token in PaletteTokens)
                        {
                            b.OpenComponent<MudSelectItem<string>>(n++);
                            b.AddAttribute(n++, "Value", token);
                            b.AddAttribute(n++, "ChildContent", (RenderFragment)(bb => bb.AddContent(0, token)));
                            b.CloseComponent();
                        }
                    }));
                builder.CloseComponent();
                break;
            case BackgroundKind.Media:
                builder.OpenComponent<MediaField>(8);
                builder.AddAttribute(9, "Label", L["StyleBackgroundMedia"].Value);
                builder.AddAttribute(10, "WebsiteId", WebsiteId);
                // Guid.Empty means no media in both directions: an unset MediaId shows as
                // Guid.Empty, and choosing Guid.Empty saves a Media token without a MediaId rather
                // than one pointing at the empty id.
                builder.AddAttribute(11, "Value", current?.MediaId ?? Guid.Empty);
                builder.AddAttribute(
                    12,
                    "ValueChanged",
                    EventCallback.Factory.Create<Guid>(this, v =>
                        Host.SetStylePropertyAsync(
                            address,
                            field.PropertyName,
                            v == Guid.Empty
                                ? new BackgroundToken(BackgroundKind.Media)
                                : new BackgroundToken(BackgroundKind.Media, MediaId: v))));
                builder.CloseComponent();
                break;
            case BackgroundKind.Gradient:
                // Gradients come from the closed GradientTokens list and are stored by role name
                // in a new Gradient token.
                builder.OpenComponent<MudSelect<string>>(8);
                builder.AddAttribute(9, "Label", L["StyleBackgroundGradient"].Value);
                builder.AddAttribute(10, "Value", current?.GradientToken);
                builder.AddAttribute(11, "data-testid", "style-background-gradient");
                builder.AddAttribute(
                    12,
                    "ValueChanged",
                    EventCallback.Factory.Create<string?>(this, v =>
                        Host.SetStylePropertyAsync(
                            address,
                            field.PropertyName,
                            new BackgroundToken(BackgroundKind.Gradient, GradientToken: v))));
                builder.AddAttribute(
                    13,
                    "ChildContent",
                    (RenderFragment)(b =>
                    {
                        var n = 0;
                        foreach (var token in GradientTokens)
                        {
                            b.OpenComponent<MudSelectItem<string>>(n++);
                            b.AddAttribute(n++, "Value", token);
                            b.AddAttribute(n++, "ChildContent", (RenderFragment)(bb => bb.AddContent(0, token)));
                            b.CloseComponent();
                        }
                    }));
                builder.CloseComponent();
                break;
        }

        builder.CloseElement();
    }
}
