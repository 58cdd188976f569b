/*
 * Renders a platform-admin page that lists user accounts in a server-paged grid, wrapped in
 * PlatformGuard and PageShell, with a single-select chip set that filters by role. The chip set
 * writes the chosen role into _roleFilter through OnRoleChanged. The grid asks LoadPageAsync for
 * each page, and LoadPageAsync passes the current _roleFilter to the API client. The grid is keyed
 * on _roleFilter, so a filter change gives a new grid instance instead of reusing the old one. The
 * render tree is built by hand, and three static helpers emit chips and avatars, each using a
 * fixed block of sequence numbers that starts at the number it is given.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Data;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using L = Cyvidex.App.Shared.Resources.Pages.Platform.AllUsers;

namespace Cyvidex.App.Shared.Pages.Platform;

/// <summary>
/// Platform Admin → All Users. Every account by name, email and role,
/// server-paged and filtered by role.
/// </summary>
[Route("/platform/users")]
public class AllUsers : ComponentBase
{
    [Inject] private ILogger<AllUsers> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<L> L { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// The selected role filter, where null means no filter, which is the "All" chip. It is read in
    /// three places: as the chip set's selected value, as the grid's key, and as the role argument
    /// of LoadPageAsync.
    /// </summary>
    private UserRole? _roleFilter;

    /// <summary>
    /// SVG path markup handed to EmptyState as its icon when the grid has no rows to show.
    /// </summary>
    private const string EmptyIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";

    /// <summary>
    /// Sequence numbers are literal so they stay the same on every render, which Blazor's diffing
    /// relies on. Each helper call takes a start number and uses up to start+5, so calls must be
    /// spaced at least six apart. For example, the filter chips start at 12, 19, 26, 33 and 40,
    /// which leaves gaps of seven.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PlatformGuard>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(guard =>
        {
            guard.OpenComponent<PageShell>(2);
            guard.AddComponentParameter(3, "Title", CL["AllUsers"].Value);
            guard.AddComponentParameter(4, "Subtitle", L["AllUsersSubtitle"].Value);
            guard.AddAttribute(5, "ChildContent", (RenderFragment)(shell =>
            {
                shell.OpenComponent<MudChipSet<UserRole?>>(6);
                // SelectedValue and SelectedValueChanged together form a two-way binding. Creating
                // the callback with this as its receiver makes the page re-render after
                // OnRoleChanged runs.
                shell.AddComponentParameter(7, "SelectedValue", _roleFilter);
                shell.AddComponentParameter(8, "SelectedValueChanged", EventCallback.Factory.Create<UserRole?>(this, OnRoleChanged));
                shell.AddComponentParameter(9, "SelectionMode", SelectionMode.SingleSelection);
                shell.AddComponentParameter(10, "Class", "mb-3 flex-wrap");
                shell.AddAttribute(11, "ChildContent", (RenderFragment)(chips =>
                {
                    // The chip with a null value clears the filter when selected. The four chips
                    // after it each select a single role.
                    RenderFilterChip(chips, 12, null, Color.Default, CL["FilterAll"].Value);
                    RenderFilterChip(chips, 19, UserRole.PlatformAdmin, Color.Tertiary, L["FilterPlatformAdmins"].Value);
                    RenderFilterChip(chips, 26, UserRole.GymManager, Color.Secondary, L["FilterGymManagers"].Value);
                    RenderFilterChip(chips, 33, UserRole.Trainer, Color.Primary, CL["Trainers"].Value);
                    RenderFilterChip(chips, 40, UserRole.Member, Color.Default, CL["Members"].Value);
                }));
                shell.CloseComponent();

                shell.OpenComponent<CyvidexDataGrid<PlatformUserDto>>(47);
                // The grid pulls each page through this delegate, passing its own paging request
                // and cancellation token.
                shell.AddComponentParameter(48, "Load", new Func<PagedRequest, CancellationToken, Task<PagedResult<PlatformUserDto>>>(LoadPageAsync));
                shell.AddComponentParameter(49, "TestId", "platform-users-grid");
                shell.AddAttribute(50, "Columns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<TemplateColumn<PlatformUserDto>>(51);
                    columns.AddComponentParameter(52, "Title", L["ColUser"].Value);
                    // Sorting this column orders rows by DisplayName, even though the cell also
                    // shows the email.
                    columns.AddComponentParameter(53, "SortBy", new Func<PlatformUserDto, object>(u => u.DisplayName));
                    // The cell shows an avatar with the user's initial, the display name in bold,
                    // and the email below it. When the email is null, an em dash takes its place.
                    columns.AddAttribute(54, "CellTemplate", (RenderFragment<CellContext<PlatformUserDto>>)(context => cell =>
                    {
                        cell.OpenElement(55, "div");
                        cell.AddAttribute(56, "class", "d-flex align-center gap-2");
                        RenderAvatar(cell, 57, context.Item.DisplayName);
                        cell.OpenElement(63, "div");
                        cell.OpenComponent<MudText>(64);
                        cell.AddComponentParameter(65, "Typo", Typo.body2);
                        cell.AddComponentParameter(66, "Style", "font-weight:600;");
                        cell.AddAttribute(67, "ChildContent", (RenderFragment)(text => text.AddContent(68, context.Item.DisplayName)));
                        cell.CloseComponent();
                        cell.OpenComponent<MudText>(70);
                        cell.AddComponentParameter(71, "Typo", Typo.caption);
                        cell.AddComponentParameter(72, "Class", "mud-text-secondary");
                        cell.AddAttribute(73, "ChildContent", (RenderFragment)(text => text.AddContent(74, context.Item.Email ?? "—")));
                        cell.CloseComponent();
                        cell.CloseElement();
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<TemplateColumn<PlatformUserDto>>(76);
                    columns.AddComponentParameter(77, "Title", L["ColRoles"].Value);
                    columns.AddAttribute(78, "CellTemplate", (RenderFragment<CellContext<PlatformUserDto>>)(context => cell =>
                    {
                        // Roles is tested flag by flag, so a user who holds several roles gets one
                        // chip for each. The chips always appear in the same order: platform
                        // admin, gym manager, trainer, member.
                        var roles = context.Item.Roles;
                        cell.OpenElement(79, "div");
                        cell.AddAttribute(80, "class", "d-flex flex-wrap gap-1");
                        if (roles.HasFlag(UserRole.PlatformAdmin))
                        {
                            RenderRoleChip(cell, 81, Color.Tertiary, L["FilterPlatformAdmins"].Value);
                        }
                        if (roles.HasFlag(UserRole.GymManager))
                        {
                            RenderRoleChip(cell, 87, Color.Secondary, L["FilterGymManagers"].Value);
                        }
                        if (roles.HasFlag(UserRole.Trainer))
                        {
                            RenderRoleChip(cell, 93, Color.Primary, CL["Trainers"].Value);
                        }
                        if (roles.HasFlag(UserRole.Member))
                        {
                            RenderRoleChip(cell, 99, Color.Default, CL["Members"].Value);
                        }
                        cell.CloseElement();
                    }));
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<PlatformUserDto, int>>(106);
                    columns.AddComponentParameter(107, "Property", (Expression<Func<PlatformUserDto, int>>)(u => u.GymCount));
                    columns.AddComponentParameter(108, "Title", L["ColGyms"].Value);
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<PlatformUserDto, string>>(110);
                    // The timestamp is converted to the browser's local time before formatting.
                    // The format gives an abbreviated month, the day without padding and a
                    // four-digit year, with month names taken from the current culture.
                    columns.AddComponentParameter(111, "Property", (Expression<Func<PlatformUserDto, string>>)(u => u.CreatedAt.ToLocalTime().ToString("MMM d, yyyy")));
                    columns.AddComponentParameter(112, "Title", CL["MemberSince"].Value);
                    columns.CloseComponent();
                }));
                // The mobile card shows only one role chip: the first match in the order platform
                // admin, gym manager, trainer. Any other set of roles, including one with none of
                // those three flags, falls through to the Members chip.
                shell.AddAttribute(113, "MobileTemplate", (RenderFragment<PlatformUserDto>)(user => card =>
                {
                    card.OpenElement(114, "div");
                    card.AddAttribute(115, "class", "d-flex align-center gap-2");
                    RenderAvatar(card, 116, user.DisplayName);
                    card.OpenElement(122, "div");
                    card.AddAttribute(123, "class", "flex-grow-1");
                    card.OpenComponent<MudText>(124);
                    card.AddComponentParameter(125, "Typo", Typo.body1);
                    card.AddComponentParameter(126, "Style", "font-weight:600;");
                    card.AddAttribute(127, "ChildContent", (RenderFragment)(text => text.AddContent(128, user.DisplayName)));
                    card.CloseComponent();
                    card.OpenComponent<MudText>(130);
                    card.AddComponentParameter(131, "Typo", Typo.caption);
                    card.AddComponentParameter(132, "Class", "mud-text-secondary");
                    card.AddAttribute(133, "ChildContent", (RenderFragment)(text =>
                    {
                        // The caption joins the email (or an em dash), the localized gyms label
                        // and the gym count into one line.
                        text.AddContent(134, user.Email ?? "—");
                        text.AddContent(135, " · ");
                        text.AddContent(136, L["ColGyms"].Value);
                        text.AddContent(137, ": ");
                        // This is the numeric AddContent overload, so the count is rendered as
                        // text without any extra formatting.
                        text.AddContent(138, user.GymCount);
                    }));
                    card.CloseComponent();
                    card.CloseElement();
                    if (user.Roles.HasFlag(UserRole.PlatformAdmin))
                    {
                        RenderRoleChip(card, 139, Color.Tertiary, L["FilterPlatformAdmins"].Value);
                    }
                    else if (user.Roles.HasFlag(UserRole.GymManager))
                    {
                        RenderRoleChip(card, 145, Color.Secondary, L["FilterGymManagers"].Value);
                    }
                    else if (user.Roles.HasFlag(UserRole.Trainer))
                    {
                        RenderRoleChip(card, 151, Color.Primary, CL["Trainers"].Value);
                    }
                    else
                    {
                        RenderRoleChip(card, 157, Color.Default, CL["Members"].Value);
                    }
                    card.CloseElement();
                }));
                shell.AddAttribute(163, "EmptyContent", (RenderFragment)(empty =>
                {
                    empty.OpenComponent<EmptyState>(164);
                    empty.AddComponentParameter(165, "Icon", EmptyIcon);
                    empty.AddComponentParameter(166, "Message", L["NoMatches"].Value);
                    empty.CloseComponent();
                }));
                // Keying the grid on the filter value makes Blazor dispose the old grid and create
                // a new one whenever the filter changes.
                shell.SetKey(_roleFilter);
                shell.CloseComponent();
            }));
            guard.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits one outlined filter chip using sequence through sequence+5. The value is what the
    /// surrounding chip set reports when this chip is selected, and null stands for "All".
    /// </summary>
    private static void RenderFilterChip(RenderTreeBuilder builder, int sequence, UserRole? value, Color color, string text)
    {
        builder.OpenComponent<MudChip<UserRole?>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", value);
        builder.AddComponentParameter(sequence + 2, "Color", color);
        builder.AddComponentParameter(sequence + 3, "Variant", Variant.Outlined);
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content => content.AddContent(sequence + 5, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits a small outlined chip for display inside a cell or card, using sequence through
    /// sequence+5. It is given no value, so it only shows text.
    /// </summary>
    private static void RenderRoleChip(RenderTreeBuilder builder, int sequence, Color color, string text)
    {
        builder.OpenComponent<MudChip<string>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Size", Size.Small);
        builder.AddComponentParameter(sequence + 2, "Color", color);
        builder.AddComponentParameter(sequence + 3, "Variant", Variant.Outlined);
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(content => content.AddContent(sequence + 5, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits a small avatar that shows the first character of the name, using sequence through
    /// sequence+4. For example, "admin" shows "a", and an empty name shows "?".
    /// </summary>
    private static void RenderAvatar(RenderTreeBuilder builder, int sequence, string displayName)
    {
        builder.OpenComponent<MudAvatar>(sequence);
        builder.AddComponentParameter(sequence + 1, "Size", Size.Small);
        builder.AddComponentParameter(sequence + 2, "Color", Color.Primary);
        builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(content =>
            content.AddContent(sequence + 4, displayName.Length > 0 ? displayName[0] : '?')));
        builder.CloseComponent();
    }

    /// <summary>
    /// Only stores the new value. The re-render triggered by the event callback then changes the
    /// grid's key, and any later page loads read the new filter.
    /// </summary>
    private void OnRoleChanged(UserRole? value)
    {
        _roleFilter = value;
    }

    /// <summary>
    /// _roleFilter is read at call time, so each page request carries whichever filter is current
    /// when the grid asks for it.
    /// </summary>
    private async Task<PagedResult<PlatformUserDto>> LoadPageAsync(PagedRequest request, CancellationToken ct)
    {
        try
        {
            return await Api.GetPlatformUsersPagedAsync(request, _roleFilter, ct);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            Logger.LogWarning(ex, "Platform.Users.Load failed");
            throw;
        }
    }
}
