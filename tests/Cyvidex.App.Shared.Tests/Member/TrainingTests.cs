/*
 * Checks the member training views against a fake API: logging a set in the running workout,
 * starting a freeform workout, and switching the range of an empty gym leaderboard. Each test
 * registers the routes the component calls and drives it through data-testid selectors or chip
 * text. It then asserts on the markup, the recorded request body, the navigation URI or the
 * captured query string.
 */
using System.Net;
using System.Net.Http.Json;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Pages.WorkoutDetails;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvidex.App.Shared.Tests.Member;

public class TrainingTests
{
    /// <summary>
    /// A running session started five minutes ago with the given sets and no plan; one id ties
    /// together the session list, the set POST and the reload.
    /// </summary>
    private static WorkoutSessionDto Session(Guid id, params WorkoutSetDto[] sets) => new(
        id, Guid.NewGuid(), null, null, WorkoutStatus.InProgress, DateTimeOffset.UtcNow.AddMinutes(-5), null, null, null, null, sets);

    [Fact]
    public async Task Logging_a_set_posts_it_to_the_running_workout_and_shows_the_reloaded_sets()
    {
        await using var ui = new UiContext();
        var id = Guid.NewGuid();
        var set = new WorkoutSetDto(Guid.NewGuid(), null, "Squat", 1, 10, 10, null, null, null, DateTimeOffset.UtcNow);
        // The page finds the running workout through the member's session list.
        ui.Api.Json("GET /api/v1/me/workout-sessions", new[] { Session(id) });
        ui.Api.Json($"POST /api/v1/workout-sessions/{id}/sets", set);
        // The reload after the POST returns the session with the new set, which the page then
        // shows.
        ui.Api.Json($"GET /api/v1/workout-sessions/{id}", Session(id, set));

        var cut = ui.Render<ActiveWorkout>();
        cut.WaitForAssertion(() => cut.Find("input[data-testid=workout-exercise-name]"));
        cut.Find("input[data-testid=workout-exercise-name]").Input("Squat");
        cut.Find("button[data-testid=workout-add-set]").Click();

        // The reloaded set is displayed as the exercise name, a dash and its rep count.
        cut.WaitForAssertion(() => Assert.Contains("Squat — 10 reps", cut.Markup));
        var post = Assert.Single(ui.Api.Calls, c => c.Call.StartsWith("POST"));
        Assert.Contains("\"exerciseNameSnapshot\":\"Squat\"", post.Body);
        // The test never entered a rep count, so the 10 reps in the body come from the form
        // itself.
        Assert.Contains("\"actualReps\":10", post.Body);
    }

    [Fact]
    public async Task Starting_a_freeform_workout_creates_an_in_progress_session_and_opens_it()
    {
        await using var ui = new UiContext();
        ui.Api.Json("GET /api/v1/training-plans", Array.Empty<TrainingPlanDto>());
        ui.Api.Json("POST /api/v1/workout-sessions", Session(Guid.NewGuid()));

        var cut = ui.Render<StartWorkout>();
        // Chooses freeform mode, so no training plan is attached.
        cut.Find("[data-testid=workout-mode-free]").Click();
        cut.Find("button[data-testid=workout-start]").Click();

        // On success the page navigates to the active workout view.
        cut.WaitForAssertion(() => Assert.EndsWith("/workouts/active", ui.Services.GetRequiredService<NavigationManager>().Uri));
        var post = Assert.Single(ui.Api.Calls, c => c.Call == "POST /api/v1/workout-sessions");
        Assert.Contains("\"trainingPlanId\":null", post.Body);
        // The status is sent as the enum's integer value, not its name.
        Assert.Contains($"\"status\":{(int)WorkoutStatus.InProgress}", post.Body);
    }

    [Fact]
    public async Task An_empty_leaderboard_still_offers_the_other_ranges_and_asks_for_the_one_chosen()
    {
        await using var ui = new UiContext();
        var gym = Guid.NewGuid();
        var asked = new List<string>();
        // Records each query string so the test can see which range was asked for; every answer is
        // an empty list.
        ui.Api.On($"GET /api/v1/gyms/{gym}/leaderboard", req =>
        {
            asked.Add(req.RequestUri!.Query);
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = JsonContent.Create(Array.Empty<LeaderboardEntryDto>()) };
        });

        var cut = ui.Render<GymLeaderboardPanel>(p => p.Add(x => x.GymId, gym));
        // An empty leaderboard shows its placeholder but keeps the range chips clickable.
        cut.WaitForAssertion(() => Assert.Contains("Coming soon.", cut.Markup));
        cut.FindAll(".mud-chip").First(c => c.TextContent.Trim() == "Last 90 days").Click();

        // The latest request must carry the chosen 90-day range.
        cut.WaitForAssertion(() => Assert.Contains("days=90", asked.Last()));
    }
}
