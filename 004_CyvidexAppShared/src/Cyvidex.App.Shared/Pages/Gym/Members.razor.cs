/*
 * Renders the gym members page as a render tree: a guard and a page shell wrap a role chip filter
 * and a paged data grid that has desktop columns, a mobile card and an empty state. Picking a chip
 * stores the role in _roleFilter. Because the grid is keyed on that value, Blazor replaces the
 * grid instance, and its Load delegate, LoadPageAsync, sends the active gym id and the filter to
 * the API. OnInitialized subscribes to the active gym's Changed event, Dispose unsubscribes, and
 * the handler refreshes the captured grid. Clicking a row navigates to that member's page.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Data;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.Gym;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Gym;

/// <summary>
/// Gym admins browse their organization's members. Built on the shared
/// <see cref="CyvidexDataGrid{T}"/> over the flat <see cref="OrgMemberRowDto"/>:
/// one column model for wide viewports plus one per-member card
/// (<c>MobileTemplate</c>) for narrow ones.
///
/// <para>A single-select <c>MudChipSet</c> above the grid filters by role
/// (All / Trainers / Managers). The grid is keyed on the filter value, so
/// changing the filter remounts it and the new instance loads with the
/// then-current <c>_roleFilter</c> (null = all members).</para>
///
/// <para>The grid loads pages for the active gym from
/// <see cref="IActiveGymState.ActiveGymId"/>; when the active gym changes the
/// grid is refreshed.</para>
/// </summary>
[Route("/gym/members")]
public class Members : ComponentBase, IDisposable
{
    /// <summary>
    /// SVG path markup passed as the Icon parameter of EmptyState when the grid has no rows.
    /// </summary>
    private const string PeopleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";
    /// <summary>
    /// Custom date pattern shared by the joined-date column and the mobile card, so both views show
    /// the same text; the month abbreviation comes from the current culture.
    /// </summary>
    private const string DateFormat = "MMM d, yyyy";

    [Inject]
    private ILogger<Members> Logger { get; set; } = null!;
    [Inject]
    private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject]
    private IStringLocalizer<Resources.Pages.Gym.Members> L { get; set; } = null!;
    [Inject]
    private NavigationManager Nav { get; set; } = null!;
    [Inject]
    private IActiveGymState ActiveGym { get; set; } = null!;
    [Inject]
    private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Set by the reference capture in BuildGrid. It stays null until the grid first renders, which
    /// is why OnActiveGymChanged checks it, and it is overwritten when a key change mounts a new
    /// grid.
    /// </summary>
    private CyvidexDataGrid<OrgMemberRowDto>? _grid;

    // Selected role chip; null means no role filter. The grid is keyed on
    // this value, so changing it remounts the grid.
    private OrgRole? _roleFilter;

    /// <summary>
    /// Sequence numbers are fixed constants so Blazor's diff can match frames between renders; each
    /// fragment lambda gets its own builder and numbering.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GymGuard>(0);
        // The shell is inside a fragment, so it and everything in it are built only when GymGuard
        // renders its child content.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            // Casting a LocalizedString to string uses its implicit conversion, which gives the
            // localized text, the same as .Value used elsewhere.
            guard.AddComponentParameter(3, "Title", (string)CL["Members"]);
            guard.AddComponentParameter(4, "Subtitle", (string)L["MembersSubtitle"]);
            guard.AddAttribute(5, "ChildContent", (RenderFragment)(shell =>
            {
                // The filter is emitted before the grid so it renders above it inside the shell.
                BuildRoleFilter(shell);
                BuildGrid(shell);
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildRoleFilter(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudChipSet<OrgRole?>>(10);
        // Two-way binding written out by hand: the chip set shows _roleFilter and reports a new
        // choice through OnRoleChanged.
        builder.AddComponentParameter(11, "SelectedValue", _roleFilter);
        // Because the callback's receiver is this component, Blazor re-renders the page after
        // OnRoleChanged returns, and that render emits the grid with its new key.
        builder.AddComponentParameter(12, "SelectedValueChanged", EventCallback.Factory.Create<OrgRole?>(this, OnRoleChanged));
        builder.AddComponentParameter(13, "SelectionMode", SelectionMode.SingleSelection);
        builder.AddComponentParameter(14, "Class", "mb-3 flex-wrap");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(chips =>
        {
            // The null-valued chip means no filter; _roleFilter starts as null, so this chip is
            // selected on first render.
            AddRoleChip(chips, null, Color.Default, CL["FilterAll"]);
            AddRoleChip(chips, OrgRole.Trainer, Color.Primary, CL["Trainers"]);
            // Administrator is labeled as managers. OrgRole.Member has no chip, so the filter can
            // narrow only to trainers or administrators.
            AddRoleChip(chips, OrgRole.Administrator, Color.Secondary, L["FilterManagers"]);
        }));
        builder.CloseComponent();
    }

    private static void AddRoleChip(RenderTreeBuilder builder, OrgRole? value, Color color, string label)
    {
        // Each chip is emitted with the same sequence numbers, which works here because every call
        // produces a sibling component frame, as a loop body would.
        builder.OpenComponent<MudChip<OrgRole?>>(20);
        builder.AddComponentParameter(21, "Value", value);
        builder.AddComponentParameter(22, "Color", color);
        builder.AddComponentParameter(23, "Variant", Variant.Outlined);
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddContent(25, label)));
        builder.CloseComponent();
    }

    private void BuildGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CyvidexDataGrid<OrgMemberRowDto>>(30);
        // The grid calls this delegate for each page it needs. LoadPageAsync reads _roleFilter
        // when it is called, not when this line runs.
        builder.AddComponentParameter(31, "Load", new Func<PagedRequest, CancellationToken, Task<PagedResult<OrgMemberRowDto>>>(LoadPageAsync));
        builder.AddComponentParameter(32, "RowClick", EventCallback.Factory.Create<OrgMemberRowDto>(this, OnRowClick));
        builder.AddComponentParameter(33, "TestId", "members-grid");
        builder.AddAttribute(34, "Columns", (RenderFragment)BuildColumns);
        // MobileTemplate maps a row to a fragment, so each card closes over its own member.
        builder.AddAttribute(35, "MobileTemplate", (RenderFragment<OrgMemberRowDto>)(member => card => BuildMobileCard(card, member)));
        builder.AddAttribute(36, "EmptyContent", (RenderFragment)(empty =>
        {
            empty.OpenComponent<EmptyState>(37);
            empty.AddComponentParameter(38, "Icon", PeopleIcon);
            empty.AddComponentParameter(39, "Message", L["NoMembersYet"].Value);
            empty.CloseComponent();
        }));
        // The key comes from the filter. Null, Trainer and Administrator give three distinct keys,
        // so any chip change discards the old grid, with whatever state it held, and mounts a
        // fresh one.
        builder.SetKey(_roleFilter);
        // The capture runs again for a remounted grid, so _grid always refers to the latest
        // instance.
        builder.AddComponentReferenceCapture(40, grid => _grid = (CyvidexDataGrid<OrgMemberRowDto>)grid);
        builder.CloseComponent();
    }

    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TemplateColumn<OrgMemberRowDto>>(50);
        builder.AddComponentParameter(51, "Title", L["MemberName"].Value);
        // Sorting this column compares DisplayName values.
        builder.AddComponentParameter(52, "SortBy", new Func<OrgMemberRowDto, object>(m => m.DisplayName));
        builder.AddAttribute(53, "CellTemplate", (RenderFragment<CellContext<OrgMemberRowDto>>)(context => cell =>
        {
            cell.OpenElement(54, "div");
            cell.AddAttribute(55, "class", "d-flex align-center gap-2");
            AddAvatar(cell, context.Item.DisplayName);
            cell.OpenComponent<MudText>(56);
            cell.AddComponentParameter(57, "Typo", Typo.body2);
            cell.AddAttribute(58, "ChildContent", (RenderFragment)(text => text.AddContent(59, context.Item.DisplayName)));
            cell.CloseComponent();
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<OrgMemberRowDto>>(60);
        builder.AddComponentParameter(61, "Title", L["Role"].Value);
        builder.AddAttribute(62, "CellTemplate", (RenderFragment<CellContext<OrgMemberRowDto>>)(context => cell =>
        {
            cell.OpenComponent<MudChip<string>>(63);
            cell.AddComponentParameter(64, "Size", Size.Small);
            // RoleColor uses the same colors as the filter chips: trainers primary, administrators
            // secondary.
            cell.AddComponentParameter(65, "Color", RoleColor(context.Item.RoleInOrg));
            cell.AddComponentParameter(66, "Variant", Variant.Filled);
            cell.AddAttribute(67, "ChildContent", (RenderFragment)(chip => chip.AddContent(68, context.Item.RoleInOrg.ToString())));
            cell.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<OrgMemberRowDto, string>>(70);
        // The column's value is a formatted local-time string built from JoinedAt, the same text
        // the mobile card shows.
        builder.AddComponentParameter(71, "Property", (Expression<Func<OrgMemberRowDto, string>>)(m => m.JoinedAt.ToLocalTime().ToString(DateFormat)));
        builder.AddComponentParameter(72, "Title", L["JoinedDate"].Value);
        builder.CloseComponent();

        builder.OpenComponent<TemplateColumn<OrgMemberRowDto>>(73);
        builder.AddComponentParameter(74, "Title", CL["Status"].Value);
        // Uses the same status helper as the mobile card, so both views style a status alike.
        builder.AddAttribute(75, "CellTemplate", (RenderFragment<CellContext<OrgMemberRowDto>>)(context => cell => AddStatusChip(cell, context.Item.Status)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the card layout: avatar, name and a caption line on the left, with the status chip
    /// pushed to the right by justify-space-between. It can be static because it uses only the row.
    /// </summary>
    private static void BuildMobileCard(RenderTreeBuilder builder, OrgMemberRowDto member)
    {
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "d-flex justify-space-between align-center gap-2");
        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "d-flex align-center gap-2");
        AddAvatar(builder, member.DisplayName);
        builder.OpenElement(84, "div");
        builder.OpenComponent<MudText>(85);
        builder.AddComponentParameter(86, "Typo", Typo.body1);
        builder.AddComponentParameter(87, "Style", "font-weight:600;");
        builder.AddAttribute(88, "ChildContent", (RenderFragment)(text => text.AddContent(89, member.DisplayName)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(90);
        builder.AddComponentParameter(91, "Typo", Typo.caption);
        builder.AddComponentParameter(92, "Class", "mud-text-secondary");
        builder.AddAttribute(93, "ChildContent", (RenderFragment)(text =>
        {
            text.AddContent(94, member.RoleInOrg.ToString());
            text.AddContent(95, " · ");
            // The caption joins role and joined date with a middle dot, for example the text
            // Trainer, a dot, then the formatted date.
            text.AddContent(96, member.JoinedAt.ToLocalTime().ToString(DateFormat));
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        // Added after the inner div closes, so the chip becomes the outer flex container's second
        // child and sits on the right.
        AddStatusChip(builder, member.Status);
        builder.CloseElement();
    }

    private static void AddAvatar(RenderTreeBuilder builder, string displayName)
    {
        builder.OpenComponent<MudAvatar>(100);
        builder.AddComponentParameter(101, "Size", Size.Small);
        builder.AddComponentParameter(102, "Color", Color.Primary);
        builder.AddAttribute(103, "ChildContent", (RenderFragment)(avatar =>
            avatar.AddContent(104, displayName.Length > 0 ? displayName[0] : '?')));
        builder.CloseComponent();
    }

    private static void AddStatusChip(RenderTreeBuilder builder, MembershipStatus status)
    {
        builder.OpenComponent<MudChip<string>>(110);
        builder.AddComponentParameter(111, "Size", Size.Small);
        // Every status chip, in grid and card alike, carries the same test id.
        builder.AddComponentParameter(112, "data-testid", "member-status-chip");
        builder.AddComponentParameter(113, "Color", StatusColor(status));
        // Active members get an outlined chip and every other status a filled one.
        builder.AddComponentParameter(114, "Variant", status == MembershipStatus.Active ? Variant.Outlined : Variant.Filled);
        builder.AddAttribute(115, "ChildContent", (RenderFragment)(chip => chip.AddContent(116, status.ToString())));
        builder.CloseComponent();
    }

    /// <summary>
    /// Paired with the unsubscribe in Dispose; without that pairing, the gym state service would
    /// keep calling into a page that has left the screen.
    /// </summary>
    protected override void OnInitialized() =>
        ActiveGym.Changed += OnActiveGymChanged;

    void OnRoleChanged(OrgRole? value)
    {
        _roleFilter = value;
        // The keyed grid remounts, so the new instance loads its first page
        // with the new filter value; nothing to await here.
    }

    // On a gym change: refresh the grid if it exists, then re-render. A failed
    // refresh is logged and the last loaded page stays.
    private async void OnActiveGymChanged() {
        // The event may arrive off the renderer's context, so StateHasChanged goes through
        // InvokeAsync. Because the method is async void, this catch is the only place a failure is
        // handled.
        try { if (_grid is not null) await _grid.RefreshAsync(); await InvokeAsync(StateHasChanged); }
        catch (Exception ex) { Logger.LogWarning(ex, "Gym.Members: refresh-on-org-change failed; kept last-good"); }
    }

    // Without an active gym the request goes out with Guid.Empty.
    private Task<PagedResult<OrgMemberRowDto>> LoadPageAsync(PagedRequest request, CancellationToken ct)
        => Api.GetOrgMembersPagedAsync(ActiveGym.ActiveGymId ?? Guid.Empty, request, _roleFilter, ct);

    /// <summary>
    /// The target route is built from the row's UserId by the shared route helper.
    /// </summary>
    private void OnRowClick(OrgMemberRowDto member)
        => Nav.NavigateTo(AppRoutes.Gym.Member(member.UserId));

    /// <summary>
    /// Member and any unlisted role use the default color.
    /// </summary>
    private static Color RoleColor(OrgRole role) => role switch
    {
        OrgRole.Member => Color.Default,
        OrgRole.Trainer => Color.Primary,
        OrgRole.Administrator => Color.Secondary,
        _ => Color.Default,
    };

    /// <summary>
    /// Only Active and Suspended get their own colors; any other status uses the default.
    /// </summary>
    private static Color StatusColor(MembershipStatus status) => status switch
    {
        MembershipStatus.Active => Color.Success,
        MembershipStatus.Suspended => Color.Warning,
        _ => Color.Default,
    };

    /// <summary>
    /// Removes the handler added in OnInitialized, so later gym changes no longer reach this
    /// disposed page.
    /// </summary>
    public void Dispose() => ActiveGym.Changed -= OnActiveGymChanged;
}
