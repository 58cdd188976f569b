/*
 * Computes midnight of the current local day as a DateTimeOffset, and maps two routes to a page
 * that renders the availability body as child content of the staff surface guard.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Sites;
namespace Cyvidex.App.Shared.Pages.Staff;

/// <summary>Start of the current local business day for the staff views, with the zone's offset.</summary>
public static class StaffWindow
{
    public static DateTimeOffset LocalDayStart() => LocalDayStart(TimeZoneInfo.Local, DateTimeOffset.UtcNow);

    /// <summary>
    /// The offset is the one in effect at utcNow. For example, a UTC+2 zone at 23:30 UTC on day D
    /// gives 01:30 local on D+1, so the result is D+1 00:00 +02:00.
    /// </summary>
    public static DateTimeOffset LocalDayStart(TimeZoneInfo zone, DateTimeOffset utcNow)
    {
        var localNow = TimeZoneInfo.ConvertTime(utcNow, zone);
        return new DateTimeOffset(localNow.Date, localNow.Offset);
    }
}

/// <summary>Availability page for staff, shown behind the staff surface guard.</summary>
[Route("/stylist/availability")]
[Route("/practitioner/availability")]
public class StaffAvailability : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<StaffSurfaceGuard>(0);
        // The sequence numbers 0, 1 and 2 are fixed literals so Blazor's render diffing can match
        // frames between renders.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<StaffAvailabilityBody>(2);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
