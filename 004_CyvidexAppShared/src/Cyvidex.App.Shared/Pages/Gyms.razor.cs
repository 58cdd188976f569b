/*
 * Renders the gyms list page by building its Blazor render tree by hand instead of from Razor
 * markup. OnInitializedAsync loads the gyms from the API and the current user's memberships, then
 * clears the loading flag. Until then, BuildRenderTree shows a progress bar and three skeleton
 * cards. Afterwards it shows one card per gym, or an empty-state message if there are none. Each
 * card looks up the gym's membership, and it is highlighted when that gym is the shared active
 * gym. The page subscribes to the active-gym change event so the highlight follows changes made
 * elsewhere, and it unsubscribes on disposal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages;

[Route("/gyms")]
public class Gyms : ComponentBase, IDisposable
{
    /// <summary>
    /// SVG path markup that is passed to MudBlazor components as an icon string; it is also reused
    /// as the empty-state icon.
    /// </summary>
    private const string PlaceIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C8.13 2 5 5.13 5 9c0 5.25 7 13 7 13s7-7.75 7-13c0-3.87-3.13-7-7-7zm0 9.5c-1.38 0-2.5-1.12-2.5-2.5s1.12-2.5 2.5-2.5 2.5 1.12 2.5 2.5-1.12 2.5-2.5 2.5z\"/>";
    private const string ArrowForwardIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4l-1.41 1.41L16.17 11H4v2h12.17l-5.58 5.59L12 20l8-8z\"/>";

    [Inject] private ILogger<Gyms> Logger { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;
    [Inject] private IStringLocalizer<global::Cyvidex.App.Shared.Resources.Pages.Gyms> L { get; set; } = default!;
    [Inject] private IMeProvider Me { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Both lists start empty and are only replaced after a successful load. If the gym request
    /// throws, the page falls through to the empty state.
    /// </summary>
    private List<GymDto> _gyms = new();
    private List<GymMembershipDto> _memberships = new();
    /// <summary>
    /// Starts true so the first render, which happens before OnInitializedAsync finishes, shows the
    /// loading placeholders rather than the empty state.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Sequence numbers are fixed literals tied to each source position so the renderer's diff can
    /// match frames across renders. New frames need numbers that don't collide with those already
    /// used in this class.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, CL["AppTitle"].Value);
            title.AddMarkupContent(3, " — ");
            title.AddContent(4, CL["Gyms"].Value);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");
        builder.OpenComponent<PageShell>(6);
        builder.AddComponentParameter(7, "Title", CL["Gyms"].Value);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderShellContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// While loading, the progress bar is emitted and control still reaches the grid, which then
    /// renders skeletons. Once loaded with zero gyms, only the empty state is shown and the grid is
    /// skipped.
    /// </summary>
    private void RenderShellContent(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(9);
            builder.AddComponentParameter(10, "Indeterminate", true);
            builder.AddComponentParameter(11, "Color", Color.Primary);
            builder.AddComponentParameter(12, "Class", "mb-4");
            builder.CloseComponent();
        }

        if (!_loading && _gyms.Count == 0)
        {
            builder.OpenComponent<EmptyState>(13);
            builder.AddComponentParameter(14, "Icon", PlaceIcon);
            builder.AddComponentParameter(15, "Message", CL["NoGymsYet"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudGrid>(16);
        builder.AddComponentParameter(17, "Spacing", 3);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)RenderGrid);
        builder.CloseComponent();
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            // Three placeholder cards fill one row at the md breakpoint, where each item spans 4
            // of 12 columns.
            for (var i = 0; i < 3; i++)
            {
                builder.OpenComponent<MudItem>(19);
                builder.AddComponentParameter(20, "xs", 12);
                builder.AddComponentParameter(21, "sm", 6);
                builder.AddComponentParameter(22, "md", 4);
                builder.AddAttribute(23, "ChildContent", (RenderFragment)RenderSkeletonCard);
                builder.CloseComponent();
            }
            return;
        }

        foreach (var gym in _gyms)
        {
            // Matches the membership by OrganizationId against the gym's Id. If the user has no
            // membership for a gym, the result is null and RenderGymDetails omits the role and
            // join-date chips.
            var membership = _memberships.FirstOrDefault(m => m.OrganizationId == gym.Id);
            // Read on every render rather than cached, so the re-render triggered by
            // OnActiveGymChanged moves the highlight to the newly active gym.
            var isActive = ActiveGym.ActiveGymId == gym.Id;

            builder.OpenComponent<MudItem>(43);
            builder.AddComponentParameter(44, "xs", 12);
            builder.AddComponentParameter(45, "sm", 6);
            builder.AddComponentParameter(46, "md", 4);
            // The lambda captures this iteration's gym, membership and isActive, so each card's
            // content and click handlers refer to its own gym.
            builder.AddAttribute(47, "ChildContent", (RenderFragment)(card => RenderGymCard(card, gym, membership, isActive)));
            builder.CloseComponent();
        }
    }

    private void RenderSkeletonCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(24);
        builder.AddComponentParameter(25, "Class", "x-elevated");
        builder.AddComponentParameter(26, "Elevation", 0);
        builder.AddComponentParameter(27, "Style", "border-radius: 20px;");
        builder.AddAttribute(28, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(29);
            card.AddAttribute(30, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudSkeleton>(31);
                content.AddComponentParameter(32, "Height", "22px");
                content.AddComponentParameter(33, "Class", "mb-2");
                content.CloseComponent();
                content.AddMarkupContent(34, "\r\n                            ");
                content.OpenComponent<MudSkeleton>(35);
                content.AddComponentParameter(36, "Height", "16px");
                content.AddComponentParameter(37, "Width", "60%");
                content.AddComponentParameter(38, "Class", "mb-3");
                content.CloseComponent();
                content.AddMarkupContent(39, "\r\n                            ");
                content.OpenComponent<MudSkeleton>(40);
                content.AddComponentParameter(41, "Height", "32px");
                content.AddComponentParameter(42, "Width", "50%");
                content.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The whole card acts as a button: role and tabindex make it focusable, a click or the keys
    /// handled in OnGymKeyDown navigate to the gym's detail route, and the Overview button links to
    /// that same route via Href.
    /// </summary>
    private void RenderGymCard(RenderTreeBuilder builder, GymDto gym, GymMembershipDto? membership, bool isActive)
    {
        builder.OpenComponent<MudCard>(48);
        // Active cards get an extra class and a 2px border, both appended to the base values with
        // a leading space.
        builder.AddComponentParameter(49, "Class", "x-elevated x-lift h-100" + (isActive ? " x-glass" : ""));
        builder.AddComponentParameter(50, "Elevation", 0);
        builder.AddComponentParameter(51, "Style", "border-radius: 20px; cursor: pointer;" + (isActive ? " border:2px solid var(--org-viz);" : ""));
        builder.AddComponentParameter(52, "role", "button");
        builder.AddComponentParameter(53, "tabindex", "0");
        builder.AddComponentParameter(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGym(gym)));
        builder.AddComponentParameter(55, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => OnGymKeyDown(e, gym)));
        builder.AddAttribute(56, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(57);
            card.AddAttribute(58, "ChildContent", (RenderFragment)(content => RenderGymDetails(content, gym, membership, isActive)));
            card.CloseComponent();
            // Sequence numbers jump from 58 to 100 because RenderGymDetails, rendered inside this
            // card content, uses 59 to 99.
            card.AddMarkupContent(100, "\r\n                        ");
            card.OpenComponent<MudCardActions>(101);
            card.AddAttribute(102, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(103);
                actions.AddComponentParameter(104, "Variant", Variant.Text);
                actions.AddComponentParameter(105, "Color", Color.Default);
                actions.AddComponentParameter(106, "EndIcon", ArrowForwardIcon);
                actions.AddComponentParameter(107, "Href", AppRoutes.Gyms.Detail(gym.Id));
                actions.AddAttribute(108, "ChildContent", (RenderFragment)(label => label.AddContent(109, CL["Overview"].Value)));
                actions.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderGymDetails(RenderTreeBuilder builder, GymDto gym, GymMembershipDto? membership, bool isActive)
    {
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "d-flex align-center justify-space-between mb-2");
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "d-flex align-center gap-2");
        builder.OpenComponent<MudIcon>(63);
        builder.AddComponentParameter(64, "Icon", PlaceIcon);
        builder.AddComponentParameter(65, "Color", Color.Primary);
        builder.CloseComponent();
        builder.AddMarkupContent(66, "\r\n                                    ");
        builder.OpenComponent<MudText>(67);
        builder.AddComponentParameter(68, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(69, "Style", "font-weight:600;");
        builder.AddAttribute(70, "ChildContent", (RenderFragment)(name => name.AddContent(71, gym.Name)));
        builder.CloseComponent();
        builder.CloseElement();

        if (isActive)
        {
            builder.OpenComponent<MudChip<string>>(72);
            builder.AddComponentParameter(73, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(74, "Color", (Color?)Color.Primary);
            builder.AddComponentParameter(75, "Variant", (Variant?)Variant.Filled);
            builder.AddAttribute(76, "ChildContent", (RenderFragment)(chip => chip.AddContent(77, L["ActiveGymLabel"].Value)));
            builder.CloseComponent();
        }
        builder.CloseElement();

        // The description paragraph is left out entirely when it is null, empty or whitespace.
        if (!string.IsNullOrWhiteSpace(gym.Description))
        {
            builder.OpenComponent<MudText>(78);
            builder.AddComponentParameter(79, "Typo", Typo.body2);
            builder.AddComponentParameter(80, "Class", "mud-text-secondary mb-3");
            builder.AddAttribute(81, "ChildContent", (RenderFragment)(text => text.AddContent(82, gym.Description)));
            builder.CloseComponent();
        }

        if (membership is not null)
        {
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "d-flex gap-2 flex-wrap");
            builder.OpenComponent<MudChip<string>>(85);
            builder.AddComponentParameter(86, "Size", (Size?)Size.Small);
            builder.AddComponentParameter(87, "Color", (Color?)Color.Primary);
            builder.AddComponentParameter(88, "Variant", (Variant?)Variant.Outlined);
            builder.AddAttribute(89, "ChildContent", (RenderFragment)(chip => chip.AddContent(90, membership.RoleInOrg)));
            builder.CloseComponent();
            builder.AddMarkupContent(91, "\r\n                                    ");
            builder.OpenComponent<MudText>(92);
            builder.AddComponentParameter(93, "Typo", Typo.caption);
            builder.AddComponentParameter(94, "Class", "mud-text-secondary");
            builder.AddComponentParameter(95, "Style", "align-self:center;");
            builder.AddAttribute(96, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(97, CL["MemberSince"].Value);
                text.AddContent(98, " ");
                // Formats the join date as an abbreviated month name and a four-digit year using
                // the current culture.
                text.AddContent(99, membership.JoinedAt.ToString("MMM yyyy"));
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    private void OpenGym(GymDto gym) => Nav.NavigateTo(AppRoutes.Gyms.Detail(gym.Id));

    /// <summary>
    /// Enter and the space key activate the focused card, matching the keyboard behaviour expected
    /// of role="button". All other keys are ignored.
    /// </summary>
    private void OnGymKeyDown(KeyboardEventArgs e, GymDto gym)
    {
        if (e.Key == "Enter" || e.Key == " ")
        {
            OpenGym(gym);
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Subscribing before the awaits means a change during loading still triggers a re-render.
        // Dispose removes this handler.
        ActiveGym.Changed += OnActiveGymChanged;
        try
        {
            // ConfigureAwait(false) lets the continuations run off the renderer's synchronization
            // context.
            var me = await Me.GetMeAsync().ConfigureAwait(false);
            var gyms = await Api.GetGymsAsync().ConfigureAwait(false);
            _gyms = gyms.ToList();
            // A null user leaves memberships empty, so no membership chips appear on any card.
            _memberships = me?.Memberships.ToList() ?? new List<GymMembershipDto>();
            if (me is not null)
            {
                // The active-gym state is initialized with the ids of the user's own gyms, which
                // can differ from the gym list fetched from the API. It is skipped when there is
                // no user.
                await ActiveGym.InitializeAsync(me.Gyms.Select(g => g.Id).ToList()).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Failed to load gyms.");
        }
        finally { _loading = false; }
    }

    /// <summary>
    /// The Changed event may be raised outside the renderer's dispatcher, so StateHasChanged is
    /// marshalled through InvokeAsync. The returned task is handed to ObserveRenderTask with the
    /// logger and a label naming this handler.
    /// </summary>
    private void OnActiveGymChanged() => InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, "Gyms.OnActiveGymChanged");

    /// <summary>
    /// Unsubscribing stops the active-gym state from keeping a reference to this page and from
    /// calling StateHasChanged after the page is disposed.
    /// </summary>
    public void Dispose() => ActiveGym.Changed -= OnActiveGymChanged;
}
