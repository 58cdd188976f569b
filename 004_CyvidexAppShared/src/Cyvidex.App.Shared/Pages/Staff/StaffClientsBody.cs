/*
 * Renders the client roster for the organisation named by a cascaded StaffContext and reloads
 * whenever that organisation changes. OnParametersSetAsync fetches clients for Staff.OrgId,
 * remembers which organisation it loaded, and discards a response if the organisation changed in
 * the meantime. Rendering then shows a spinner, an empty state or a table. ClientHref builds each
 * row's name link from the current route and falls back to the organisation kind.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Staff;

/// <summary>
/// The signed-in stylist's / practitioner's client roster in the cascaded
/// <see cref="StaffContext"/> organisation: name, visit count, last and next visit.
/// Each name links to the client detail page of the same staff surface.
/// </summary>
public class StaffClientsBody : ComponentBase
{
    private const string NoClientsIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.97 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";

    private IReadOnlyList<StaffClientSummaryDto> _clients = Array.Empty<StaffClientSummaryDto>();
    private bool _loading = true;
    /// <summary>
    /// The organisation the last request was started for. It is compared with Staff.OrgId to skip a
    /// refetch when parameters are set again for the same organisation, and with the captured id to
    /// drop stale responses.
    /// </summary>
    private Guid? _loadedOrgId;

    [CascadingParameter] public StaffContext? Staff { get; set; }
    [Inject] private IStringLocalizer<Resources.Pages.Staff.StaffClients> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Common> CL { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ILogger<StaffClientsBody> Logger { get; set; } = default!;

    protected override async Task OnParametersSetAsync()
    {
        // When Staff is null, the spinner stays up, because _loading stays true until a load
        // completes.
        if (Staff is null || Staff.OrgId == _loadedOrgId)
        {
            return;
        }

        var orgId = Staff.OrgId;
        // Recorded before the await, so a parameter set for another organisation overwrites it,
        // and the check below can detect the stale result.
        _loadedOrgId = orgId;
        _loading = true;

        IReadOnlyList<StaffClientSummaryDto> clients;
        try
        {
            clients = await Api.GetStaffClientsAsync(orgId);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "StaffSelf.Clients.Load failed orgId={OrgId}", orgId);
            Snackbar.Add(L["LoadFailed"].Value, Severity.Error);
            // A failure still ends loading, with an empty list, so the empty state appears after
            // the error snackbar.
            clients = Array.Empty<StaffClientSummaryDto>();
        }

        // The active organisation may have changed while the request was in flight.
        if (_loadedOrgId != orgId)
        {
            // Leaves _loading and the list untouched, because the newer request started for the
            // new organisation sets them.
            return;
        }

        _clients = clients;
        _loading = false;
    }

    /// <summary>
    /// Detail link on the surface the list is shown on (/stylist or /practitioner); when the
    /// route names neither, the organisation kind decides (hair salons are the stylist surface).
    /// </summary>
    private string ClientHref(Guid clientUserId)
    {
        // A null Staff does not equal HairSalon, so when the route names neither tier, it falls
        // back to the practitioner link.
        var tier = RouteContext.Resolve(Nav.ToBaseRelativePath(Nav.Uri)).Tier;
        var stylist = tier switch
        {
            Tier.Stylist => true,
            Tier.Practitioner => false,
            _ => Staff?.Kind == OrganizationKind.HairSalon,
        };
        return stylist ? AppRoutes.Stylist.Client(clientUserId) : AppRoutes.Practitioner.Client(clientUserId);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddComponentParameter(1, "Title", L["StaffClientsTitle"].Value);
        // string.Format fills the localized header with the organisation name. There is no
        // subtitle without a staff context.
        builder.AddComponentParameter(2, "Subtitle", Staff is null ? null : string.Format(CL["StaffOrgHeader"].Value, Staff.OrgName));
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderClients);
        builder.CloseComponent();
    }

    private void RenderClients(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddComponentParameter(1, "Indeterminate", true);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "Class", "d-block mx-auto my-8");
            builder.CloseComponent();
            return;
        }

        if (_clients.Count == 0)
        {
            builder.OpenComponent<EmptyState>(4);
            builder.AddComponentParameter(5, "Icon", NoClientsIcon);
            builder.AddComponentParameter(6, "Message", L["NoClients"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudPaper>(7);
        builder.AddComponentParameter(8, "Elevation", 2);
        builder.AddComponentParameter(9, "data-testid", "staff-clients-list");
        builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudSimpleTable>(0);
            paper.AddComponentParameter(1, "Dense", true);
            paper.AddComponentParameter(2, "Hover", true);
            paper.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderTable);
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "thead");
        builder.OpenElement(1, "tr");
        RenderCell(builder, 2, "th", L["ClientColumn"].Value);
        RenderCell(builder, 3, "th", L["VisitsColumn"].Value);
        RenderCell(builder, 4, "th", L["LastVisitColumn"].Value);
        RenderCell(builder, 5, "th", L["NextVisitColumn"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(6, "tbody");
        foreach (var client in _clients)
        {
            builder.OpenElement(7, "tr");
            // Keying rows by UserId lets the diff match rows by client across reloads rather than
            // by position. Duplicate keys among siblings make Blazor throw.
            builder.SetKey(client.UserId);
            builder.AddAttribute(8, "data-testid", "staff-client-row");

            builder.OpenElement(9, "td");
            builder.OpenComponent<MudLink>(10);
            builder.AddComponentParameter(11, "Href", ClientHref(client.UserId));
            builder.AddComponentParameter(12, "data-testid", "staff-client-link");
            // The lambda captures the foreach variable, which is new on each iteration, so each
            // link shows its own client's name.
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(link => link.AddContent(0, client.DisplayName)));
            builder.CloseComponent();
            builder.CloseElement();

            RenderCell(builder, 14, "td", client.VisitCount.ToString());
            RenderCell(builder, 15, "td", FormatDate(client.LastVisitAt));
            RenderCell(builder, 16, "td", FormatDate(client.NextVisitAt));
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// A null date shows the NoVisitDate text. Other dates are converted to local time and use the
    /// current culture's short date pattern "d".
    /// </summary>
    private string FormatDate(DateTimeOffset? at) =>
        at is { } value ? value.ToLocalTime().ToString("d") : L["NoVisitDate"].Value;

    /// <summary>
    /// The region scopes the inner sequence numbers 0 and 1, so many cells can share them under one
    /// parent. The caller's numbers keep the header cells and each row's cells distinct.
    /// </summary>
    private static void RenderCell(RenderTreeBuilder builder, int sequence, string element, string content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, element);
        builder.AddContent(1, content);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
