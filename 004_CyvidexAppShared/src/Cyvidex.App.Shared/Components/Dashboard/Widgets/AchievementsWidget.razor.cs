/*
 * Shows up to three of the achievements returned by the API client as a dashboard tile, switching
 * between a loading card, a grid of achievement cards and an empty card. OnInitializedAsync
 * fetches the earned list, keeps the newest three in _achievements and clears _loading whatever
 * the outcome; BuildRenderTree reads those two fields to choose which view to emit. Each card's
 * colour comes from TierColor. A failed fetch is logged at debug level and leaves the list empty,
 * so the tile then shows its empty state.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>Achievements showcase tile: the three most recently earned awards.</summary>
public class AchievementsWidget : ComponentBase
{
    [Parameter] public System.Text.Json.JsonElement? Config { get; set; }
    [Inject] private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private Microsoft.Extensions.Localization.IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;
    [Inject] private ILogger<AchievementsWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Starts as an empty list, not null, so a failed load falls through to the empty card without
    /// any null check.
    /// </summary>
    private List<EarnedAchievementDto> _achievements = new();
    /// <summary>
    /// True until OnInitializedAsync finishes, so a render made while the fetch is still pending
    /// shows the loading card.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Picks one of three branches on each render: loading card (sequences 3 to 8), card grid (9 to
    /// 64) or empty card (65 to 70). The ranges don't overlap, so the diff treats a branch switch
    /// as different content; keep sequence numbers literal and distinct when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "data-testid", "widget-achievements");
        builder.AddAttribute(2, "class", "h-100");

        if (_loading)
        {
            builder.OpenComponent<WidgetEmptyCard>(3);
            builder.AddComponentParameter(4, "Icon", "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,5h-2V3H7v2H5C3.9,5,3,5.9,3,7v1c0,2.55,1.92,4.63,4.39,4.94c0.63,1.5,1.98,2.63,3.61,2.96V19H7v2h10v-2h-4v-3.1 c1.63-0.33,2.98-1.46,3.61-2.96C19.08,12.63,21,10.55,21,8V7C21,5.9,20.1,5,19,5z M5,8V7h2v3.82C5.84,10.4,5,9.3,5,8z M19,8 c0,1.3-0.84,2.4-2,2.82V7h2V8z\"/>");
            builder.AddComponentParameter(5, "Color", Color.Warning);
            builder.AddComponentParameter(6, "Title", L["AchievementsShowcase"].Value);
            builder.AddComponentParameter(7, "Message", "Loading…");
            builder.AddComponentParameter(8, "TestKey", "achievements");
            builder.CloseComponent();
        }
        else if (_achievements.Count > 0)
        {
            // List branch: a header row with the localized title and a view-all link to
            // /achievements, followed by the grid of cards.
            builder.OpenElement(9, "div");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex align-center justify-space-between mb-3");

            builder.OpenComponent<MudText>(12);
            builder.AddComponentParameter(13, "Typo", Typo.h6);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(header => header.AddContent(15, L["AchievementsShowcase"].Value)));
            builder.CloseComponent();

            // Text button used as a link; its label comes from the Common resources (CL) while the
            // tile title comes from the Dashboard resources (L).
            builder.OpenComponent<MudButton>(17);
            builder.AddComponentParameter(18, "Variant", Variant.Text);
            builder.AddComponentParameter(19, "Color", Color.Primary);
            builder.AddComponentParameter(20, "Href", "/achievements");
            builder.AddComponentParameter(21, "EndIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>");
            builder.AddComponentParameter(22, "Size", Size.Small);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(button => button.AddContent(24, CL["ViewAll"].Value)));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenComponent<MudGrid>(26);
            builder.AddComponentParameter(27, "Spacing", 3);
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(grid =>
            {
                // Every iteration reuses sequences 29 to 64, which is expected for repeated
                // content; with no key set, cards are matched between renders by position.
                foreach (var ea in _achievements)
                {
                    grid.OpenComponent<MudItem>(29);
                    // xs 12 gives each card a full row on the smallest screens; sm 4 splits a
                    // 12-column row into 12 / 4 = 3 cards, which fits the at most three
                    // achievements kept.
                    grid.AddComponentParameter(30, "xs", 12);
                    grid.AddComponentParameter(31, "sm", 4);
                    grid.AddAttribute(32, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudCard>(33);
                        item.AddComponentParameter(34, "Class", "x-glass x-elevated h-100");
                        item.AddComponentParameter(35, "Elevation", 0);
                        item.AddComponentParameter(36, "Style", "border-radius: 20px;");
                        item.AddAttribute(37, "ChildContent", (RenderFragment)(card =>
                        {
                            card.OpenComponent<MudCardContent>(38);
                            card.AddAttribute(39, "ChildContent", (RenderFragment)(content =>
                            {
                                content.OpenElement(40, "div");
                                content.AddAttribute(41, "class", "d-flex align-center gap-2 mb-2");

                                content.OpenComponent<MudIcon>(42);
                                content.AddComponentParameter(43, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 17.27 18.18 21l-1.64-7.03L22 9.24l-7.19-.61L12 2 9.19 8.63 2 9.24l5.46 4.73L5.82 21z\"/>");
                                // Icon and chip both call TierColor with the same tier, so a
                                // card's icon and its tier chip share one colour.
                                content.AddComponentParameter(44, "Color", TierColor(ea.Achievement.Tier));
                                content.AddComponentParameter(45, "Size", Size.Large);
                                content.CloseComponent();

                                content.OpenComponent<MudChip<string>>(47);
                                content.AddComponentParameter(48, "Size", (Size?)Size.Small);
                                content.AddComponentParameter(49, "Color", (Color?)TierColor(ea.Achievement.Tier));
                                content.AddComponentParameter(50, "Variant", (Variant?)Variant.Outlined);
                                // Boxing the enum makes the chip show the tier's enum member name
                                // as its text, not a localized label.
                                content.AddAttribute(51, "ChildContent", (RenderFragment)(chip => chip.AddContent(52, (object)ea.Achievement.Tier)));
                                content.CloseComponent();

                                content.CloseElement();

                                content.OpenComponent<MudText>(54);
                                content.AddComponentParameter(55, "Typo", Typo.subtitle2);
                                content.AddComponentParameter(56, "Style", "font-weight: 600;");
                                content.AddAttribute(57, "ChildContent", (RenderFragment)(title => title.AddContent(58, ea.Achievement.Title)));
                                content.CloseComponent();

                                content.OpenComponent<MudText>(60);
                                content.AddComponentParameter(61, "Typo", Typo.caption);
                                content.AddComponentParameter(62, "Class", "mud-text-secondary mt-1");
                                content.AddAttribute(63, "ChildContent", (RenderFragment)(description => description.AddContent(64, ea.Achievement.Description)));
                                content.CloseComponent();
                            }));
                            card.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<WidgetEmptyCard>(65);
            builder.AddComponentParameter(66, "Icon", "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,5h-2V3H7v2H5C3.9,5,3,5.9,3,7v1c0,2.55,1.92,4.63,4.39,4.94c0.63,1.5,1.98,2.63,3.61,2.96V19H7v2h10v-2h-4v-3.1 c1.63-0.33,2.98-1.46,3.61-2.96C19.08,12.63,21,10.55,21,8V7C21,5.9,20.1,5,19,5z M5,8V7h2v3.82C5.84,10.4,5,9.3,5,8z M19,8 c0,1.3-0.84,2.4-2,2.82V7h2V8z\"/>");
            builder.AddComponentParameter(67, "Color", Color.Warning);
            builder.AddComponentParameter(68, "Title", L["AchievementsShowcase"].Value);
            builder.AddComponentParameter(69, "Message", "No achievements yet");
            builder.AddComponentParameter(70, "TestKey", "achievements");
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Runs once when the component is initialized; Blazor re-renders after it completes, which is
    /// when the list or empty branch replaces the loading card.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // With ConfigureAwait(false) the code after this await need not resume on the
            // renderer's synchronization context; it only assigns fields and logs, leaving the
            // re-render to the framework.
            var earned = await Api.GetMyAchievementsAsync().ConfigureAwait(false);
            // Sorts newest first by EarnedAt and keeps up to three: earned dates on days 1, 5, 3
            // and 9 keep 9, 5 and 3, and a list of two keeps both. Ties keep the API's order
            // because OrderByDescending is a stable sort.
            _achievements = [.. earned.OrderByDescending(e => e.EarnedAt).Take(3)];
        }
        catch (Exception ex)
        {
            // Silently render whatever we have (typically the empty state) — the tile is non-critical.
            Logger.LogDebug(ex, "Dashboard.Tiles.Achievements: load failed; rendering empty");
        }
        finally
        {
            // Runs on success and failure alike, so the loading card never stays up after the
            // fetch ends.
            _loading = false;
        }
    }

    /// <summary>
    /// Maps an award tier to a MudBlazor colour: Platinum to Secondary, Gold to Warning, Silver to
    /// Default, and any other tier value to Tertiary.
    /// </summary>
    private static Color TierColor(AchievementTier tier) => tier switch
    {
        AchievementTier.Platinum => Color.Secondary,
        AchievementTier.Gold => Color.Warning,
        AchievementTier.Silver => Color.Default,
        _ => Color.Tertiary,
    };
}
