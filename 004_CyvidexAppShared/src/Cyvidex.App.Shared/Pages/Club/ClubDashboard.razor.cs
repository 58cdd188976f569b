/*
 * Renders the /club page: first a browser title built from localized strings, then, inside
 * ClubGuard and ActiveOrgScope, a toolbar with a members link and an edit button. Below the
 * toolbar comes a Dashboard scoped to the org Guid that ActiveOrgScope supplies. The scope string
 * built here matches the one ClubDashboardEdit passes to DashboardEditor, so the view and the
 * editor receive identical scope values.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Pages.Club;

[Route("/club")]
public class ClubDashboard : ComponentBase
{
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IActiveGymState GymState { get; set; } = null!;

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diffing can match frames between renders.
    /// Each number must stay constant for its source position, not be computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // PageTitle sets the document title from three content pieces joined in order: AppTitle, a
        // dash, then ClubDashboard, each looked up through the Common localizer.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["ClubDashboard"].Value);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");
        builder.OpenComponent<ClubGuard>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(8);
            // The template receives the org Guid from ActiveOrgScope; both the toolbar and the
            // Dashboard below are built inside it, so they appear only where ActiveOrgScope
            // renders its child content.
            guard.AddAttribute(9, "ChildContent", (RenderFragment<Guid>)(orgId => content =>
            {
                content.OpenElement(10, "div");
                content.AddAttribute(11, "class", "d-flex justify-end gap-2 mb-2");
                content.OpenComponent<MudButton>(12);
                content.AddComponentParameter(13, "Href", "/club/members");
                content.AddComponentParameter(14, "Variant", Variant.Text);
                content.AddComponentParameter(15, "Size", Size.Small);
                content.AddAttribute(16, "ChildContent", (RenderFragment)(label =>
                {
                    label.AddContent(17, "Alle Mitglieder");
                }));
                content.CloseComponent();
                content.AddMarkupContent(18, "\r\n            ");
                content.OpenComponent<MudIconButton>(19);
                content.AddComponentParameter(20, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 3h8v8H3zm10 0h8v8h-8zM3 13h8v8H3zm15 0h-2v3h-3v2h3v3h2v-3h3v-2h-3z\"/>");
                // Points to the route of ClubDashboardEdit, whose ReturnUrl leads back to this
                // page.
                content.AddComponentParameter(21, "Href", "/club/dashboard/edit");
                content.AddComponentParameter(22, "data-testid", "edit-club-dashboard");
                content.AddComponentParameter(23, "aria-label", "Dashboard anpassen");
                content.CloseComponent();
                content.CloseElement();
                content.AddMarkupContent(24, "\r\n        ");
                content.OpenComponent<Dashboard>(25);
                // The interpolation formats the Guid in its default hyphenated 36-character form
                // after the "org:" prefix. It must stay identical to the scope string the editor
                // page builds.
                content.AddComponentParameter(26, "Scope", $"org:{orgId}");
                content.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
