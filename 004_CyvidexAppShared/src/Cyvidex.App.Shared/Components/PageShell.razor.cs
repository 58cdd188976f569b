using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Calm, dignified page header with optional eyebrow, breadcrumbs, subtitle
/// and actions, followed by the page body.
/// </summary>
public partial class PageShell : ComponentBase
{
    /// <summary>
    /// EditorRequired only raises a build-time warning when omitted; the empty-string default keeps
    /// Title non-null if a caller still leaves it out.
    /// </summary>
    [Parameter, EditorRequired] public string Title { get; set; } = string.Empty;
    [Parameter] public string? Subtitle { get; set; }
    [Parameter] public string? Eyebrow { get; set; }
    [Parameter] public RenderFragment? Breadcrumbs { get; set; }
    [Parameter] public RenderFragment? Actions { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public bool Measure { get; set; }
    [Parameter] public bool Dense { get; set; }

    [Inject] private Microsoft.Extensions.Localization.IStringLocalizer<Common> CL { get; set; } = default!;
}
