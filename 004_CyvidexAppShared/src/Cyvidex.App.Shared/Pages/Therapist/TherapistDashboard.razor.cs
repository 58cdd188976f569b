/*
 * Renders the therapist landing page at /therapist as a fixed placeholder with no data loading or
 * state. BuildRenderTree sets the document title, then nests PageShell inside TherapistGuard with
 * a localized title and subtitle. BuildContent supplies the body: a right-aligned chip labelled
 * for the therapist role and a rounded paper card holding an EmptyState that shows a "coming soon"
 * message and a caption note. All visible text comes from the two injected localizers.
 */
namespace Cyvidex.App.Shared.Pages.Therapist;

using Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Resources;

[Route("/therapist")]
public class TherapistDashboard : ComponentBase
{
    /// <summary>
    /// SVG markup passed as the EmptyState icon in the placeholder card.
    /// </summary>
    private const string ComingSoonIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M10.5,13H8v-3h2.5V7.5h3V10H16v3h-2.5v2.5h-3V13z M12,2L4,5v6.09c0,5.05,3.41,9.76,8,10.91c4.59-1.15,8-5.86,8-10.91V5L12,2 z\"/>";

    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Therapist.TherapistDashboard> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The document title joins the shared app title and this page's localized name with a
        // dash.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, L["TherapistDashboard"].Value);
        }));
        builder.CloseComponent();

        // As with the other therapist pages, PageShell and its content render as child content of
        // TherapistGuard.
        builder.OpenComponent<TherapistGuard>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(8);
            guard.AddComponentParameter(9, "Title", L["TherapistDashboard"].Value);
            guard.AddComponentParameter(10, "Subtitle", L["TherapistSubtitle"].Value);
            guard.AddAttribute(11, "ChildContent", (RenderFragment)BuildContent);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        // A flex row justified to the end places the role chip at the right edge, with bottom
        // margin separating it from the card.
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-flex justify-end mb-4");
        builder.OpenComponent<MudChip<string>>(14);
        builder.AddComponentParameter(15, "Color", Color.Success);
        builder.AddComponentParameter(16, "Variant", Variant.Filled);
        builder.AddComponentParameter(17, "Size", Size.Medium);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(chip => chip.AddContent(19, L["Therapist"].Value)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudPaper>(21);
        builder.AddComponentParameter(22, "Class", "pa-8");
        builder.AddComponentParameter(23, "Elevation", 2);
        builder.AddComponentParameter(24, "Style", "border-radius: 16px;");
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<EmptyState>(26);
            paper.AddComponentParameter(27, "Icon", ComingSoonIcon);
            paper.AddComponentParameter(28, "Message", L["ComingSoon"].Value);
            // The Cta slot of EmptyState holds only a centred secondary caption, not an action
            // control.
            paper.AddAttribute(29, "Cta", (RenderFragment)(cta =>
            {
                cta.OpenComponent<MudText>(30);
                cta.AddComponentParameter(31, "Typo", Typo.caption);
                cta.AddComponentParameter(32, "Class", "mud-text-secondary");
                cta.AddComponentParameter(33, "Align", Align.Center);
                cta.AddAttribute(34, "ChildContent", (RenderFragment)(text => text.AddContent(35, L["ComingSoonNote"].Value)));
                cta.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
