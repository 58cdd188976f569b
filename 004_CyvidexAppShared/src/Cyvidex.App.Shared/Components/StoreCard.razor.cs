/*
 * Renders a store badge as an outlined, rounded card. The top row holds an icon next to the title
 * and caption, and the actions area holds one button. IsDisabled chooses between an inert outlined
 * button showing DisabledLabel and a filled link button to StoreUrl that opens in a new target.
 * The component keeps no state, so its output follows directly from its parameters on each render.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using Cyvidex.Domain.Entities;
using Cyvidex.Shared.Dtos;
using Cyvidex.App.Shared;
using L = Cyvidex.App.Shared.Resources.Components.StoreCard;
using CL = Cyvidex.App.Shared.Resources.Common;

namespace Cyvidex.App.Shared.Components
{
    /// <summary>
    /// A designed App-Store / Google-Play badge that reserves the app's name as
    /// a distribution channel.
    /// </summary>
    public partial class StoreCard : ComponentBase
    {
        /// <summary>The platform name — "App Store" or "Google Play".</summary>
        [Parameter, EditorRequired] public string Title { get; set; } = "";

        /// <summary>Secondary line — typically availability.</summary>
        [Parameter, EditorRequired] public string Caption { get; set; } = "";

        /// <summary>Icon path.</summary>
        [Parameter, EditorRequired] public string Icon { get; set; } = "";

        /// <summary>Icon + link accent.</summary>
        [Parameter] public Color Color { get; set; } = Color.Primary;

        /// <summary>The store listing URL. Only used when this isn't disabled.</summary>
        [Parameter] public string StoreUrl { get; set; } = "";

        /// <summary>When true, renders as a quiet, non-interactive "coming soon" marker.</summary>
        [Parameter] public bool IsDisabled { get; set; }

        /// <summary>Copy shown in place of the button when <see cref="IsDisabled"/>.</summary>
        [Parameter] public string DisabledLabel { get; set; } = "Coming soon";

		/// <summary>
		/// The sequence numbers passed to the builder are fixed per call site; the diffing step
		/// relies on them to match frames between renders, so each position keeps its own number.
		/// </summary>
		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
__builder.OpenComponent<global::MudBlazor.MudCard>(0);
// Outlined plus the x-elevated and h-100 classes, with a 20px corner radius set inline, give the
// card its badge look; h-100 stretches it to its container's height.
__builder.AddAttribute(1, "Outlined", (object)(
true
));
__builder.AddAttribute(2, "Class", (object)(
"x-elevated h-100"
));
__builder.AddAttribute(3, "Style", (object)(
"border-radius: 20px;"
));
__builder.AddAttribute(4, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
__builder2.OpenComponent<global::MudBlazor.MudCardContent>(5);
__builder2.AddAttribute(6, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
// A horizontal stack, centered on the cross axis with spacing 3, places the icon beside the text
// block.
__builder3.OpenComponent<global::MudBlazor.MudStack>(7);
__builder3.AddAttribute(8, "Row", (object)(
true
));
__builder3.AddAttribute(9, "AlignItems", (object)(
global::MudBlazor.AlignItems.
Center
));
__builder3.AddAttribute(10, "Spacing", (object)(
3
));
__builder3.AddAttribute(11, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
// Icon is passed as MudIcon's icon value and tinted with the same Color accent that the enabled
// button uses, so both match.
__builder4.OpenComponent<global::MudBlazor.MudIcon>(12);
__builder4.AddAttribute(13, "Icon", (object)(
Icon
));
__builder4.AddAttribute(14, "Color", (object)(
Color
));
__builder4.AddAttribute(15, "Size", (object)(
global::MudBlazor.Size.
Large
));
__builder4.CloseComponent();
__builder4.AddMarkupContent(16, "\r\n            ");
// The div groups the title and caption into a single item of the row, next to the icon.
__builder4.OpenElement(17, "div");
__builder4.OpenComponent<global::MudBlazor.MudText>(18);
__builder4.AddAttribute(19, "Typo", (object)(
global::MudBlazor.Typo.
h6
));
__builder4.AddAttribute(20, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
__builder5.AddContent(21, 
Title
);
}
));
__builder4.CloseComponent();
__builder4.AddMarkupContent(22, "\r\n                ");
// The caption uses the caption typography and the secondary text color, so it reads as a quieter
// line below the title.
__builder4.OpenComponent<global::MudBlazor.MudText>(23);
__builder4.AddAttribute(24, "Typo", (object)(
global::MudBlazor.Typo.
caption
));
__builder4.AddAttribute(25, "Class", (object)(
"mud-text-secondary"
));
__builder4.AddAttribute(26, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
__builder5.AddContent(27, 
Caption
);
}
));
__builder4.CloseComponent();
__builder4.CloseElement();
}
));
__builder3.CloseComponent();
}
));
__builder2.CloseComponent();
__builder2.AddMarkupContent(28, "\r\n    ");
__builder2.OpenComponent<global::MudBlazor.MudCardActions>(29);
__builder2.AddAttribute(30, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
// When disabled, StoreUrl is ignored. The button is disabled, outlined and default-colored, and it
// shows DisabledLabel, which defaults to "Coming soon".
if (
IsDisabled
) {
__builder3.OpenComponent<global::MudBlazor.MudButton>(31);
__builder3.AddAttribute(32, "Disabled", (object)(
true
));
__builder3.AddAttribute(33, "Variant", (object)(
global::MudBlazor.Variant.
Outlined
));
__builder3.AddAttribute(34, "Color", (object)(
global::MudBlazor.Color.
Default
));
__builder3.AddAttribute(35, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
__builder4.AddContent(36, 
DisabledLabel
);
}
));
__builder3.CloseComponent();
}
else {
// When enabled, the button links to StoreUrl with target _blank, so the listing opens in a new
// browsing context.
__builder3.OpenComponent<global::MudBlazor.MudButton>(37);
__builder3.AddAttribute(38, "Href", (object)(
StoreUrl
));
__builder3.AddAttribute(39, "Target", (object)(
"_blank"
));
__builder3.AddAttribute(40, "Variant", (object)(
global::MudBlazor.Variant.
Filled
));
__builder3.AddAttribute(41, "Color", (object)(
Color
));
__builder3.AddAttribute(42, "EndIcon", (object)(
global::MudBlazor.Icons.Material.Filled.OpenInNew
));
// The label is built by concatenation. For example, with Title "Google Play" it reads "Get on
// Google Play".
__builder3.AddAttribute(43, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
__builder4.AddContent(44, 
"Get on " + Title
);
}
));
__builder3.CloseComponent();
}
}
));
__builder2.CloseComponent();
}
));
__builder.CloseComponent();
		}
    }
}
