namespace Cyvidex.App.Shared.Pages.Pt;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;

using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

/// <summary>
/// The PT‑admin landing page — the dashboard home for the
/// PT branch.
/// <para>
/// Renders a <see cref="Dashboard"/> component scoped to the
/// active organization (<c>"org:" + org id</c>), with links
/// to the client list and to the dashboard editor. Access is
/// gated by <see cref="PtAdminGuard"/>.
/// </para>
/// </summary>
[Route("/pt")]
public class PtDashboard : ComponentBase
{
    /// <summary>
    /// Kept as a single constant so the icon markup is written out only once.
    /// </summary>
    const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 3h8v8H3zm10 0h8v8h-8zM3 13h8v8H3zm15 0h-2v3h-3v2h3v3h2v-3h3v-2h-3z\"/>";

    /// <summary>Localizer for the browser/SSR title.</summary>
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;

    /// <summary>Ambient gym state.</summary>
    [Inject] private IActiveGymState GymState { get; set; } = default!;

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The title sits outside PtAdminGuard, so it is set even when the guard does not render
        // its content.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["PtDashboard"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<PtAdminGuard>(5);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(7);
            // Everything that needs the organization id is built inside this fragment, which
            // receives the id from ActiveOrgScope.
            guard.AddAttribute(8, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenElement(9, "div");
                scope.AddAttribute(10, "class", "d-flex justify-end gap-2 mb-2");

                scope.OpenComponent<MudButton>(11);
                scope.AddComponentParameter(12, "Href", "/pt/clients");
                scope.AddComponentParameter(13, "Variant", Variant.Text);
                scope.AddComponentParameter(14, "Size", Size.Small);
                scope.AddAttribute(15, "ChildContent", (RenderFragment)(label => label.AddContent(16, "Alle Klienten")));
                scope.CloseComponent();

                scope.OpenComponent<MudIconButton>(17);
                scope.AddComponentParameter(18, "Icon", EditIcon);
                scope.AddComponentParameter(19, "Href", "/pt/dashboard/edit");
                scope.AddAttribute(20, "data-testid", "edit-pt-dashboard");
                scope.AddAttribute(21, "aria-label", "Dashboard anpassen");
                scope.CloseComponent();

                scope.CloseElement();

                scope.OpenComponent<Dashboard>(22);
                // This key must match the one PtDashboardEdit passes to DashboardEditor, or the
                // editor changes a different layout than this page shows. The Guid uses its
                // default hyphenated form: "org:" followed by 36 characters.
                scope.AddComponentParameter(23, "Scope", $"org:{orgId}");
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
/// <summary>
/// Studio‑owner dashboard customizer for the PT landing page.
/// Scoped to the active organization (<c>"org:" + org id</c>);
/// returns to <c>/pt</c> when done.
/// </summary>
[Route("/pt/dashboard/edit")]
public class PtDashboardEdit : ComponentBase
{
    /// <summary>Ambient gym state.</summary>
    [Inject] private IActiveGymState GymState { get; set; } = default!;

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PtAdminGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<ActiveOrgScope>(2);
            guard.AddAttribute(3, "ChildContent", (RenderFragment<Guid>)(orgId => scope =>
            {
                scope.OpenComponent<DashboardEditor>(4);
                // Same "org:{id}" key as PtDashboard reads; ReturnUrl sends the user back to that
                // page when editing is done.
                scope.AddComponentParameter(5, "Scope", $"org:{orgId}");
                scope.AddComponentParameter(6, "ReturnUrl", "/pt");
                scope.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
