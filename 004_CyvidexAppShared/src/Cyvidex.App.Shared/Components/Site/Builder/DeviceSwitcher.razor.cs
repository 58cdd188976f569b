/*
 * Renders the site builder's device picker as a MudBlazor button group with one button each for
 * desktop, tablet and phone, built directly on the render tree. The current choice comes in
 * through the Breakpoint parameter and goes out through BreakpointChanged, so a parent can bind
 * both as a pair. VariantFor chooses each button's look from that parameter, and each click goes
 * through SwitchAsync, which raises the callback only when the choice differs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Cyvidex.App.Shared.Resources.Components.Site;
using Cyvidex.Sites.Layout;

namespace Cyvidex.App.Shared.Components.Site.Builder;

public class DeviceSwitcher : ComponentBase
{
    /// <summary>
    /// Inline SVG markup handed to each button as its StartIcon.
    /// </summary>
    private const string DesktopIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20 3H4c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h6v2H8v2h8v-2h-2v-2h6c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2\"/></g>";
    private const string TabletIcon = "<path d=\"M18.5 0h-14C3.12 0 2 1.12 2 2.5v19C2 22.88 3.12 24 4.5 24h14c1.38 0 2.5-1.12 2.5-2.5v-19C21 1.12 19.88 0 18.5 0zm-7 23c-.83 0-1.5-.67-1.5-1.5s.67-1.5 1.5-1.5 1.5.67 1.5 1.5-.67 1.5-1.5 1.5zm7.5-4H4V3h15v16z\"/>";
    private const string PhoneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 1h-8C6.12 1 5 2.12 5 3.5v17C5 21.88 6.12 23 7.5 23h8c1.38 0 2.5-1.12 2.5-2.5v-17C18 2.12 16.88 1 15.5 1zm-4 21c-.83 0-1.5-.67-1.5-1.5s.67-1.5 1.5-1.5 1.5.67 1.5 1.5-.67 1.5-1.5 1.5zm4.5-4H7V4h9v14z\"/>";

    /// <summary>
    /// The component keeps no copy of its own, so the highlighted button always follows the last
    /// value the parent supplied.
    /// </summary>
    [Parameter, EditorRequired]
    public Breakpoint Breakpoint { get; set; }

    [Parameter]
    public EventCallback<Breakpoint> BreakpointChanged { get; set; }

    [Inject]
    private IStringLocalizer<SiteEditor> L { get; set; } = null!;

    /// <summary>
    /// The sequence numbers are fixed by hand and must stay unique and unchanged, because the
    /// renderer matches frames by them when diffing; reusing or shifting one makes it treat
    /// elements as replaced.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Class", "pa-1 d-inline-flex mb-2");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudBlazor.MudButtonGroup>(4);
            paper.AddComponentParameter(5, "Color", MudBlazor.Color.Primary);
            paper.AddComponentParameter(6, "Variant", MudBlazor.Variant.Outlined);
            paper.AddComponentParameter(7, "data-testid", "device-switcher");
            paper.AddAttribute(8, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<MudBlazor.MudButton>(9);
                group.AddComponentParameter(10, "StartIcon", DesktopIcon);
                group.AddComponentParameter(11, "Variant", VariantFor(Breakpoint.Desktop));
                group.AddComponentParameter(12, "data-testid", "device-switch-desktop");
                // Each lambda captures a fixed breakpoint for its button, and passing this as the
                // receiver makes this component re-render after the handler completes.
                group.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchAsync(Breakpoint.Desktop)));
                // The indexer returns a LocalizedString, and the cast takes its text, which is the
                // key itself when no resource matches.
                group.AddAttribute(14, "ChildContent", (RenderFragment)(button => button.AddContent(15, (string)L["DeviceDesktop"])));
                group.CloseComponent();
                group.AddMarkupContent(16, "\r\n    ");

                group.OpenComponent<MudBlazor.MudButton>(17);
                group.AddComponentParameter(18, "StartIcon", TabletIcon);
                group.AddComponentParameter(19, "Variant", VariantFor(Breakpoint.Tablet));
                group.AddComponentParameter(20, "data-testid", "device-switch-tablet");
                group.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchAsync(Breakpoint.Tablet)));
                group.AddAttribute(22, "ChildContent", (RenderFragment)(button => button.AddContent(23, (string)L["DeviceTablet"])));
                group.CloseComponent();
                group.AddMarkupContent(24, "\r\n    ");

                group.OpenComponent<MudBlazor.MudButton>(25);
                group.AddComponentParameter(26, "StartIcon", PhoneIcon);
                group.AddComponentParameter(27, "Variant", VariantFor(Breakpoint.Phone));
                group.AddComponentParameter(28, "data-testid", "device-switch-phone");
                group.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SwitchAsync(Breakpoint.Phone)));
                group.AddAttribute(30, "ChildContent", (RenderFragment)(button => button.AddContent(31, (string)L["DevicePhone"])));
                group.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private MudBlazor.Variant VariantFor(Breakpoint breakpoint)
    {
        // With Breakpoint set to Tablet, only the tablet button gets Filled and the other two get
        // Outlined, so a single button stands out whenever the value is one of the three.
        return Breakpoint == breakpoint ? MudBlazor.Variant.Filled : MudBlazor.Variant.Outlined;
    }

    private Task SwitchAsync(Breakpoint breakpoint)
    {
        // Clicking the button that is already selected returns a completed task without raising
        // BreakpointChanged, so the parent sees no change.
        if (breakpoint != Breakpoint)
        {
            return BreakpointChanged.InvokeAsync(breakpoint);
        }

        return Task.CompletedTask;
    }
}
