/*
 * Checks the app's API client against a fake API keyed by "METHOD path". A successful read is
 * deserialized, and a write sends its DTO as camel-case JSON to its route. Failed reads come back
 * as null or an empty list rather than throwing, while failed writes throw HttpRequestException.
 */
using System.Net;
using System.Text.Json;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Tests;

public class ApiClientTests
{
    [Fact]
    public async Task Reads_and_writes_go_to_their_routes_and_failures_come_back_as_null_or_empty()
    {
        var api = new FakeApi();
        var client = api.Client();
        api.Json("GET /api/v1/me", UiContext.Member("Ada"));
        api.Status("PUT /api/v1/profile/notifications", HttpStatusCode.NoContent);

        Assert.Equal("Ada", (await client.GetMeAsync())!.User.DisplayName);
        await client.UpdateNotificationPreferencesAsync(new NotificationPreferencesDto(false, true, true, false, false));
        // Single fails unless the PUT was recorded exactly once, and the parsed body must carry a
        // lower-case email property holding false.
        var sent = JsonDocument.Parse(api.Calls.Single(c => c.Call == "PUT /api/v1/profile/notifications").Body!).RootElement;
        Assert.False(sent.GetProperty("email").GetBoolean());

        // Registering a route again replaces its answer, so GET me, which gave a profile above,
        // now answers 401.
        api.Status("GET /api/v1/me", HttpStatusCode.Unauthorized);
        api.Status("GET /api/v1/profile/notifications", HttpStatusCode.Unauthorized);
        api.Status("GET /api/v1/me/health/today", HttpStatusCode.Forbidden);
        Assert.Null(await client.GetMeAsync());
        Assert.Null(await client.GetNotificationPreferencesAsync());
        Assert.Empty(await client.GetHealthTodayAsync());
        Assert.Empty(await client.GetMyAppointmentsAsync(Guid.NewGuid()));      // 404
        api.Status("PUT /api/v1/profile/notifications", HttpStatusCode.BadRequest);
        // Writes do not swallow failures the way reads do: a 400 on the PUT surfaces as an
        // exception.
        await Assert.ThrowsAsync<HttpRequestException>(() => client.UpdateNotificationPreferencesAsync(new(true, true, true, false, false)));
        var (org, package) = (Guid.NewGuid(), Guid.NewGuid());
        api.Status($"DELETE /api/v1/orgs/{org}/appointments/packages/{package}", HttpStatusCode.Forbidden);
        await Assert.ThrowsAsync<HttpRequestException>(() => client.DeleteMembershipPackageAsync(org, package));
    }
}
