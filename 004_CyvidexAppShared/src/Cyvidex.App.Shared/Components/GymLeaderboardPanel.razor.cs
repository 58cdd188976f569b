/*
 * Shows a gym's leaderboard as a Blazor component whose render tree is built by hand: a spinner
 * while loading, then three day-range chips, then either an empty state or a podium and a list.
 * OnParametersSetAsync and ChangeRange both go through LoadAsync, which fetches entries for GymId
 * and the chosen day range, then clears the loading flag. BuildRenderTree reads the shared fields
 * _loading, _days and _entries, so a load must update them before the next render can show its
 * result. The top three entries go to a podium built by RenderPodiumItem, and any further entries
 * go to a dense list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.Shared.Dtos;
using Cyvidex.App.Shared.Services;
namespace Cyvidex.App.Shared.Components;
public class GymLeaderboardPanel : ComponentBase
{
    /// <summary>
    /// Both constants are SVG inner markup, passed as icon content to EmptyState and MudIcon.
    /// </summary>
    private const string LeaderboardIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M7.5,21H2V9h5.5V21z M14.75,3h-5.5v18h5.5V3z M22,11h-5.5v10H22V11z\"/></g>";
    private const string TrophyIcon = "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,5h-2V3H7v2H5C3.9,5,3,5.9,3,7v1c0,2.55,1.92,4.63,4.39,4.94c0.63,1.5,1.98,2.63,3.61,2.96V19H7v2h10v-2h-4v-3.1 c1.63-0.33,2.98-1.46,3.61-2.96C19.08,12.63,21,10.55,21,8V7C21,5.9,20.1,5,19,5z M5,8V7h2v3.82C5.84,10.4,5,9.3,5,8z M19,8 c0,1.3-0.84,2.4-2,2.82V7h2V8z\"/>";

    [Parameter, EditorRequired] public Guid GymId { get; set; }
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Resources.Components.GymLeaderboardPanel> L { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Starts true so the first render shows the spinner before any data has been requested.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// The default of 30 matches the middle chip, so that chip starts highlighted.
    /// </summary>
    private int _days = 30;
    /// <summary>
    /// Null means no successful load yet, or that the last load threw.
    /// </summary>
    private IReadOnlyList<LeaderboardEntryDto>? _entries;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While loading, only the spinner renders and the method returns early, so the chips are
        // hidden until the fetch finishes.
        if (_loading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-center py-6");
            builder.OpenComponent<MudProgressCircular>(2);
            builder.AddComponentParameter(3, "Indeterminate", true);
            builder.AddComponentParameter(4, "Color", Color.Primary);
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex gap-2 mb-4");
        // Each chip is filled and primary only when its value equals _days. C# gives every foreach
        // iteration its own d, so each OnClick closure calls ChangeRange with that chip's own
        // value.
        foreach (var d in new[] { 7, 30, 90 })
        {
            builder.OpenComponent<MudChip<int>>(10);
            builder.AddComponentParameter(11, "Color", _days == d ? Color.Primary : Color.Default);
            builder.AddComponentParameter(12, "Variant", _days == d ? Variant.Filled : Variant.Outlined);
            builder.AddComponentParameter(13, "Size", Size.Small);
            builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeRange(d)));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(chip => chip.AddContent(16, DayLabel(d))));
            builder.CloseComponent();
        }
        builder.CloseElement();

        // An empty result and a failed load both end here and show the shared "ComingSoon" text
        // below the chips.
        if (_entries is null || _entries.Count == 0)
        {
            builder.OpenComponent<EmptyState>(53);
            builder.AddComponentParameter(54, "Icon", LeaderboardIcon);
            builder.AddComponentParameter(55, "Message", CL["ComingSoon"].Value);
            builder.CloseComponent();
            return;
        }

        // With one or two entries, neither this block nor the list below runs, so only the chips
        // are shown. With three or more, the podium is built in the order 2, 1, 3, which puts
        // first place in the middle column.
        if (_entries.Count >= 3)
        {
            builder.OpenComponent<MudGrid>(17);
            builder.AddComponentParameter(18, "Spacing", 2);
            builder.AddComponentParameter(19, "Class", "mb-4");
            // Aligning grid items to the flex end lines up the bottoms of the podium cards, so
            // their differing min-heights show as steps.
            builder.AddComponentParameter(20, "Style", "align-items: flex-end;");
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(grid =>
            {
                RenderPodiumItem(grid, _entries[1], 2);
                RenderPodiumItem(grid, _entries[0], 1);
                RenderPodiumItem(grid, _entries[2], 3);
            }));
            builder.CloseComponent();
        }

        // Entries after the first three go to the list. Its avatar shows entry.Rank from the data,
        // not a position worked out here.
        if (_entries.Count > 3)
        {
            builder.OpenComponent<MudList<LeaderboardEntryDto>>(22);
            builder.AddComponentParameter(23, "Dense", true);
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(list =>
            {
                foreach (var entry in _entries.Skip(3))
                {
                    list.OpenComponent<MudListItem<LeaderboardEntryDto>>(25);
                    list.AddComponentParameter(26, "Value", entry);
                    list.AddAttribute(27, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenElement(28, "div");
                        item.AddAttribute(29, "class", "d-flex align-center w-100 gap-3");

                        item.OpenComponent<MudAvatar>(30);
                        item.AddComponentParameter(31, "Size", Size.Small);
                        item.AddComponentParameter(32, "Style", "font-size:0.8rem; min-width:32px;");
                        item.AddAttribute(33, "ChildContent", (RenderFragment)(avatar => avatar.AddContent(34, entry.Rank)));
                        item.CloseComponent();

                        item.OpenElement(35, "div");
                        item.AddAttribute(36, "class", "flex-grow-1");

                        item.OpenComponent<MudText>(37);
                        item.AddComponentParameter(38, "Typo", Typo.body2);
                        item.AddComponentParameter(39, "Style", "font-weight:600;");
                        item.AddAttribute(40, "ChildContent", (RenderFragment)(text => text.AddContent(41, entry.DisplayName)));
                        item.CloseComponent();

                        item.OpenComponent<MudText>(42);
                        item.AddComponentParameter(43, "Typo", Typo.caption);
                        item.AddComponentParameter(44, "Class", "mud-text-secondary");
                        item.AddAttribute(45, "ChildContent", (RenderFragment)(text =>
                        {
                            text.AddContent(46, entry.CompletedSessions);
                            text.AddContent(47, " ");
                            text.AddContent(48, CL["Sessions"].Value);
                            text.AddMarkupContent(49, " · ");
                            text.AddContent(50, entry.TotalSetsCompleted);
                            text.AddContent(51, " ");
                            text.AddContent(52, CL["Sets"].Value);
                        }));
                        item.CloseComponent();

                        item.CloseElement();
                        item.CloseElement();
                    }));
                    list.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }

    private void RenderPodiumItem(RenderTreeBuilder builder, LeaderboardEntryDto entry, int place)
    {
        var first = place == 1;
        // Place 1 gets the tallest card at 130px, place 2 gets 100px, and any other value falls to
        // the 85px third-place styling.
        var (minHeight, rankColor, avatarColor) = place switch
        {
            1 => ("130px", "#FCD34D", Color.Warning),
            2 => ("100px", "#9CA3AF", Color.Default),
            _ => ("85px", "#B45309", Color.Tertiary)
        };

        // The region scopes the sequence numbers below, so the three podium calls can reuse 0 to
        // 34 inside the same grid fragment without clashing.
        builder.OpenRegion(place);
        builder.OpenComponent<MudItem>(0);
        // Each item takes 4 of the grid's 12 columns, so the three podium items fill one row.
        builder.AddComponentParameter(1, "xs", 4);
        builder.AddComponentParameter(2, "Class", "text-center");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudPaper>(4);
            item.AddComponentParameter(5, "Class", "x-glass x-elevated pa-3");
            item.AddComponentParameter(6, "Elevation", 0);
            item.AddComponentParameter(7, "Style", $"border-radius:16px; min-height:{minHeight};");
            item.AddAttribute(8, "ChildContent", (RenderFragment)(paper =>
            {
                // Only first place gets the trophy icon, and its name caption is bolder.
                if (first)
                {
                    paper.OpenComponent<MudIcon>(9);
                    paper.AddComponentParameter(10, "Icon", TrophyIcon);
                    paper.AddComponentParameter(11, "Style", "color:#FCD34D; font-size:1.8rem;");
                    paper.CloseComponent();
                }

                paper.OpenComponent<MudText>(12);
                paper.AddComponentParameter(13, "Typo", Typo.h5);
                paper.AddComponentParameter(14, "Style", $"color:{rankColor}; font-weight:800;");
                paper.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, place.ToString())));
                paper.CloseComponent();

                paper.OpenComponent<MudAvatar>(17);
                paper.AddComponentParameter(18, "Color", avatarColor);
                paper.AddComponentParameter(19, "Size", Size.Medium);
                paper.AddComponentParameter(20, "Class", "mx-auto mb-1");
                paper.AddAttribute(21, "ChildContent", (RenderFragment)(avatar => avatar.AddContent(22, Initials(entry.DisplayName))));
                paper.CloseComponent();

                paper.OpenComponent<MudText>(23);
                paper.AddComponentParameter(24, "Typo", Typo.caption);
                paper.AddComponentParameter(25, "Style", first ? "font-weight:700; display:block;" : "font-weight:600; display:block;");
                paper.AddAttribute(26, "ChildContent", (RenderFragment)(text => text.AddContent(27, Truncate(entry.DisplayName, 12))));
                paper.CloseComponent();

                paper.OpenComponent<MudText>(28);
                paper.AddComponentParameter(29, "Typo", Typo.caption);
                paper.AddComponentParameter(30, "Class", "mud-text-secondary");
                paper.AddAttribute(31, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(32, entry.CompletedSessions);
                    text.AddContent(33, " ");
                    text.AddContent(34, CL["Sessions"].Value);
                }));
                paper.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Every parameter set reloads the data. After the first load, _loading is not set back to true
    /// here, so the current entries stay on screen while a new load runs.
    /// </summary>
    protected override async Task OnParametersSetAsync() =>
        await LoadAsync().ConfigureAwait(false);

    /// <summary>
    /// Setting _loading before the await lets the render that follows the click's synchronous part
    /// show the spinner. The event callback renders again when the task completes.
    /// </summary>
    private async Task ChangeRange(int days)
    {
        _days = days;
        _loading = true;
        await LoadAsync().ConfigureAwait(false);
    }

    private async Task LoadAsync()
    {
        // The request passes the gym, the selected day range and 10. Any exception is swallowed
        // and turned into a null list, and finally clears the loading flag on both paths.
        try { _entries = await Api.GetGymLeaderboardAsync(GymId, _days, 10).ConfigureAwait(false); }
        catch { _entries = null; }
        finally { _loading = false; }
    }

    /// <summary>
    /// Only 7 and 30 have their own labels. Any other value gets the 90-day label.
    /// </summary>
    private string DayLabel(int d) => d switch { 7 => CL["Last7Days"], 30 => CL["Last30Days"], _ => CL["Last90Days"] };
    private static string Initials(string name)
    {
        // Splitting on spaces with empty entries removed ignores repeated spaces. "ana  maria
        // lopez" gives three parts, so the result is "AM". "bob" has one part and gives "B", and
        // an empty name gives "?".
        var p = name.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return p.Length >= 2 ? $"{p[0][0]}{p[1][0]}".ToUpperInvariant()
             : name.Length > 0 ? name[0].ToString().ToUpperInvariant() : "?";
    }
    /// <summary>
    /// Names longer than max are cut to max characters and followed by an ellipsis. "Christopher
    /// Smith" (17 characters) becomes "Christopher …", since the first 12 characters include the
    /// space.
    /// </summary>
    private static string Truncate(string s, int max = 12) => s.Length > max ? s[..max] + "…" : s;
}
