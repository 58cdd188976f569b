/*
 * Shows the membership summary returned by GetMyMembershipAsync for one gym. It works in three
 * steps: it resolves a gym id, fetches the summary once in OnInitializedAsync, and then renders a
 * progress bar, an empty state, or a summary card followed by an entitlement list. _loading and
 * _summary are the only state. They are written during initialization and read by RenderContent,
 * whose checks guard the helper render methods. The summary is fetched only during initialization,
 * so a later change to OrgId or the active gym does not refetch it for the same component
 * instance.
 */
namespace Cyvidex.App.Shared.Pages.My
{
    [Microsoft.AspNetCore.Components.Route("/my/membership")]
    public class MyMembership : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.Parameter]
        public System.Nullable<System.Guid> OrgId { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.Extensions.Logging.ILogger<MyMembership> Logger { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private Cyvidex.App.Shared.Services.IActiveGymState ActiveGym { get; set; }
        [Microsoft.AspNetCore.Components.Inject]
        private Cyvidex.App.Shared.Services.ICyvidexApiClient Api { get; set; }
        /// <summary>
        /// Stays null until the fetch returns, and stays null if no gym id resolves. RenderContent
        /// treats null the same as a summary with no package.
        /// </summary>
        private Cyvidex.Shared.Dtos.MembershipSummaryDto _summary;
        /// <summary>
        /// Starts true because Blazor renders once while OnInitializedAsync is still awaiting the
        /// API. That render then shows the progress bar instead of reading a null summary.
        /// </summary>
        private bool _loading = true;
        protected override async System.Threading.Tasks.Task OnInitializedAsync()
        {
            // Precedence is the OrgId parameter, then the active gym, then Guid.Empty. With OrgId
            // null and ActiveGymId set, that gym is used. With both null, the result is Guid.Empty
            // and the API call below is skipped.
            var gymId = OrgId ?? ActiveGym.ActiveGymId ?? System.Guid.Empty;
            if (gymId != System.Guid.Empty)
            {
                _summary = await Api.GetMyMembershipAsync(gymId);
            };
            // Cleared after the fetch, or at once when no gym resolved. Blazor renders again when
            // OnInitializedAsync completes, so RenderContent then takes the empty-state or summary
            // branch.
            _loading = false;
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(title =>
                title.AddContent(2, CL["NavMyMembership"].Value)));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");
            builder.OpenComponent<Cyvidex.App.Shared.Components.PageShell>(4);
            builder.AddComponentParameter(5, "Title", CL["NavMyMembership"].Value);
            // Passing RenderContent as the fragment means the branch is chosen each time PageShell
            // renders its child content, using the current _loading and _summary.
            builder.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)RenderContent);
            builder.CloseComponent();
        }

        private void RenderContent(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            if (_loading)
            {
                builder.OpenComponent<MudBlazor.MudProgressLinear>(7);
                builder.AddComponentParameter(8, "Indeterminate", true);
                builder.AddComponentParameter(9, "Color", MudBlazor.Color.Primary);
                builder.CloseComponent();
                return;
            }

            // A summary without a MembershipPackageId is shown the same as no summary. Past this
            // check, RenderSummary and RenderEntitlements can rely on a non-null _summary.
            if (_summary == null || !_summary.MembershipPackageId.HasValue)
            {
                builder.OpenComponent<Cyvidex.App.Shared.Components.EmptyState>(10);
                builder.AddComponentParameter(11, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 2H4c-1.11 0-2 .89-2 2v11c0 1.11.89 2 2 2h4v5l4-2 4 2v-5h4c1.11 0 2-.89 2-2V4c0-1.11-.89-2-2-2zm0 13H4v-2h16v2zm0-5H4V4h16v6z\"/>");
                builder.AddComponentParameter(12, "Message", CL["MembershipNone"].Value);
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudBlazor.MudPaper>(13);
            builder.AddComponentParameter(14, "Outlined", true);
            builder.AddComponentParameter(15, "Class", "pa-4 mb-4");
            builder.AddComponentParameter(16, "data-testid", "membership-summary");
            builder.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)RenderSummary);
            builder.CloseComponent();

            builder.OpenComponent<MudBlazor.MudList<string>>(27);
            builder.AddAttribute(28, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)RenderEntitlements);
            builder.CloseComponent();
        }

        private void RenderSummary(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudText>(18);
            builder.AddComponentParameter(19, "Typo", MudBlazor.Typo.h6);
            builder.AddAttribute(20, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(name =>
                name.AddContent(21, _summary.PackageName)));
            builder.CloseComponent();

            // The period line appears only when both PeriodStart and PeriodEnd have values, and
            // the pattern match also unwraps them. Each is converted to local time. The start is
            // formatted as day and abbreviated month, the end adds the year, and both become
            // format arguments of MembershipThisPeriod.
            if (_summary.PeriodStart is System.DateTimeOffset periodStart && _summary.PeriodEnd is System.DateTimeOffset periodEnd)
            {
                builder.OpenComponent<MudBlazor.MudText>(22);
                builder.AddComponentParameter(23, "Typo", MudBlazor.Typo.button);
                builder.AddComponentParameter(24, "Class", "mud-text-secondary");
                builder.AddAttribute(25, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(period =>
                    period.AddContent(26, CL["MembershipThisPeriod",
                        periodStart.ToLocalTime().ToString("dd MMM"),
                        periodEnd.ToLocalTime().ToString("dd MMM yyyy")].Value)));
                builder.CloseComponent();
            }
        }

        private void RenderEntitlements(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            // Renders one list item per entitlement, in the order the DTO holds them. An empty
            // collection produces an empty list.
            foreach (var entitlement in _summary.Entitlements)
            {
                builder.OpenComponent<MudBlazor.MudListItem<string>>(29);
                // The lambda captures the foreach variable. C# gives each iteration its own
                // variable, so each deferred fragment renders its own entitlement.
                builder.AddAttribute(30, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(item => RenderEntitlement(item, entitlement)));
                builder.CloseComponent();
            }
        }

        private void RenderEntitlement(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder, Cyvidex.Shared.Dtos.MembershipEntitlementSummaryDto entitlement)
        {
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "d-flex justify-space-between align-center");

            builder.OpenComponent<MudBlazor.MudText>(33);
            builder.AddComponentParameter(34, "Typo", MudBlazor.Typo.body1);
            builder.AddAttribute(35, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(service =>
                service.AddContent(36, entitlement.ServiceName ?? entitlement.ServiceCategory)));
            builder.CloseComponent();

            builder.AddMarkupContent(37, "\r\n                            ");

            builder.OpenComponent<MudBlazor.MudChip<string>>(38);
            // Remaining 3 gives Success; Remaining 0 or below gives Default.
            builder.AddComponentParameter(39, "Color", (MudBlazor.Color?)(entitlement.Remaining > 0 ? MudBlazor.Color.Success : MudBlazor.Color.Default));
            builder.AddComponentParameter(40, "Size", (MudBlazor.Size?)MudBlazor.Size.Small);
            builder.AddAttribute(41, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(chip =>
                chip.AddContent(42, CL["MembershipEntitlementLeft", entitlement.Remaining, entitlement.QuantityPerPeriod].Value)));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
#pragma warning restore 1591
