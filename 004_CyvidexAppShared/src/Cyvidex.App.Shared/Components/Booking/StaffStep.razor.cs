/*
 * Loads the eligible staff for each distinct service in the draft once, at initialization, and
 * caches the results by service id. It then lets the user assign a practitioner, or none, to each
 * cart line. Any assignment clears the chosen start time and notifies the parent through
 * OnChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Models;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Booking;

public partial class StaffStep
{
    /// <summary>Step 2 — choose a practitioner per service (or leave it to anyone available).</summary>
    [Parameter, EditorRequired]
    public Guid OrgId { get; set; }

    [Parameter, EditorRequired]
    public BookingDraft Draft { get; set; } = default!;

    [Parameter]
    public EventCallback OnChanged { get; set; }

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private ILogger<StaffStep> Logger { get; set; } = default!;
    [Inject] private IStringLocalizer<Common> CL { get; set; } = default!;

    /// <summary>
    /// This cache is keyed by BookableServiceId, and a service has no entry if its load never
    /// completed.
    /// </summary>
    private readonly Dictionary<Guid, IReadOnlyList<StaffEligibilityDto>> _eligible = new();

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Distinct ensures each service is fetched once. The calls run one after another, so
            // the first failure ends the loop and later services get no entry.
            foreach (var serviceId in Draft.Lines.Select(l => l.BookableServiceId).Distinct())
            {
                _eligible[serviceId] = await Api.GetEligibleStaffForServiceAsync(OrgId, serviceId);
            }
        }
        catch (Exception ex)
        {
            // Eligibility is best-effort — an empty list still allows "anyone available".
            Logger.LogWarning(ex, "Booking.StaffStep.Load failed orgId={OrgId}", OrgId);
        }
    }

    public void SelectStaff(BookingCartLine line, Guid? staffUserId)
    {
        // A null id leaves the line without a specific staff member.
        line.StaffUserId = staffUserId;
        // Available start times depend on who performs the service, so the earlier choice is
        // dropped.
        Draft.ChosenStartsAt = null;
        OnChanged.InvokeAsync();
    }
}
