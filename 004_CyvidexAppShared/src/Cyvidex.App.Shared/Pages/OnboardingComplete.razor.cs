/*
 * Chooses between a success view and a canceled view based on whether the current URL carries a
 * non-blank session_id query parameter. OnInitializedAsync reads that parameter once through
 * GetQueryParam and stores it in _sessionId, and IsSuccess derives the branch from that field.
 * BuildRenderTree uses IsSuccess for both the browser title and the card. On success it shows a
 * spinner, activating text and a dashboard link; otherwise it shows a warning icon, canceled text
 * and a link to /signup. The page is wrapped in SignupLayout.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Layout;
using Cyvidex.App.Shared.Resources;

namespace Cyvidex.App.Shared.Pages
{
    [Layout(typeof(SignupLayout))]
    [Route("/onboarding/complete")]
    public class OnboardingComplete : ComponentBase
    {
        [Inject]
        private NavigationManager Nav { get; set; }

        [Inject]
        private IStringLocalizer<Resources.Common> CL { get; set; }

        [Inject]
        private IStringLocalizer<Resources.Pages.OnboardingComplete> L { get; set; }

        /// <summary>
        /// Null until initialization finds a non-blank session_id. Its presence, not its content,
        /// decides which view renders.
        /// </summary>
        private string? _sessionId;

        private bool IsSuccess => _sessionId is not null;

        /// <summary>
        /// Runs once per component instance before the first render. Because it completes
        /// synchronously, the first render already reflects the parsed value. A later navigation
        /// that reuses this instance does not run it again.
        /// </summary>
        protected override Task OnInitializedAsync()
        {
            var sessionIdParam = GetQueryParam(Nav.Uri, "session_id");
            // Blank or whitespace-only values, such as session_id= or session_id=%20 after
            // unescaping, leave _sessionId null and produce the canceled view.
            if (!string.IsNullOrWhiteSpace(sessionIdParam))
            {
                _sessionId = sessionIdParam;
            }

            return Task.CompletedTask;

        }

        /// <summary>
        /// Splits everything after the first '?' on '&amp;'. It returns the unescaped value of the
        /// first pair whose unescaped name equals key, ignoring case, or null when there is no
        /// query or no match. For "?a=1&amp;Session_ID=ab%20c", the pair "a=1" is skipped by name
        /// and "Session_ID=ab%20c" matches, returning "ab c".
        /// </summary>
        private static string? GetQueryParam(string url, string key)
        {
            var queryStart = url.IndexOf('?');
            if (queryStart < 0) return null;

            foreach (var part in url[(queryStart + 1)..].Split('&'))
            {
                var eqIdx = part.IndexOf('=');
                // Pairs without '=', such as a bare flag, are skipped, so a key that appears only
                // as a flag yields null.
                if (eqIdx < 0) continue;

                // Only the first '=' separates name from value, so "k=x=y" yields "x=y".
                // Uri.UnescapeDataString decodes percent escapes but leaves '+' unchanged rather
                // than turning it into a space.
                var k = Uri.UnescapeDataString(part[..eqIdx]);
                if (string.Equals(k, key, StringComparison.OrdinalIgnoreCase))
                    return Uri.UnescapeDataString(part[(eqIdx + 1)..]);
            }

            return null;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, CL["AppTitle"].Value);
                title.AddMarkupContent(3, " — ");
                // The title follows the same IsSuccess test as the card, so the two always agree.
                title.AddContent(4, IsSuccess ? L["Activating"].Value : L["Canceled"].Value);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n\r\n");

            builder.OpenComponent<MudContainer>(6);
            builder.AddComponentParameter(7, "MaxWidth", MaxWidth.Small);
            builder.AddComponentParameter(8, "Class", "d-flex flex-column align-center justify-center");
            builder.AddComponentParameter(9, "Style", "min-height: 70vh;");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudPaper>(11);
                container.AddComponentParameter(12, "Class", "x-elevated pa-10 text-center");
                container.AddComponentParameter(13, "Elevation", 0);
                container.AddComponentParameter(14, "Style", "border-radius: 24px; max-width: 480px; width: 100%;");
                container.AddAttribute(15, "ChildContent", (RenderFragment)(card =>
                {
                    // The two branches use disjoint sequence ranges, 16 to 36 and 37 to 57. Blazor
                    // therefore treats their frames as different content rather than patching one
                    // into the other.
                    if (IsSuccess)
                    {
                        // Indeterminate spinner: no progress value is tracked, so it simply
                        // animates.
                        card.OpenComponent<MudProgressCircular>(16);
                        card.AddComponentParameter(17, "Indeterminate", true);
                        card.AddComponentParameter(18, "Color", Color.Primary);
                        card.AddComponentParameter(19, "Size", Size.Large);
                        card.AddComponentParameter(20, "Class", "mb-6");
                        card.CloseComponent();
                        card.AddMarkupContent(21, "\r\n            ");

                        card.OpenComponent<MudText>(22);
                        card.AddComponentParameter(23, "Typo", Typo.h5);
                        card.AddComponentParameter(24, "Style", "font-weight:800;");
                        card.AddComponentParameter(25, "Class", "mb-3");
                        card.AddAttribute(26, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(27, L["Activating"].Value);
                        }));
                        card.CloseComponent();
                        card.AddMarkupContent(28, "\r\n            ");

                        card.OpenComponent<MudButton>(29);
                        card.AddComponentParameter(30, "Variant", Variant.Filled);
                        card.AddComponentParameter(31, "Color", Color.Primary);
                        card.AddComponentParameter(32, "FullWidth", true);
                        card.AddComponentParameter(33, "Style", "border-radius: 14px; padding: 14px; margin-top: 24px;");
                        card.AddComponentParameter(34, "Href", "/");
                        card.AddAttribute(35, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(36, L["GoToDashboard"].Value);
                        }));
                        card.CloseComponent();
                    }
                    else
                    {
                        card.OpenComponent<MudIcon>(37);
                        // Inline SVG path markup for the icon, shown in the warning colour.
                        card.AddComponentParameter(38, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm5 13.59L15.59 17 12 13.41 8.41 17 7 15.59 10.59 12 7 8.41 8.41 7 12 10.59 15.59 7 17 8.41 13.41 12 17 15.59z\"/>");
                        card.AddComponentParameter(39, "Color", Color.Warning);
                        card.AddComponentParameter(40, "Size", Size.Large);
                        card.AddComponentParameter(41, "Class", "mb-4");
                        card.CloseComponent();
                        card.AddMarkupContent(42, "\r\n            ");

                        card.OpenComponent<MudText>(43);
                        card.AddComponentParameter(44, "Typo", Typo.h5);
                        card.AddComponentParameter(45, "Style", "font-weight:800;");
                        card.AddComponentParameter(46, "Class", "mb-3");
                        card.AddAttribute(47, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(48, L["Canceled"].Value);
                        }));
                        card.CloseComponent();
                        card.AddMarkupContent(49, "\r\n            ");

                        card.OpenComponent<MudButton>(50);
                        card.AddComponentParameter(51, "Variant", Variant.Filled);
                        card.AddComponentParameter(52, "Color", Color.Primary);
                        card.AddComponentParameter(53, "FullWidth", true);
                        card.AddComponentParameter(54, "Style", "border-radius: 14px; padding: 14px; margin-top: 24px;");
                        // The canceled view sends the user back to /signup, while the success view
                        // links to the root path.
                        card.AddComponentParameter(55, "Href", "/signup");
                        card.AddAttribute(56, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(57, L["TryAgain"].Value);
                        }));
                        card.CloseComponent();
                    }
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
