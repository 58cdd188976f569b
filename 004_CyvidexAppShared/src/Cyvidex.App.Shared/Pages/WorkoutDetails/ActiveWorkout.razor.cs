/*
 * Drives the page for the user's in-progress workout. On init it loads the first InProgress
 * session and seeds the elapsed time from its start. After rendering it starts a one-second timer
 * that counts that value up. The user can post new sets and finally mark the session completed.
 * Sets are numbered from the count already on the loaded session, and a successful add refetches
 * the session so the next number follows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Resources.Pages.WorkoutDetails;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.WorkoutDetails;

/// <summary>
/// Portal page for the active workout. A live timer (elapsed since StartedAt),
/// quick "Add set" with set number auto-increment, exercise name input,
/// reps and weight. Large "Finish Workout" button at the bottom.
/// </summary>
[Route("/workouts/active")]
public partial class ActiveWorkout : ComponentBase, IDisposable
{
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = null!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.WorkoutDetails.ActiveWorkout> L { get; set; } = null!;
    [Inject] private ICyvidexApiClient Api { get; set; } = null!;

    private WorkoutSessionDto? _session;

    private bool _loading = true;
    private bool _finishing;
    private bool _addingSet;
    private TimeSpan _elapsed;
    private string? _errorMessage;
    private System.Timers.Timer? _timer;

    // Add set form
    private string _exerciseName = string.Empty;
    private int _reps = 10;
    private decimal _weightKg;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Find the InProgress session
            var sessions = await Api.GetMyWorkoutSessionsAsync(WorkoutStatus.InProgress).ConfigureAwait(false);
            // If no InProgress session comes back, _session stays null, so the timer never starts
            // and both actions return early.
            _session = sessions.FirstOrDefault();
            if (_session?.StartedAt is not null)
            {
                // Example: a session started 90 seconds ago gives an _elapsed of 00:01:30, which
                // the timer then counts up from.
                _elapsed = DateTimeOffset.UtcNow - _session.StartedAt.Value;
            }
        }
        catch
        {
            // Ignore load errors.
        }
        finally
        {
            _loading = false;
        }
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // This runs after every render, but the null check means one timer is created, and only
        // once a session has loaded.
        if (_timer is null && _session is not null)
        {
            _timer = new System.Timers.Timer(1000);
            _timer.Elapsed += (_, _) =>
            {
                // Elapsed time grows by counted ticks rather than being recomputed from StartedAt,
                // so any drift in tick timing carries into both the displayed and the submitted
                // duration.
                _elapsed = _elapsed.Add(TimeSpan.FromSeconds(1));
                // The Elapsed event fires on a thread-pool thread, so the re-render is marshalled
                // through InvokeAsync.
                InvokeAsync(StateHasChanged);
            };
            _timer.Start();
        }
    }

    private async Task AddSetAsync()
    {
        if (_session is null || string.IsNullOrWhiteSpace(_exerciseName))
        {
            return;
        }

        _addingSet = true;
        _errorMessage = null;

        try
        {
            // With three sets already on the session, the new set gets Order 4.
            var nextSetNumber = _session.Sets.Count + 1;
            // Reps fill both actual and target; a weight of zero or less is sent as null for both
            // weights.
            var dto = new WorkoutSetCreateDto(
                ExerciseCatalogItemId: null,
                ExerciseNameSnapshot: _exerciseName,
                Order: nextSetNumber,
                ActualReps: _reps,
                TargetReps: _reps,
                ActualWeightKg: _weightKg > 0 ? _weightKg : null,
                TargetWeightKg: _weightKg > 0 ? _weightKg : null,
                RestSeconds: null,
                CompletedAt: DateTimeOffset.UtcNow);

            var result = await Api.AddWorkoutSetAsync(_session.Id, dto).ConfigureAwait(false);
            if (result is not null)
            {
                // Reload session to get updated sets
                var updated = await Api.GetWorkoutSessionAsync(_session.Id).ConfigureAwait(false);
                // Replacing _session with the refetched copy keeps the Sets count current for the
                // next number; the exercise name is left in place.
                _session = updated;
                _reps = 10;
                _weightKg = 0;
            }
        }
        catch
        {
            _errorMessage = CL["ErrorOccurred"].Value;
        }
        finally
        {
            _addingSet = false;
        }
    }

    private async Task FinishWorkoutAsync()
    {
        if (_session is null)
        {
            return;
        }

        _finishing = true;
        _errorMessage = null;
        // Stopping before the request freezes _elapsed, so the duration sent matches what was
        // shown.
        _timer?.Stop();

        try
        {
            // DurationSeconds truncates the elapsed time, so 00:12:05.7 becomes 725.
            var update = new WorkoutSessionUpdateDto(
                Status: WorkoutStatus.Completed,
                StartedAt: _session.StartedAt,
                CompletedAt: DateTimeOffset.UtcNow,
                DurationSeconds: (int)_elapsed.TotalSeconds,
                ReadinessAfter: null,
                PerceivedExertion: null, Notes: null,
                RowVersion: null);

            await Api.UpdateWorkoutSessionAsync(_session.Id, update).ConfigureAwait(false);
            Nav.NavigateTo(AppRoutes.Workouts.Summary(_session.Id));
        }
        catch
        {
            // On failure the button is re-enabled and the timer resumes, so the workout keeps
            // running and can be finished again.
            _finishing = false;
            _errorMessage = CL["ErrorOccurred"].Value;
            _timer?.Start();
        }
    }

    /// <summary>
    /// Stops and releases the timer when the component is removed, so ticks no longer call back
    /// into it.
    /// </summary>
    public void Dispose()
    {
        _timer?.Stop();
        _timer?.Dispose();
    }
}
