/*
 * A routed page that loads one workout session and the user's achievements once, then shows a
 * summary of that session. OnInitializedAsync fills _session and _newAchievements and clears
 * _loading, and BuildRenderTree reads those three fields to pick one of three views: a progress
 * bar while loading, an error state with a link back when no session is available, or the summary
 * itself. The summary is an optional alert for recent achievements, then a page shell holding stat
 * cards built by StatCard and two navigation links. FormatDuration turns the session's second
 * count into the duration card's text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.WorkoutDetails;

/// <summary>
/// The guid constraint means a non-GUID segment does not match this route, so Id is always a parsed
/// Guid here.
/// </summary>
[Route("/workouts/{Id:guid}/summary")]
public class WorkoutSummary : ComponentBase
{
    /// <summary>
    /// SVG inner markup passed as the Icon parameter of the error empty state.
    /// </summary>
    private const string ErrorIcon =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";

    /// <summary>
    /// SVG inner markup passed as the Icon of the achievements alert.
    /// </summary>
    private const string TrophyIcon =
        "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M19,5h-2V3H7v2H5C3.9,5,3,5.9,3,7v1c0,2.55,1.92,4.63,4.39,4.94c0.63,1.5,1.98,2.63,3.61,2.96V19H7v2h10v-2h-4v-3.1 c1.63-0.33,2.98-1.46,3.61-2.96C19.08,12.63,21,10.55,21,8V7C21,5.9,20.1,5,19,5z M5,8V7h2v3.82C5.84,10.4,5,9.3,5,8z M19,8 c0,1.3-0.84,2.4-2,2.82V7h2V8z\"/>";

    [Parameter] public Guid Id { get; set; }

    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.WorkoutDetails.WorkoutSummary> L { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    /// <summary>
    /// Null before loading finishes, and also when the call fails or returns null; _loading is what
    /// tells those cases apart.
    /// </summary>
    private WorkoutSessionDto? _session;
    /// <summary>
    /// Starts true so the first render, before the API calls finish, shows only the progress bar.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Starts empty so the Count check in BuildRenderTree still works when loading throws before
    /// this field is assigned.
    /// </summary>
    private List<EarnedAchievementDto> _newAchievements = new();

    /// <summary>
    /// Sequence numbers are fixed per source position. Each nested RenderFragment starts again at 0
    /// because it has its own sequence scope.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(0, (string)CL["AppTitle"]);
            title.AddMarkupContent(1, " — ");
            title.AddContent(2, (string)L["WorkoutSummary"]);
        }));
        builder.CloseComponent();

        // Returning here leaves the page title as the only other content while data loads.
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(2);
            builder.AddComponentParameter(3, "Indeterminate", true);
            builder.AddComponentParameter(4, "Color", Color.Primary);
            builder.AddComponentParameter(5, "Class", "mb-4");
            builder.CloseComponent();
            return;
        }

        // The local copy is captured by the lambdas below, so the null check also covers them.
        var session = _session;
        if (session is null)
        {
            builder.OpenComponent<EmptyState>(6);
            builder.AddComponentParameter(7, "Icon", ErrorIcon);
            builder.AddComponentParameter(8, "Message", CL["ErrorOccurred"].Value);
            builder.AddAttribute(9, "Cta", (RenderFragment)(cta =>
            {
                cta.OpenComponent<MudButton>(0);
                cta.AddComponentParameter(1, "Variant", Variant.Outlined);
                cta.AddComponentParameter(2, "Href", "/workouts");
                cta.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)CL["BackToWorkouts"])));
                cta.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // The alert is placed above the page shell and is left out when nothing was earned
        // recently.
        if (_newAchievements.Count > 0)
        {
            builder.OpenComponent<MudAlert>(10);
            builder.AddComponentParameter(11, "Severity", Severity.Success);
            builder.AddComponentParameter(12, "Icon", TrophyIcon);
            builder.AddComponentParameter(13, "Class", "mb-4");
            builder.AddComponentParameter(14, "Style", "border-radius:16px;");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(alert =>
            {
                alert.OpenElement(0, "strong");
                alert.AddContent(1, (string)L["AchievementUnlocked"]);
                alert.CloseElement();
                // Each achievement gets one span. Reusing sequence numbers 2–4 on every pass is
                // the usual pattern for loops.
                foreach (var earned in _newAchievements)
                {
                    alert.OpenElement(2, "span");
                    alert.AddAttribute(3, "class", "ms-2");
                    alert.AddContent(4, earned.Achievement.Title);
                    alert.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<PageShell>(16);
        builder.AddComponentParameter(17, "Title", (string)L["WorkoutSummary"]);
        // A null CompletedAt gives a null subtitle. The month name follows the current culture.
        builder.AddComponentParameter(18, "Subtitle", session.CompletedAt?.ToString("MMMM d, yyyy"));
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(shell =>
        {
            shell.OpenComponent<MudGrid>(0);
            shell.AddComponentParameter(1, "Spacing", 3);
            shell.AddComponentParameter(2, "Class", "mb-5");
            shell.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
            {
                // The Duration card appears only when a duration exists, so the grid holds one to
                // three cards.
                if (session.DurationSeconds.HasValue)
                {
                    grid.AddContent(0, StatCard(CL["Duration"],
                        value => value.AddContent(0, FormatDuration(session.DurationSeconds.Value))));
                }

                // The Total sets card always appears and shows the number of entries in the
                // session's Sets.
                grid.AddContent(1, StatCard(L["TotalSets"],
                    value => value.AddContent(0, session.Sets.Count)));

                if (session.PerceivedExertion.HasValue)
                {
                    // The RPE card appears only when PerceivedExertion has a value and shows it
                    // with a fixed " / 10" suffix.
                    grid.AddContent(2, StatCard(CL["RPE"], value =>
                    {
                        value.AddContent(0, session.PerceivedExertion);
                        value.AddMarkupContent(1, " / 10");
                    }));
                }
            }));
            shell.CloseComponent();

            shell.OpenElement(4, "div");
            shell.AddAttribute(5, "class", "d-flex gap-3");
            shell.OpenComponent<PageBackLink>(6);
            shell.AddComponentParameter(7, "Href", "/workouts");
            shell.AddComponentParameter(8, "Label", (string)CL["BackToWorkouts"]);
            shell.CloseComponent();
            shell.OpenComponent<MudButton>(9);
            shell.AddComponentParameter(10, "Variant", Variant.Filled);
            shell.AddComponentParameter(11, "Color", Color.Primary);
            shell.AddComponentParameter(12, "Href", "/");
            shell.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(0, (string)CL["Dashboard"])));
            shell.CloseComponent();
            shell.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a label and a value fragment in a grid item and card. With xs 6 and sm 4 on MudGrid's
    /// 12 columns, that gives two cards per row on extra-small screens and three on larger ones.
    /// </summary>
    private static RenderFragment StatCard(string label, RenderFragment value) => builder =>
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddComponentParameter(1, "xs", 6);
        builder.AddComponentParameter(2, "sm", 4);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudCard>(0);
            item.AddComponentParameter(1, "Class", "x-elevated x-glass");
            item.AddComponentParameter(2, "Elevation", 0);
            item.AddComponentParameter(3, "Style", "border-radius: 20px;");
            item.AddAttribute(4, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(0);
                card.AddComponentParameter(1, "Class", "text-center");
                card.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudText>(0);
                    content.AddComponentParameter(1, "Typo", Typo.button);
                    content.AddComponentParameter(2, "Style", "color:inherit; opacity:0.72;");
                    content.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, label)));
                    content.CloseComponent();

                    content.OpenComponent<MudText>(4);
                    content.AddComponentParameter(5, "Typo", Typo.h4);
                    content.AddComponentParameter(6, "Style", "color:inherit; font-weight:800;");
                    content.AddAttribute(7, "ChildContent", value);
                    content.CloseComponent();
                }));
                card.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Runs once. The session is fetched before the achievements, so a failure there skips the
    /// achievements call and leaves the list empty. A failure only in the achievements call still
    /// shows the session, just without the alert.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            _session = await Api.GetWorkoutSessionAsync(Id).ConfigureAwait(false);

            var all = await Api.GetMyAchievementsAsync().ConfigureAwait(false);
            // "New" means earned within the last five minutes, measured in UTC. Example: earned at
            // 12:00 and loaded at 12:04, it is shown; loaded at 12:06, it is not.
            _newAchievements = all
                .Where(a => a.EarnedAt >= DateTimeOffset.UtcNow.AddMinutes(-5))
                .ToList();
        }
        catch
        {
        }
        finally
        {
            // Cleared whether loading succeeded or failed, so the next render moves past the
            // progress bar.
            _loading = false;
        }
    }

    /// <summary>
    /// Uses TotalHours so long sessions are not capped at a day. Examples: 3725 s is about 1.03 h
    /// and gives "1h 2m"; 90000 s gives "25h 0m"; 1799 s gives "29m", because leftover seconds are
    /// dropped.
    /// </summary>
    private static string FormatDuration(int seconds)
    {
        var ts = TimeSpan.FromSeconds(seconds);
        return ts.TotalHours >= 1
            ? $"{(int)ts.TotalHours}h {ts.Minutes}m"
            : $"{ts.Minutes}m";
    }
}
