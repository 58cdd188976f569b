/*
 * Defines two practice pages that share one nesting: PracticeGuard wraps ActiveOrgScope, whose
 * child template receives the org id and turns it into a scope string of the form org:{id}.
 * PracticeDashboard sets the browser title, renders a row of links and an icon button leading to
 * PracticeDashboardEdit, then shows Dashboard for that scope. PracticeDashboardEdit renders
 * DashboardEditor for the same scope string and gives it /practice as its return address, so the
 * editor and the dashboard work on the same scope key.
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

namespace Cyvidex.App.Shared.Pages.Practice;

/// <summary>
/// Praxis-Arbeitsstart: Dashboard im Praxis-Kontext (<c>org:{orgId}</c> aus
/// <see cref="ActiveOrgScope"/>); Kurz-Nav (Patienten, Abrechnung) + Anpassen-Icon, hinter PracticeGuard.
/// </summary>
[Route("/practice")]
public class PracticeDashboard : ComponentBase
{
    /// <summary>
    /// Localizer over the Common resource, used only to build the browser title from the AppTitle
    /// and PracticeDashboard entries.
    /// </summary>
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IActiveGymState GymState { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // PageTitle is a sibling of the guard rather than its child, so the title is emitted
        // whatever the guard renders for its own content.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["PracticeDashboard"].Value);
        }));
        builder.CloseComponent();
        // Whitespace markup between title and guard, as Razor emits for blank lines; each call
        // site uses its own fixed literal sequence number so the renderer can diff frames across
        // renders.
        builder.AddMarkupContent(5, "\r\n\r\n");
        builder.OpenComponent<PracticeGuard>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(8);
            guard.AddAttribute(9, "ChildContent", (RenderFragment<Guid>)(orgId => content =>
            {
                // Right-aligned flex row with small gaps that holds the two text links and the
                // edit icon above the dashboard.
                content.OpenElement(10, "div");
                content.AddAttribute(11, "class", "d-flex justify-end gap-2 mb-2");

                content.OpenComponent<MudButton>(12);
                content.AddComponentParameter(13, "Href", "/practice/patients");
                content.AddComponentParameter(14, "Variant", Variant.Text);
                content.AddComponentParameter(15, "Size", Size.Small);
                content.AddAttribute(16, "ChildContent", (RenderFragment)(label => label.AddContent(17, "Alle Patienten")));
                content.CloseComponent();
                content.AddMarkupContent(18, "\r\n            ");

                content.OpenComponent<MudButton>(19);
                content.AddComponentParameter(20, "Href", "/practice/billing");
                content.AddComponentParameter(21, "Variant", Variant.Text);
                content.AddComponentParameter(22, "Size", Size.Small);
                content.AddAttribute(23, "ChildContent", (RenderFragment)(label => label.AddContent(24, "Abrechnung")));
                content.CloseComponent();
                content.AddMarkupContent(25, "\r\n            ");

                content.OpenComponent<MudIconButton>(26);
                // Icon takes raw SVG path markup as a string, the same form MudBlazor's icon
                // constants use.
                content.AddComponentParameter(27, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 3h8v8H3zm10 0h8v8h-8zM3 13h8v8H3zm15 0h-2v3h-3v2h3v3h2v-3h3v-2h-3z\"/>");
                // Leads to PracticeDashboardEdit, whose ReturnUrl points back to this page's
                // route.
                content.AddComponentParameter(28, "Href", "/practice/dashboard/edit");
                content.AddComponentParameter(29, "data-testid", "edit-practice-dashboard");
                content.AddComponentParameter(30, "aria-label", "Dashboard anpassen");
                content.CloseComponent();

                content.CloseElement();
                content.AddMarkupContent(31, "\r\n        ");

                content.OpenComponent<Dashboard>(32);
                // Scope key built from the org id in Guid's default format, e.g.
                // 0f8fad5b-d9cb-469f-a165-70867728950e gives
                // org:0f8fad5b-d9cb-469f-a165-70867728950e; the edit page builds the identical
                // string.
                content.AddComponentParameter(33, "Scope", $"org:{orgId}");
                content.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}

/// <summary>
/// Praxis-Arbeitsstart — Anpassen: eigenes Leaf-Page neben <see cref="PracticeDashboard"/>;
/// Anpassen-Icon → diese Seite (Editor im Praxis-org-Scope), Rückkehr nach <c>/practice</c>.
/// </summary>
[Route("/practice/dashboard/edit")]
public class PracticeDashboardEdit : ComponentBase
{
    [Inject] private IActiveGymState GymState { get; set; } = default!;

    /// <summary>
    /// Same guard and scope nesting as the dashboard, but without a title or navigation row; only
    /// the editor is rendered.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PracticeGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => content =>
            {
                content.OpenComponent<DashboardEditor>(4);
                content.AddComponentParameter(5, "Scope", $"org:{orgId}");
                // Passed to the editor as the place to return to; it is the route of
                // PracticeDashboard.
                content.AddComponentParameter(6, "ReturnUrl", "/practice");
                content.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
