/*
 * Exercises the app's services directly, without rendering. It covers MeProvider's caching against
 * FakeApi and TestAuthState, ActiveGymState and ExperienceModeState persisting through a shared
 * MemoryStorage, and the one-shot pending services. It also runs the health sync pipeline from a
 * fake device through the real API client. Each test builds its own fakes, so state passes only
 * through the storage or API objects the test hands in.
 */
using System.Net;
using System.Text.Json;
using Cyvidex.App.Shared.Models;
using Cyvidex.App.Shared.Services;
using Cyvidex.DeviceHealth;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;
using Microsoft.Extensions.Logging.Abstractions;

namespace Cyvidex.App.Shared.Tests;

public class ServicesTests
{
    [Fact]
    public async Task Me_is_fetched_once_cached_and_fetched_again_after_the_sign_in_changes()
    {
        var api = new FakeApi();
        var auth = new TestAuthState();
        var name = "Ada";
        // The handler reads name when each request arrives, so changing the variable later changes
        // the next answer without re-registering the route.
        api.On("GET /api/v1/me", _ => new HttpResponseMessage(HttpStatusCode.OK) { Content = System.Net.Http.Json.JsonContent.Create(UiContext.Member(name)) });
        using var me = new MeProvider(api.Client(auth), auth, NullLogger<MeProvider>.Instance);

        Assert.Equal("Ada", (await me.GetMeAsync())!.User.DisplayName);
        // The second call is served from the cache, which is why only one API call is recorded.
        await me.GetMeAsync();
        Assert.Single(api.Calls);

        name = "Grace";
        // Raising the auth change drops the cached answer, so the next GetMeAsync fetches again
        // and sees the new name.
        auth.Changed();
        Assert.Equal("Grace", (await me.GetMeAsync())!.User.DisplayName);
        Assert.Equal("Grace", (await me.RefreshAsync())!.User.DisplayName);
        // Three calls in total: the first fetch, the fetch after the sign-in change and
        // RefreshAsync, which fetches even though a fresh answer is cached.
        Assert.Equal(3, api.Calls.Count);
    }

    [Fact]
    public async Task Active_gym_and_experience_mode_survive_through_the_storage_backend()
    {
        var storage = new MemoryStorage();
        var (a, b) = (Guid.NewGuid(), Guid.NewGuid());
        // Writer and readers are separate instances sharing one storage, so only what the storage
        // holds can carry the values across.
        await new ActiveGymState(storage).SetAsync(b);
        await new ExperienceModeState(storage).SetAsync(OrganizationKind.Spa);

        var gym = new ActiveGymState(storage);
        // The stored gym is among the available ids, so it is restored as the active one.
        await gym.InitializeAsync([a, b]);
        Assert.Equal(b, gym.ActiveGymId);
        var mode = new ExperienceModeState(storage);
        await mode.InitializeAsync();
        Assert.Equal(OrganizationKind.Spa, mode.CurrentMode);

        var gone = new ActiveGymState(storage);
        await gone.InitializeAsync([a]);          // the stored gym is no longer available: first one
        Assert.Equal(a, gone.ActiveGymId);
        await gone.SetAsync(null);                // "no organisation" is remembered as such
        var none = new ActiveGymState(storage);
        await none.InitializeAsync([a]);
        Assert.Null(none.ActiveGymId);
    }

    [Fact]
    public async Task Pending_invite_navigation_and_booking_hand_on_what_they_were_given_once()
    {
        var invites = new PendingInviteService(new MemoryStorage());
        // The invite token goes through the storage backend, and ClearAsync removes it so a later
        // read gets null.
        await invites.SetAsync("tok-1");
        Assert.Equal("tok-1", await invites.GetAsync());
        await invites.ClearAsync();
        Assert.Null(await invites.GetAsync());

        var navigation = new PendingNavigationService();
        string? raised = null;
        navigation.NavigationRequested += url => raised = url;
        navigation.Request("/join/tok-1");
        Assert.Equal("/join/tok-1", raised);
        // TakePending hands out the requested URL once; the second take finds nothing.
        Assert.Equal("/join/tok-1", navigation.TakePending());
        Assert.Null(navigation.TakePending());

        var booking = new PendingBookingService();
        var draft = new BookingDraft();
        booking.Request(draft);
        // Assert.Same checks that the very draft instance passed to Request comes back out.
        Assert.Same(draft, booking.TakePending());
        Assert.Null(booking.TakePending());
    }

    /// <summary>
    /// A device that is always available and grants health permissions but refuses cycle
    /// permissions; ReadAsync returns one weight sample of 71.5, and every other read returns an
    /// empty list.
    /// </summary>
    private sealed class OneSampleDevice : IDeviceHealthClient
    {
        public HealthStoreKind Kind => HealthStoreKind.HealthConnect;
        public bool IsAvailable => true;
        public Task<bool> RequestPermissionsAsync(CancellationToken ct) => Task.FromResult(true);
        public Task<IReadOnlyList<HealthSampleDto>> ReadAsync(DateTimeOffset since, CancellationToken ct) =>
            Task.FromResult<IReadOnlyList<HealthSampleDto>>([new HealthSampleDto(HealthMetricType.Weight, DateTimeOffset.UtcNow, 71.5, "s-1")]);
        public Task<IReadOnlyList<HealthMetricHourDto>> ReadHourlyAsync(DateTimeOffset since, CancellationToken ct) => Task.FromResult<IReadOnlyList<HealthMetricHourDto>>([]);
        public Task<IReadOnlyList<BloodPressureReadingDto>> ReadBloodPressureAsync(DateTimeOffset since, CancellationToken ct) => Task.FromResult<IReadOnlyList<BloodPressureReadingDto>>([]);
        public Task<IReadOnlyList<HealthActivitySessionDto>> ReadActivitySessionsAsync(DateTimeOffset since, CancellationToken ct) => Task.FromResult<IReadOnlyList<HealthActivitySessionDto>>([]);
        public Task<IReadOnlyList<NutritionEntryDto>> ReadNutritionAsync(DateTimeOffset since, CancellationToken ct) => Task.FromResult<IReadOnlyList<NutritionEntryDto>>([]);
        public Task<IReadOnlyList<CycleEntryDto>> ReadCycleAsync(DateTimeOffset since, CancellationToken ct) => Task.FromResult<IReadOnlyList<CycleEntryDto>>([]);
        public Task<bool> RequestCyclePermissionsAsync(CancellationToken ct) => Task.FromResult(false);
    }

    [Fact]
    public async Task A_health_sync_sends_the_device_samples_through_the_api_and_moves_the_high_water_mark()
    {
        var api = new FakeApi();
        api.Status("POST /api/v1/me/integrations/health/sync", HttpStatusCode.NoContent);
        var storage = new MemoryStorage();
        var sync = new HealthSyncService(new OneSampleDevice(), api.Client(), NullLogger<HealthSyncService>.Instance);
        var scheduler = new HealthSyncScheduler(sync, storage, NullLogger<HealthSyncScheduler>.Instance);

        await scheduler.SyncNowAsync(fullWindow: true);

        // The device's sample must reach the API body as samples[0].value with its number
        // unchanged.
        var body = JsonDocument.Parse(api.Calls.Single(c => c.Call == "POST /api/v1/me/integrations/health/sync").Body!).RootElement;
        Assert.Equal(71.5, body.GetProperty("samples")[0].GetProperty("value").GetDouble());
        // Indexing Values throws if the key is missing, so this also checks that the scheduler
        // wrote its last-sync key to storage.
        Assert.NotNull(storage.Values["cyvidex.health.lastSync"]);

        // The second service shares the same FakeApi, so Calls still holds the first POST, and the
        // count below proves the no-op device added no POST.
        await new HealthSyncService(new NoopDeviceHealthClient(), api.Client(), NullLogger<HealthSyncService>.Instance).SyncNowAsync();
        Assert.Single(api.Calls, c => c.Call.StartsWith("POST"));   // an unavailable device sends nothing
    }
}
