/*
 * Renders the calendar route as a localized browser title followed by a page frame that hosts the
 * unified calendar view, with both titles taken from the shared localizer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Calendar;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Pages;

/// <summary>
/// Kalendersidan — visar den samlade kalendervyn inom sidramen.
/// </summary>
[Route("/calendar")]
public class Calendar : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    /// <summary>
    /// Sequence numbers are fixed literals that rise in source order, so Blazor's diffing can match
    /// frames between renders; renumbering them breaks that matching.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            // The tab title reads as the app title, a dash, then the calendar label.
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["Calendar"].Value);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");
        builder.OpenComponent<PageShell>(6);
        builder.AddComponentParameter(7, "Title", CL["Calendar"].Value);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
        {
            // The view gets no parameters here.
            content.OpenComponent<UnifiedCalendarView>(9);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
