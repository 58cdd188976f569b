using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Cyvidex.App.Shared.Components.Navigation;

/// <summary>Render-only hub-and-leaf crumbs (BK-15) — a thin adapter over MudBreadcrumbs. The
/// producer pre-labels each Crumb and ends Items at the last hop; the consumer only fills the tag.</summary>
public partial class PageBreadcrumbs : ComponentBase
{
    [Parameter, EditorRequired] public IReadOnlyList<Crumb> Items { get; set; } = default!;

    // The secondary hop's target, lifted off the producer's own pre-labeling: the page reveals the
    // parent tier at sm+ already, so the back link is phone-only. Last-but-one with a real Href.
    private Crumb? _parent;

    /// <summary>A crumb's label and target; a crumb without an Href renders as a disabled item.</summary>
    public sealed record Crumb(string Label, string? Href);

    private List<BreadcrumbItem> _mudItems = new();

    protected override void OnParametersSet()
    {
        // A null Href becomes an empty target, and the same null check sets the item's disabled
        // flag.
        _mudItems = Items
            .Select(c => new BreadcrumbItem(c.Label, c.Href ?? string.Empty, c.Href is null, null))
            .ToList();
        // Needs at least two crumbs. For example, [Hub, Leaf] gives Hub, while a single crumb, or
        // a Hub without an Href, gives null.
        _parent = Items.Count >= 2 && Items[Items.Count - 2].Href is not null
            ? Items[Items.Count - 2]
            : null;
    }
}
