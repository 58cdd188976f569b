/*
 * Edits the contents of a counter block. When a new block arrives, its JSON content is
 * deserialized into a list of mutable rows and its enabled flag is copied. The hand-built render
 * tree binds each row's count, label and icon fields directly to those row objects, so edits stay
 * in memory only. On save, the rows are turned back into CounterContent values, serialized with
 * the shared block options, and passed to the parent through OnSave. Remapping happens only when
 * the block id changes, so unsaved edits survive re-renders caused by the parent.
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
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Content;

namespace Cyvidex.App.Shared.Components.Site;

// Form dedicado al bloque counter.
public class CounterBlockForm : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<SiteEditor> L { get; set; } = default!;

    /// <summary>
    /// Dereferenced by MapFromBlock, which runs only after OnParametersSet has checked it for null.
    /// </summary>
    [Parameter] public EditorBlockDto Block { get; set; } = null!;
    [Parameter] public Guid WebsiteId { get; set; }
    /// <summary>
    /// Receives the serialized counters and the enabled flag; SaveAsync awaits it while the save
    /// button is disabled.
    /// </summary>
    [Parameter] public EventCallback<UpdateBlockRequest> OnSave { get; set; }

    // Per-item edicion local; al guardar se serializa como lista de CounterContent.
    private readonly List<CounterEdit> _counters = new();

    private bool _isEnabled;
    private bool _saving;
    /// <summary>
    /// Starts as Guid.Empty, so a block whose Id is Guid.Empty counts as already loaded and is not
    /// mapped.
    /// </summary>
    private Guid _loadedBlockId;

    /// <summary>
    /// Asset paths offered in every row's icon dropdown.
    /// </summary>
    private static readonly string[] KnownIcons = new[]
    {
        "assets/gym001/images/customers.png",
        "assets/gym001/images/coffee.png",
        "assets/gym001/images/equipments.png",
        "assets/gym001/images/experience.png",
    };

    /// <summary>
    /// Adds a non-empty current icon missing from the fixed set, so the select can still show it:
    /// "x.png" yields five options with it last, while "" or a known path yields the four known
    /// ones.
    /// </summary>
    private static IEnumerable<string> IconOptions(string current)
    {
        if (!string.IsNullOrEmpty(current) && !KnownIcons.Contains(current))
        {
            return KnownIcons.Append(current);
        }
        return KnownIcons;
    }

    /// <summary>
    /// Sequence numbers are fixed per call site so the renderer can diff frames; 18–54 are used
    /// inside BuildCounterItem, which fills the gap between 17 and 56.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-5");
        builder.AddComponentParameter(2, "Elevation", 2);
        builder.AddComponentParameter(3, "Style", "border-radius:16px;");
        builder.AddComponentParameter(4, "data-testid", "counter-block-form");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudText>(6);
            paper.AddComponentParameter(7, "Typo", Typo.subtitle1);
            paper.AddComponentParameter(8, "Class", "mb-2");
            paper.AddComponentParameter(9, "Style", "font-weight:600");
            paper.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(11, (string)L["Counter"])));
            paper.CloseComponent();

            // Gets the same list instance that MapFromBlock refills and SaveAsync reads, not a
            // copy.
            paper.OpenComponent<RepeatableList<CounterEdit>>(13);
            paper.AddComponentParameter(14, "Items", _counters);
            // New rows start with count 0 and empty label and icon.
            paper.AddComponentParameter(15, "NewItem", (Func<CounterEdit>)(() => new CounterEdit()));
            paper.AddComponentParameter(16, "AddLabel", (string)L["AddCounterItem"]);
            // The outer lambda parameter is the row object and the inner one is the render
            // builder; the two are passed to BuildCounterItem in reverse order.
            paper.AddAttribute(17, "ChildContent", (RenderFragment<CounterEdit>)(counter => item => BuildCounterItem(item, counter)));
            paper.CloseComponent();

            paper.OpenComponent<MudDivider>(56);
            paper.AddComponentParameter(57, "Class", "my-4");
            paper.CloseComponent();

            paper.OpenComponent<MudCheckBox<bool>>(59);
            paper.AddComponentParameter(60, "Label", (string)L["IsEnabled"]);
            paper.AddComponentParameter(61, "Color", Color.Primary);
            paper.AddComponentParameter(62, "Class", "mb-4");
            paper.AddComponentParameter(63, "Value", _isEnabled);
            // The callback is bound to this component, so the change triggers a re-render of this
            // form.
            paper.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { _isEnabled = value; }));
            paper.CloseComponent();

            paper.OpenComponent<MudButton>(66);
            paper.AddComponentParameter(67, "Color", Color.Primary);
            paper.AddComponentParameter(68, "Variant", Variant.Filled);
            paper.AddComponentParameter(69, "StartIcon", Icons.Material.Filled.Save);
            // Together with the Loading label, this reflects the _saving flag while OnSave is
            // pending.
            paper.AddComponentParameter(70, "Disabled", _saving);
            paper.AddComponentParameter(71, "data-testid", "counter-save");
            paper.AddComponentParameter(72, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            paper.AddAttribute(73, "ChildContent", (RenderFragment)(button =>
                button.AddContent(74, _saving ? CL["Loading"].Value : CL["Save"].Value)));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one row as three cells, each full width on xs and a third on sm; every field reads
    /// from and writes to the given CounterEdit.
    /// </summary>
    private void BuildCounterItem(RenderTreeBuilder builder, CounterEdit counter)
    {
        builder.OpenComponent<MudGrid>(18);
        builder.AddComponentParameter(19, "Spacing", 2);
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(21);
            grid.AddComponentParameter(22, "xs", 12);
            grid.AddComponentParameter(23, "sm", 4);
            grid.AddAttribute(24, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudNumericField<int>>(25);
                cell.AddComponentParameter(26, "Label", (string)L["CounterCount"]);
                cell.AddComponentParameter(27, "Variant", Variant.Outlined);
                cell.AddComponentParameter(28, "Value", counter.Count);
                // Mutates the row in place; nothing reaches the block until SaveAsync serializes
                // _counters.
                cell.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { counter.Count = value; }));
                cell.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(31);
            grid.AddComponentParameter(32, "xs", 12);
            grid.AddComponentParameter(33, "sm", 4);
            grid.AddAttribute(34, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudTextField<string>>(35);
                cell.AddComponentParameter(36, "Label", (string)L["CounterLabel"]);
                cell.AddComponentParameter(37, "Variant", Variant.Outlined);
                cell.AddComponentParameter(38, "Value", counter.Label);
                cell.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { counter.Label = value; }));
                cell.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(41);
            grid.AddComponentParameter(42, "xs", 12);
            grid.AddComponentParameter(43, "sm", 4);
            grid.AddAttribute(44, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudSelect<string>>(45);
                cell.AddComponentParameter(46, "Label", (string)L["CounterIcon"]);
                cell.AddComponentParameter(47, "Variant", Variant.Outlined);
                cell.AddComponentParameter(48, "Value", counter.Icon);
                cell.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { counter.Icon = value; }));
                cell.AddAttribute(50, "ChildContent", (RenderFragment)(select =>
                {
                    // Options are recomputed on each render, so an unknown icon stays listed while
                    // it is selected.
                    foreach (var icon in IconOptions(counter.Icon))
                    {
                        select.OpenComponent<MudSelectItem<string>>(51);
                        select.AddComponentParameter(52, "Value", icon);
                        select.AddAttribute(53, "ChildContent", (RenderFragment)(option => option.AddContent(54, icon)));
                        select.CloseComponent();
                    }
                }));
                cell.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        // Re-mapear solo si el bloque cambio — evita perder cambios locales no guardados al
        // dispararse un OnParametersSet por re-render del padre.
        if (Block is null || Block.Id == _loadedBlockId) return;
        _loadedBlockId = Block.Id;
        MapFromBlock();
    }

    private void MapFromBlock()
    {
        // A null Content gives a null raw-text argument; a null deserialization result falls back
        // to an empty list, which yields zero rows.
        var items = SiteBlockContentJson.Deserialize<List<CounterContent>>(Block.Content?.GetRawText())
                    ?? new List<CounterContent>();
        _isEnabled = Block.IsEnabled;

        // Clearing keeps the list instance the RepeatableList holds and drops rows left over from
        // the previous block.
        _counters.Clear();
        foreach (var c in items)
        {
            _counters.Add(new CounterEdit { Count = c.Count, Label = c.Label, Icon = c.Icon });
        }
    }

    private async Task SaveAsync()
    {
        // Guards against a second click starting a concurrent save while the first OnSave call is
        // still awaited.
        if (_saving) return;
        _saving = true;
        try
        {
            var counters = _counters
                .Select(c => new CounterContent(c.Count, c.Label, c.Icon))
                .ToList();
            // Uses the same options that SiteBlockContentJson applies when reading, so
            // MapFromBlock can read the saved shape back.
            var json = JsonSerializer.SerializeToElement(counters, SiteBlockContentJson.Options);
            await OnSave.InvokeAsync(new UpdateBlockRequest(json, _isEnabled));
        }
        finally
        {
            // Runs even if OnSave throws, so the button is re-enabled; the exception still
            // propagates to the caller.
            _saving = false;
        }
    }

    /// <summary>
    /// Mutable counterpart of CounterContent, whose values are built only through its constructor,
    /// so the bound fields have properties to assign.
    /// </summary>
    private sealed class CounterEdit
    {
        public int Count { get; set; }
        public string Label { get; set; } = "";
        public string Icon { get; set; } = "";
    }
}
