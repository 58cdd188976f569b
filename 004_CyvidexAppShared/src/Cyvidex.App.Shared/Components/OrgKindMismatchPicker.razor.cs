/*
 * Renders an overlay that is always visible, holding a card with a localized prompt and a dense
 * list of the supplied location choices. BuildRenderTree builds the overlay and card, then
 * delegates the card's body to BuildPaperContent, which loops over Choices and emits one clickable
 * list item per entry. Clicking an item raises OnChosen with that entry. The component keeps no
 * selection state of its own, so what follows depends on whoever binds the callback.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Shown when the user has org location(s) but none match the app variant.
/// Lets them switch to a valid location; the parent handles
/// persisting and reloading.
/// </summary>
public class OrgKindMismatchPicker : ComponentBase
{
    private const string LocationIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C8.13 2 5 5.13 5 9c0 5.25 7 13 7 13s7-7.75 7-13c0-3.87-3.13-7-7-7zm0 9.5c-1.38 0-2.5-1.12-2.5-2.5s1.12-2.5 2.5-2.5 2.5 1.12 2.5 2.5-1.12 2.5-2.5 2.5z\"/>";

    /// <summary>
    /// Defaults to an empty array so an unbound parameter never reaches the loop as null. An empty
    /// list renders the prompt with no items.
    /// </summary>
    [Parameter, EditorRequired] public IReadOnlyList<OrgLocationDto> Choices { get; set; } = System.Array.Empty<OrgLocationDto>();
    /// <summary>
    /// If unbound, invoking it completes without doing anything, so clicks have no effect.
    /// </summary>
    [Parameter] public EventCallback<OrgLocationDto> OnChosen { get; set; }

    [Inject] private IStringLocalizer<Common> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudOverlay>(0);
        // Fixed at true, so the overlay shows whenever this component is rendered. The parent
        // hides it by leaving the component out.
        builder.AddComponentParameter(1, "Visible", true);
        builder.AddComponentParameter(2, "DarkBackground", true);
        builder.AddComponentParameter(3, "ZIndex", 9999);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(overlay =>
        {
            overlay.OpenComponent<MudPaper>(5);
            overlay.AddComponentParameter(6, "Class", "pa-6");
            overlay.AddComponentParameter(7, "Style", "max-width: 420px;");
            // Method group converted to a RenderFragment. Its sequence numbers continue from 9
            // inside BuildPaperContent.
            overlay.AddAttribute(8, "ChildContent", (RenderFragment)BuildPaperContent);
            overlay.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildPaperContent(RenderTreeBuilder paper)
    {
        paper.OpenComponent<MudText>(9);
        paper.AddComponentParameter(10, "Typo", Typo.h6);
        paper.AddComponentParameter(11, "Class", "mb-2");
        paper.AddAttribute(12, "ChildContent", (RenderFragment)(text => text.AddContent(13, L["WhichLocationTitle"].Value)));
        paper.CloseComponent();
        paper.AddMarkupContent(14, "\r\n        ");

        paper.OpenComponent<MudText>(15);
        paper.AddComponentParameter(16, "Typo", Typo.body2);
        paper.AddComponentParameter(17, "Class", "mb-4");
        paper.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, L["WhichLocationBody"].Value)));
        paper.CloseComponent();
        paper.AddMarkupContent(20, "\r\n        ");

        paper.OpenComponent<MudList<OrgLocationDto>>(21);
        paper.AddComponentParameter(22, "Dense", true);
        paper.AddAttribute(23, "ChildContent", (RenderFragment)(list =>
        {
            // Every iteration reuses sequence numbers 24 to 28, so items are matched by position
            // when the list re-renders.
            foreach (var choice in Choices)
            {
                list.OpenComponent<MudListItem<OrgLocationDto>>(24);
                list.AddComponentParameter(25, "Icon", LocationIcon);
                // foreach gives each iteration its own choice variable, so each lambda raises
                // OnChosen with its own entry. Passing this as the receiver re-renders this
                // component after the handler runs.
                list.AddComponentParameter(26, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChosen.InvokeAsync(choice)));
                list.AddAttribute(27, "ChildContent", (RenderFragment)(item => item.AddContent(28, choice.Name)));
                list.CloseComponent();
            }
        }));
        paper.CloseComponent();
    }
}
