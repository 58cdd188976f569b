/*
 * Renders the club members page: a localized browser title, then ClubGuard wrapping a PageShell
 * whose content is a paged data grid of organisation members. The grid pulls each page through
 * LoadPageAsync, which asks the API for the members of the active gym. Desktop columns and the
 * grid's mobile template share the Avatar, RoleChip and AdminActions fragments, so both layouts
 * show the same data. When an admin action reports a change, RefreshAsync reloads the grid through
 * the reference kept in _grid. Administrator status, read from the member's role flags, sets both
 * the avatar colour and the chip style.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Admin;
using Cyvidex.App.Shared.Components.Data;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Club;

[Route("/club/members")]
public class ClubMembers : ComponentBase
{
    /// <summary>
    /// Inner SVG markup, with no outer svg element, passed unchanged to EmptyState as its Icon when
    /// the grid has no rows.
    /// </summary>
    private const string GroupsIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M12,12.75c1.63,0,3.07,0.39,4.24,0.9c1.08,0.48,1.76,1.56,1.76,2.73L18,18H6l0-1.61c0-1.18,0.68-2.26,1.76-2.73 C8.93,13.14,10.37,12.75,12,12.75z M4,13c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C2,12.1,2.9,13,4,13z M5.13,14.1 C4.76,14.04,4.39,14,4,14c-0.99,0-1.93,0.21-2.78,0.58C0.48,14.9,0,15.62,0,16.43V18l4.5,0v-1.61C4.5,15.56,4.73,14.78,5.13,14.1z M20,13c1.1,0,2-0.9,2-2c0-1.1-0.9-2-2-2s-2,0.9-2,2C18,12.1,18.9,13,20,13z M24,16.43c0-0.81-0.48-1.53-1.22-1.85 C21.93,14.21,20.99,14,20,14c-0.39,0-0.76,0.04-1.13,0.1c0.4,0.68,0.63,1.46,0.63,2.29V18l4.5,0V16.43z M12,6c1.66,0,3,1.34,3,3 c0,1.66-1.34,3-3,3s-3-1.34-3-3C9,7.34,10.34,6,12,6z\"/></g>";

    /// <summary>
    /// Set by the reference capture in RenderGrid once the grid renders, and null before then;
    /// RefreshAsync depends on it.
    /// </summary>
    private CyvidexDataGrid<OrgMemberRowDto>? _grid;

    [Inject] private ILogger<ClubMembers> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Pages.Club.ClubMembers> L { get; set; } = default!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(0, CL["AppTitle"].Value);
            title.AddMarkupContent(1, " — ");
            title.AddContent(2, L["ClubMembers"].Value);
        }));
        builder.CloseComponent();

        // Sequence numbers continue at 2 and 3 after the PageTitle frames so that every frame in
        // this method keeps a distinct, stable number for render diffing.
        builder.OpenComponent<ClubGuard>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(0);
            guard.AddComponentParameter(1, "Title", L["ClubMembers"].Value);
            guard.AddComponentParameter(2, "Subtitle", L["MembersSubtitle"].Value);
            // The RenderGrid method group is converted to a RenderFragment, so the grid is built
            // inside PageShell only when PageShell renders its content.
            guard.AddAttribute(3, "ChildContent", (RenderFragment)RenderGrid);
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CyvidexDataGrid<OrgMemberRowDto>>(0);
        // The grid calls this delegate itself with its own paging request and cancellation token;
        // the page never fetches rows directly.
        builder.AddComponentParameter(1, "Load", new Func<PagedRequest, CancellationToken, Task<PagedResult<OrgMemberRowDto>>>(LoadPageAsync));
        builder.AddComponentParameter(2, "TestId", "member-row");
        builder.AddAttribute(3, "Columns", (RenderFragment)RenderColumns);
        builder.AddAttribute(4, "MobileTemplate", (RenderFragment<OrgMemberRowDto>)RenderMobileMember);
        builder.AddAttribute(5, "EmptyContent", (RenderFragment)(empty =>
        {
            empty.OpenComponent<EmptyState>(0);
            empty.AddComponentParameter(1, "Icon", GroupsIcon);
            empty.AddComponentParameter(2, "Message", L["NoMembers"].Value);
            empty.CloseComponent();
        }));
        // Added after all of the grid's attributes, because Blazor requires reference captures to
        // follow attributes on a component frame.
        builder.AddComponentReferenceCapture(6, value => _grid = (CyvidexDataGrid<OrgMemberRowDto>)value);
        builder.CloseComponent();
    }

    private void RenderColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<OrgMemberRowDto>>(0);
        builder.AddComponentParameter(1, "Title", L["MemberName"].Value);
        // Sorting on this column compares members by DisplayName.
        builder.AddComponentParameter(2, "SortBy", new Func<OrgMemberRowDto, object>(m => m.DisplayName));
        builder.AddAttribute(3, "CellTemplate", (RenderFragment<CellContext<OrgMemberRowDto>>)(context => cell =>
        {
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "class", "d-flex align-center gap-2");
            cell.AddContent(2, Avatar(context.Item));
            cell.OpenComponent<MudText>(3);
            cell.AddComponentParameter(4, "Typo", Typo.body2);
            cell.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, context.Item.DisplayName)));
            cell.CloseComponent();
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<OrgMemberRowDto, string>>(4);
        // A null email is shown as a dash, so the column never renders an empty cell.
        builder.AddComponentParameter(5, "Property", (Expression<Func<OrgMemberRowDto, string>>)(m => m.Email ?? "—"));
        builder.AddComponentParameter(6, "Title", L["Email"].Value);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<OrgMemberRowDto, string>>(7);
        // Converts JoinedAt to the viewer's local time and formats it as an abbreviated month, a
        // day with no leading zero and a four-digit year, using the current culture's month names.
        builder.AddComponentParameter(8, "Property", (Expression<Func<OrgMemberRowDto, string>>)(m => m.JoinedAt.ToLocalTime().ToString("MMM d, yyyy")));
        builder.AddComponentParameter(9, "Title", L["JoinedDate"].Value);
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<OrgMemberRowDto>>(10);
        builder.AddComponentParameter(11, "Title", L["Role"].Value);
        builder.AddAttribute(12, "CellTemplate", (RenderFragment<CellContext<OrgMemberRowDto>>)(context => RoleChip(context.Item)));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<OrgMemberRowDto>>(13);
        // The actions column has no Title, so its header stays blank.
        builder.AddAttribute(14, "CellTemplate", (RenderFragment<CellContext<OrgMemberRowDto>>)(context => AdminActions(context.Item)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Mobile row layout: an outer flex row holds the avatar with name and caption on the left and
    /// the role chip on the right; the admin actions are added after that row closes, so they sit
    /// below it.
    /// </summary>
    private RenderFragment RenderMobileMember(OrgMemberRowDto member) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex justify-space-between align-center gap-2");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "d-flex align-center gap-2");
        builder.AddContent(4, Avatar(member));
        builder.OpenElement(5, "div");
        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.body1);
        builder.AddComponentParameter(8, "Style", "font-weight:600;");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(0, member.DisplayName)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(10);
        builder.AddComponentParameter(11, "Typo", Typo.caption);
        builder.AddComponentParameter(12, "Class", "mud-text-secondary");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(0, member.Email ?? "—");
            text.AddContent(1, " · ");
            // Uses the same local-time date format as the desktop JoinedDate column, so both
            // layouts show the same text.
            text.AddContent(2, member.JoinedAt.ToLocalTime().ToString("MMM d, yyyy"));
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddContent(14, RoleChip(member));
        builder.CloseElement();
        builder.AddContent(15, AdminActions(member));
    };

    private RenderFragment Avatar(OrgMemberRowDto member) => builder =>
    {
        builder.OpenComponent<MudAvatar>(0);
        builder.AddComponentParameter(1, "Size", Size.Small);
        // Administrators get the Secondary colour and everyone else Primary, matching the colours
        // RoleChip uses.
        builder.AddComponentParameter(2, "Color", IsAdministrator(member) ? Color.Secondary : Color.Primary);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
            content.AddContent(0, member.DisplayName.Length > 0 ? member.DisplayName[0] : '?')));
        builder.CloseComponent();
    };

    private RenderFragment RoleChip(OrgMemberRowDto member) => builder =>
    {
        // Each branch uses its own sequence numbers, so when a member's role changes the diff
        // replaces one chip with the other instead of patching its parameters.
        if (IsAdministrator(member))
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddComponentParameter(1, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(2, "Color", (Color?)Color.Secondary);
            builder.AddComponentParameter(3, "Variant", (Variant?)Variant.Filled);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, L["Administrator"].Value)));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudChip<string>>(5);
            builder.AddComponentParameter(6, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(7, "Color", (Color?)Color.Default);
            builder.AddComponentParameter(8, "Variant", (Variant?)Variant.Outlined);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, L["Member"].Value)));
            builder.CloseComponent();
        }
    };

    private RenderFragment AdminActions(OrgMemberRowDto member) => builder =>
    {
        builder.OpenComponent<MemberAdminActions>(0);
        // With no active gym the actions receive Guid.Empty rather than null.
        builder.AddComponentParameter(1, "OrgId", ActiveGym.ActiveGymId ?? Guid.Empty);
        builder.AddComponentParameter(2, "UserId", member.UserId);
        builder.AddComponentParameter(3, "Kind", OrganizationKind.Gym);
        builder.AddComponentParameter(4, "Dense", true);
        // Any change reported by the actions reloads the grid, so role chips and the member list
        // show the new state.
        builder.AddComponentParameter(5, "OnChanged", EventCallback.Factory.Create(this, new Func<Task>(RefreshAsync)));
        builder.CloseComponent();
    };

    /// <summary>
    /// Lets cancellation pass through without a log entry; any other failure is logged and rethrown
    /// so the grid still sees the error.
    /// </summary>
    private async Task<PagedResult<OrgMemberRowDto>> LoadPageAsync(PagedRequest request, CancellationToken ct)
    {
        try
        {
            // Uses Guid.Empty when no gym is active, the same fallback that AdminActions uses.
            var result = await Api.GetOrgMembersPagedAsync(ActiveGym.ActiveGymId ?? Guid.Empty, request, ct: ct);
            Logger.LogInformation("Club.Members.Page loaded club members MemberCount={MemberCount}", result.Items.Count);
            return result;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            Logger.LogError(ex, "Club.Members.Page failed to load club members");
            throw;
        }
    }

    /// <summary>
    /// Returns a completed task if the grid has not been captured yet, so an early callback does
    /// nothing instead of failing.
    /// </summary>
    private Task RefreshAsync() => _grid?.RefreshAsync() ?? Task.CompletedTask;
    /// <summary>
    /// HasFlag is true whenever all of Administrator's bits are set, so a role that combines
    /// Administrator with other flags still counts as administrator.
    /// </summary>
    private static bool IsAdministrator(OrgMemberRowDto member) =>
        member.RoleInOrg.HasFlag(OrgRole.Administrator);
}
