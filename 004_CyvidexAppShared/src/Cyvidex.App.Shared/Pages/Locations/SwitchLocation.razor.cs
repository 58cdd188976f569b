/*
 * Shows a location picker for the signed-in user, built from the profile that IMeProvider returns.
 * OnInitializedAsync copies the profile's locations and counts the user's active administrator
 * memberships, then sets _loaded. Until then, the render shows only a progress bar. Once loaded,
 * it shows a search field, a "no organisation" row, an optional "all organizations" row and one
 * group per organization kind, each filtered by _search. Typing in the search field updates
 * _search, and the resulting re-render runs Filtered again. Picking a row first writes the choice
 * to IActiveGymState and only then navigates.
 */
namespace Cyvidex.App.Shared.Pages.Locations;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Components;
using Cyvidex.App.Shared.Resources.Pages.Locations;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

/// <summary>Full-page context picker. Lists every location from the caller's profile, filtered by the search
/// box and grouped per organization kind (ContextKinds.Ordered). A "no organisation" entry clears the active
/// context; callers administering two or more organizations also get an "all organizations" entry.
/// Tapping a location makes it the active context and navigates to the destination of its mode.</summary>
[Route("/switch-location")]
public class SwitchLocation : ComponentBase
{
    private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
    private const string CheckedIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";
    /// <summary>
    /// Built with a Replace call, so it is static readonly rather than const and is computed once
    /// when the type is initialised.
    /// </summary>
    private static readonly string NoOrganisationIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zM4 12c0-4.42 3.58-8 8-8 1.85 0 3.55.63 4.9 1.69L5.69 16.9C4.63 15.55 4 13.850 4 12zm8 8c-1.85 0-3.55-.63-4.9-1.69L18.31 7.1C19.37 8.45 20 10.15 20 12c0 4.42-3.58 8-8 8z\"/>".Replace("13.850", "13.85", StringComparison.Ordinal);
    private const string AllOrganizationsIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 13h8V3H3v10zm0 8h8v-6H3v6zm10 0h8V11h-8v10zm0-18v6h8V3h-8z\"/>";
    private const string UncheckedIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M12,2C6.47,2,2,6.47,2,12c0,5.53,4.47,10,10,10s10-4.47,10-10C22,6.47,17.53,2,12,2z M12,20c-4.42,0-8-3.58-8-8 c0-4.42,3.58-8,8-8s8,3.58,8,8C20,16.42,16.42,20,12,20z\"/></g>";

    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<LocationSwitcher> L { get; set; } = null!;
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private IActiveGymState GymState { get; set; } = null!;
    [Inject] private IMeProvider Me { get; set; } = null!;

    /// <summary>
    /// These hold the state shared between OnInitializedAsync and the render. _locations and
    /// _adminOrgCount are set once at initialisation, and _search changes with every edit of the
    /// search field.
    /// </summary>
    private List<OrgLocationDto> _locations = [];
    private string _search = string.Empty;
    private int _adminOrgCount;
    private bool _loaded;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddComponentParameter(1, "Title", L["Title"].Value);
        builder.AddComponentParameter(2, "Subtitle", L["Subtitle"].Value);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildContent);
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        // This stays true for good if the profile is null, because that branch returns before
        // _loaded is set. The progress bar then remains until the navigation to "/" takes effect.
        if (!_loaded)
        {
            builder.OpenComponent<MudProgressLinear>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "my-4");
            builder.CloseComponent();
            return;
        }

        // An empty profile and a caught load failure both end up here. The search field and the
        // "no organisation" row are hidden as well.
        if (_locations.Count == 0)
        {
            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "Class", "my-4");
            builder.AddAttribute(6, "ChildContent", Text(L["NoLocations"].Value));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudTextField<string>>(7);
        builder.AddComponentParameter(8, "Immediate", true);
        // Combined with Immediate, ValueChanged fires 200 ms after the last keystroke instead of
        // on blur.
        builder.AddComponentParameter(9, "DebounceInterval", 200d);
        builder.AddComponentParameter(10, "Placeholder", L["SearchPlaceholder"].Value);
        builder.AddComponentParameter(11, "Variant", Variant.Outlined);
        builder.AddComponentParameter(12, "Adornment", Adornment.Start);
        builder.AddComponentParameter(13, "AdornmentIcon", SearchIcon);
        builder.AddComponentParameter(14, "Clearable", true);
        builder.AddComponentParameter(15, "Class", "mb-4");
        builder.AddComponentParameter(16, "data-testid", "location-search");
        builder.AddComponentParameter(17, "Value", _search);
        // Because the callback has this as its receiver, assigning _search triggers a re-render,
        // and each group is then filtered again.
        builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _search = value; }));
        builder.CloseComponent();

        // No active gym id means the "no organisation" entry is the current one and shows the
        // check icon.
        bool noOrgActive = !GymState.ActiveGymId.HasValue;
        builder.OpenComponent<MudPaper>(19);
        builder.AddComponentParameter(20, "Outlined", true);
        builder.AddComponentParameter(21, "Class", "pa-3 mb-2 d-flex align-center gap-3");
        builder.AddComponentParameter(22, "Style", "cursor:pointer;");
        builder.AddComponentParameter(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNoOrgAsync));
        builder.AddComponentParameter(24, "data-testid", "picker-no-org");
        builder.AddAttribute(25, "ChildContent", Row(noOrgActive ? CheckedIcon : NoOrganisationIcon, noOrgActive ? Color.Success : Color.Default, CL["NoOrganisationOption"].Value));
        builder.CloseComponent();

        builder.OpenComponent<MudDivider>(26);
        builder.AddComponentParameter(27, "Class", "mb-4");
        builder.CloseComponent();

        // Example: two Active memberships with the Administrator flag give a count of 2, so this
        // entry appears. One active admin membership plus an admin membership of any other status
        // gives 1, so it does not.
        if (_adminOrgCount >= 2)
        {
            builder.OpenComponent<MudPaper>(28);
            builder.AddComponentParameter(29, "Outlined", true);
            builder.AddComponentParameter(30, "Class", "pa-3 mb-4 d-flex align-center gap-3");
            builder.AddComponentParameter(31, "Style", "cursor:pointer;");
            builder.AddComponentParameter(32, "data-testid", "picker-all-orgs");
            builder.AddComponentParameter(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/orgs")));
            builder.AddAttribute(34, "ChildContent", Row(AllOrganizationsIcon, null, L["AllOrganizations"].Value));
            builder.CloseComponent();
        }

        // Groups appear in ContextKinds.Ordered order. A location whose Kind is not listed there
        // never appears, and a kind with no matches after filtering gets no header.
        foreach (OrganizationKind kind in ContextKinds.Ordered)
        {
            // Filtered is evaluated again for each kind. Names are sorted ignoring case, so
            // "alpha" comes before "Beta".
            List<OrgLocationDto> group = Filtered().Where(l => l.Kind == kind).OrderBy(l => l.Name, StringComparer.OrdinalIgnoreCase).ToList();
            if (group.Count == 0)
            {
                continue;
            }

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "d-flex align-center gap-2 mt-4 mb-2");
            builder.OpenComponent<MudIcon>(37);
            builder.AddComponentParameter(38, "Icon", ContextKinds.Icon(kind));
            builder.AddComponentParameter(39, "Size", Size.Small);
            builder.CloseComponent();
            builder.OpenComponent<MudText>(40);
            builder.AddComponentParameter(41, "Typo", Typo.subtitle2);
            builder.AddComponentParameter(42, "Class", "text-uppercase");
            builder.AddAttribute(43, "ChildContent", Text(CL[ContextKinds.LabelKey(kind)].Value));
            builder.CloseComponent();
            builder.CloseElement();

            foreach (OrgLocationDto location in group)
            {
                // A lifted nullable comparison, which is false for every row while no gym is
                // active.
                bool active = GymState.ActiveGymId == location.Id;
                builder.OpenComponent<MudPaper>(44);
                builder.AddComponentParameter(45, "Outlined", true);
                builder.AddComponentParameter(46, "Class", "pa-3 mb-2 d-flex align-center gap-3");
                builder.AddComponentParameter(47, "Style", "cursor:pointer;");
                // Each iteration captures its own location, so a row's click selects that row's
                // location.
                builder.AddComponentParameter(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectAsync(location)));
                builder.AddComponentParameter(49, "data-testid", $"picker-location-{location.Id}");
                builder.AddAttribute(50, "ChildContent", Row(active ? CheckedIcon : UncheckedIcon, active ? Color.Success : Color.Default, location.Name));
                builder.CloseComponent();
            }
        }
    }

    private static RenderFragment Text(string text) => builder => builder.AddContent(0, text);

    /// <summary>
    /// A null colour leaves MudIcon's Color parameter unset, as the "all organizations" entry does.
    /// </summary>
    private static RenderFragment Row(string icon, Color? color, string text) => builder =>
    {
        builder.OpenComponent<MudIcon>(0);
        builder.AddComponentParameter(1, "Icon", icon);
        if (color.HasValue)
        {
            builder.AddComponentParameter(2, "Color", color.Value);
        }

        builder.CloseComponent();
        builder.OpenComponent<MudText>(3);
        builder.AddAttribute(4, "ChildContent", Text(text));
        builder.CloseComponent();
    };

    protected override async Task OnInitializedAsync()
    {
        try
        {
            MeDto? me = await Me.GetMeAsync().ConfigureAwait(false);
            if (me is null)
            {
                // Returning here skips the _loaded assignment below.
                Nav.NavigateTo("/");
                return;
            }

            // The spread makes a new list, so later changes to the profile's collection do not
            // reach the picker. A null Locations becomes an empty list.
            _locations = me.Locations is null ? [] : [.. me.Locations];
            // A null Memberships counts as zero. Only memberships that are Active and carry the
            // Administrator flag are counted.
            _adminOrgCount = (me.Memberships ?? []).Count(m => m.Status == MembershipStatus.Active && m.RoleInOrg.HasFlag(OrgRole.Administrator));
        }
        catch
        {
            // The empty state handles the failure — keep the list empty rather than throwing.
        }

        // This runs after a successful load and after a caught exception, but not after the
        // null-profile branch.
        _loaded = true;
    }

    private IEnumerable<OrgLocationDto> Filtered()
    {
        IEnumerable<OrgLocationDto> list = _locations;
        // Whitespace-only search text shows everything. Otherwise it is a case-insensitive
        // substring match, so "berl" matches "Berlin Mitte".
        return string.IsNullOrWhiteSpace(_search) ? list : list.Where(l => l.Name.Contains(_search, StringComparison.OrdinalIgnoreCase));
    }

    private async Task SelectAsync(OrgLocationDto target)
    {
        // The new active id is stored before navigating, so the destination page reads the updated
        // context.
        await GymState.SetAsync(target.Id).ConfigureAwait(false);
        MeDto? me = await Me.GetMeAsync().ConfigureAwait(false);
        // A missing profile falls back to UserRole.None. The mode comes from what NavModes offers
        // for the target and the roles, and Destination then turns it into a path using the
        // target's kind.
        NavMode mode = NavModes.Fallback(NavModes.Available(target, me?.User.Roles ?? UserRole.None));
        Nav.NavigateTo(NavModes.Destination(mode, target.Kind));
    }

    private async Task SelectNoOrgAsync()
    {
        // Passing null clears the active context before returning to the root page.
        await GymState.SetAsync(null).ConfigureAwait(false);
        Nav.NavigateTo("/");
    }
}
