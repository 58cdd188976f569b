/*
 * Builds the trainer schedule page by hand as a render tree: a TrainerGuard wraps a PageShell
 * titled with the localized "Schedule" text, which in turn wraps an EmptyState showing an icon and
 * the localized "ComingSoon" message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Components;
using CL = Cyvidex.App.Shared.Resources.Common;
using L = Cyvidex.App.Shared.Resources.Pages.Trainer.Schedule;

namespace Cyvidex.App.Shared.Pages.Trainer;

[Route("/trainer/schedule")]
public class Schedule : ComponentBase
{
    [Inject] private IStringLocalizer<CL> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<L> L { get; set; } = default!;

    /// <summary>
    /// Sequence numbers 0–7 are fixed literals so the renderer's diff can match frames between
    /// renders, and each Open call must close in reverse nesting order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TrainerGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            // The cast converts the LocalizedString returned by the indexer into its plain string
            // value.
            guard.AddComponentParameter(3, "Title", (string)CL["Schedule"]);
            guard.AddAttribute(4, "ChildContent", (RenderFragment)(shell =>
            {
                shell.OpenComponent<EmptyState>(5);
                // Icon receives inner SVG markup as a plain string, with no outer svg element.
                shell.AddComponentParameter(6, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18h-2v-2h2V18z\"/></g>");
                shell.AddComponentParameter(7, "Message", (string)CL["ComingSoon"]);
                shell.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
