/*
 * Renders a three-step introduction card whose position is held in the single field _step, which
 * starts at 0. The StepIcon, StepTitle and StepDesc properties map that step to SVG markup and
 * localized text. BuildRenderTree reads them on every render, together with a row of progress
 * dots. The Next button's click handler increments _step, and the component re-renders with the
 * next step's content. On the final step that button becomes a link to the root path instead, and
 * a skip link to the root path is shown on every step.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Pages
{
    [Route("/onboarding")]
    public class Onboarding : ComponentBase
    {
        [Inject]
        private NavigationManager Nav { get; set; }

        [Inject]
        private IStringLocalizer<Resources.Common> CL { get; set; }

        [Inject]
        private IStringLocalizer<Resources.Pages.Onboarding> L { get; set; }

        /// <summary>
        /// Current step index. It stays within 0 to 2 because the increment handler is attached
        /// only while it is below 2: steps 0 and 1 advance to 1 and 2, and step 2 has no increment.
        /// </summary>
        private int _step;

        /// <summary>
        /// Inner SVG markup passed to MudIcon's Icon parameter. Step 2, and any value other than 0
        /// or 1, falls to the default arm.
        /// </summary>
        private string StepIcon => _step switch
        {
            0 => "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.57 14.86L22 13.43 20.57 12 17 15.57 8.43 7 12 3.43 10.57 2 9.14 3.43 7.71 2 5.57 4.14 4.14 2.71 2.71 4.14l1.43 1.43L2 7.71l1.43 1.43L2 10.57 3.43 12 7 8.43 15.57 17 12 20.57 13.43 22l1.43-1.43L16.29 22l2.14-2.14 1.43 1.43 1.43-1.43-1.43-1.43L22 16.29z\"/>",
            1 => "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m1.1-2H3.9c-.5 0-.9.4-.9.9v16.2c0 .4.4.9.9.9h16.2c.4 0 .9-.5.9-.9V3.9c0-.5-.5-.9-.9-.9zM11 7h6v2h-6V7zm0 4h6v2h-6v-2zm0 4h6v2h-6zM7 7h2v2H7zm0 4h2v2H7zm0 4h2v2H7z\"/>",
            _ => "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,5h-2V3H7v2H5C3.9,5,3,5.9,3,7v1c0,2.55,1.92,4.63,4.39,4.94c0.63,1.5,1.98,2.63,3.61,2.96V19H7v2h10v-2h-4v-3.1 c1.63-0.33,2.98-1.46,3.61-2.96C19.08,12.63,21,10.55,21,8V7C21,5.9,20.1,5,19,5z M5,8V7h2v3.82C5.84,10.4,5,9.3,5,8z M19,8 c0,1.3-0.84,2.4-2,2.82V7h2V8z\"/>",
        };

        /// <summary>
        /// Localized heading for each step. The discard arm covers step 2 the same way as in
        /// StepIcon, so the three properties always describe the same step.
        /// </summary>
        private string StepTitle => _step switch
        {
            0 => L["OnboardingStep1Title"].Value,
            1 => L["OnboardingStep2Title"].Value,
            _ => L["OnboardingStep3Title"].Value,
        };

        private string StepDesc => _step switch
        {
            0 => L["OnboardingStep1Desc"].Value,
            1 => L["OnboardingStep2Desc"].Value,
            _ => L["OnboardingStep3Desc"].Value,
        };

        /// <summary>
        /// Hand-written render tree. Each literal sequence number marks a fixed source position so
        /// Blazor's diff can match frames between renders. Keep the numbers unique and ascending
        /// within each builder, or the diff may pair up the wrong frames.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The page title is a ChildContent fragment with its own nested builder, so numbering
            // continues inside the lambda instead of restarting.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, CL["AppTitle"].Value);
                title.AddMarkupContent(3, " — ");
                title.AddContent(4, L["Onboarding"].Value);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n\r\n");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex flex-column align-center justify-center");
            builder.AddAttribute(8, "Style", "min-height: 70vh;");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex justify-end w-100 mb-4");
            // Skip link. Setting Href makes the button navigate to the root path whatever the
            // value of _step, without changing the step state.
            builder.OpenComponent<MudButton>(11);
            builder.AddComponentParameter(12, "Variant", Variant.Text);
            builder.AddComponentParameter(13, "Color", Color.Default);
            builder.AddComponentParameter(14, "Href", "/");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(skip =>
            {
                skip.AddContent(16, L["SkipIntro"].Value);
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n\r\n    ");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "d-flex gap-2 mb-6");
            // Draws one dot per step. Each pass reuses sequence numbers 20 and 21, so the diff
            // matches dots by position. For _step = 1, dot 1 gets a width of 24px and the primary
            // colour, while dots 0 and 2 stay 8px wide and grey.
            for (var i = 0; i < 3; i++)
            {
                var active = _step == i;
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "style",
                    $"width: {(active ? 24 : 8)}px; height: 8px; border-radius: 4px; " +
                    $"background: {(active ? "var(--mud-palette-primary)" : "rgba(0,0,0,0.15)")}; " +
                    "transition: width 300ms ease;");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(22, "\r\n\r\n    ");

            builder.OpenComponent<MudPaper>(23);
            builder.AddComponentParameter(24, "Class", "x-elevated pa-8 text-center");
            builder.AddComponentParameter(25, "Elevation", 0);
            builder.AddComponentParameter(26, "Style", "border-radius: 24px; max-width: 480px; width: 100%;");
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudIcon>(28);
                card.AddComponentParameter(29, "Icon", StepIcon);
                card.AddComponentParameter(30, "Style", "font-size: 5rem;");
                card.AddComponentParameter(31, "Color", Color.Primary);
                card.AddComponentParameter(32, "Class", "mb-4");
                card.CloseComponent();
                card.AddMarkupContent(33, "\r\n        ");

                card.OpenComponent<MudText>(34);
                card.AddComponentParameter(35, "Typo", Typo.h5);
                card.AddComponentParameter(36, "Style", "font-weight:800;");
                card.AddComponentParameter(37, "Class", "mb-3");
                card.AddAttribute(38, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(39, StepTitle);
                }));
                card.CloseComponent();
                card.AddMarkupContent(40, "\r\n        ");

                card.OpenComponent<MudText>(41);
                card.AddComponentParameter(42, "Typo", Typo.body1);
                card.AddComponentParameter(43, "Class", "mud-text-secondary mb-6");
                card.AddAttribute(44, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(45, StepDesc);
                }));
                card.CloseComponent();

                // Steps 0 and 1 show an advancing button and step 2 shows a navigation link. The
                // two buttons use separate sequence ranges, so they are treated as different
                // components when the branch flips.
                if (_step < 2)
                {
                    card.OpenComponent<MudButton>(46);
                    card.AddComponentParameter(47, "Variant", Variant.Filled);
                    card.AddComponentParameter(48, "Color", Color.Primary);
                    card.AddComponentParameter(49, "FullWidth", true);
                    card.AddComponentParameter(50, "Style", "border-radius: 14px; padding: 14px;");
                    // The callback is created with this as its receiver, so after _step++ runs
                    // Blazor re-renders this component. The card then shows the next step's icon,
                    // title and description.
                    card.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _step++; }));
                    card.AddAttribute(52, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddMarkupContent(53, "Next");
                    }));
                    card.CloseComponent();
                }
                else
                {
                    card.OpenComponent<MudButton>(54);
                    card.AddComponentParameter(55, "Variant", Variant.Filled);
                    card.AddComponentParameter(56, "Color", Color.Primary);
                    card.AddComponentParameter(57, "FullWidth", true);
                    card.AddComponentParameter(58, "Style", "border-radius: 14px; padding: 14px;");
                    // The final-step button navigates to the root path and leaves _step at 2.
                    card.AddComponentParameter(59, "Href", "/");
                    card.AddAttribute(60, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(61, L["GetStarted"].Value);
                    }));
                    card.CloseComponent();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
