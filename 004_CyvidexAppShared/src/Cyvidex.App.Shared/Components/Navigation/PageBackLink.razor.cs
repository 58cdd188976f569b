using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Cyvidex.App.Shared.Components.Navigation;

/// <summary>The header's secondary link: back to the owning hub. A leaf attaches Href+Label;
/// fall back when the parent is unknown (a bare-id leaf, or a role-keyed shared url). IconOnly
/// drops the text for a narrow-screen header. (BK-15)</summary>
public partial class PageBackLink : ComponentBase
{
    [Parameter, EditorRequired] public string Href { get; set; } = default!;
    [Parameter, EditorRequired] public string Label { get; set; } = default!;
    /// <summary>
    /// Label stays required even when IconOnly drops the text.
    /// </summary>
    [Parameter] public bool IconOnly { get; set; }
    [Parameter] public string? Class { get; set; }
    /// <summary>
    /// Medium unless the caller passes another size.
    /// </summary>
    [Parameter] public Size Size { get; set; } = Size.Medium;
}
