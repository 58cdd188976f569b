/*
 * Shows a read-only table of the services returned for the organisation of the cascaded
 * StaffContext. OnParametersSetAsync fetches the list only when the organisation id changes, sorts
 * it and clears the loading flag. The render methods read the same three fields, so what appears
 * depends on where that load stands. Rendering is built by hand: PageShell wraps a fragment that
 * picks a spinner, an empty state or a table, and the table rows come from RenderTable through the
 * RenderCell and RenderText helpers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Navigation;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Staff;

/// <summary>
/// The services the signed-in stylist / practitioner performs in the cascaded
/// <see cref="StaffContext"/> organisation — the active services they are individually
/// eligible for (§6.10.4 E-9): name, category, duration and price. Read-only; the
/// catalogue and eligibility are managed by the organisation's admins.
/// </summary>
public class StaffServicesBody : ComponentBase
{
    private const string NoServicesIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m1.1-2H3.9c-.5 0-.9.4-.9.9v16.2c0 .4.4.9.9.9h16.2c.4 0 .9-.5.9-.9V3.9c0-.5-.5-.9-.9-.9zM11 7h6v2h-6V7zm0 4h6v2h-6v-2zm0 4h6v2h-6zM7 7h2v2H7zm0 4h2v2H7zm0 4h2v2H7z\"/>";

    private IReadOnlyList<BookableServiceDto> _services = Array.Empty<BookableServiceDto>();
    /// <summary>
    /// Starts true so the first render shows the spinner, not the empty state; without a cascaded
    /// StaffContext nothing clears it.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Organisation of the latest load started, not finished; it both skips repeat loads and marks
    /// responses that arrive too late.
    /// </summary>
    private Guid? _loadedOrgId;

    [CascadingParameter] public StaffContext? Staff { get; set; }
    [Inject] private IStringLocalizer<Resources.Pages.Staff.StaffServices> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Resources.Common> CL { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private ILogger<StaffServicesBody> Logger { get; set; } = default!;

    protected override async Task OnParametersSetAsync()
    {
        // This runs on every parameter set; e.g. after loading org A, another call with A returns
        // here, while a switch to B reloads.
        if (Staff is null || Staff.OrgId == _loadedOrgId)
        {
            return;
        }

        var orgId = Staff.OrgId;
        // Recorded before the await, so a call for another organisation overwrites it while this
        // request is pending.
        _loadedOrgId = orgId;
        _loading = true;

        IReadOnlyList<BookableServiceDto> services;
        try
        {
            services = await Api.GetMyStaffServicesAsync(orgId);
        }
        catch (Exception ex)
        {
            // A failed load is logged, reported in a snackbar and treated as an empty list, so the
            // empty state shows instead of a lasting spinner.
            Logger.LogWarning(ex, "StaffSelf.Services.Load failed orgId={OrgId}", orgId);
            Snackbar.Add(L["LoadFailed"].Value, Severity.Error);
            services = Array.Empty<BookableServiceDto>();
        }

        // The active organisation may have changed while the request was in flight.
        if (_loadedOrgId != orgId)
        {
            // _services and _loading are left for the newer call, which sets them when its own
            // request ends.
            return;
        }

        // Current-culture, case-insensitive sort: categories "hair" and "Hair" tie and are then
        // ordered by name; ToList fixes the order for rendering.
        _services = services
            .OrderBy(s => s.Category, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(s => s.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
        _loading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageShell>(0);
        builder.AddComponentParameter(1, "Title", L["StaffServicesTitle"].Value);
        builder.AddComponentParameter(2, "Subtitle", Staff is null ? null : string.Format(CL["StaffOrgHeader"].Value, Staff.OrgName));
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderServices);
        builder.CloseComponent();
    }

    private void RenderServices(RenderTreeBuilder builder)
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

        if (_services.Count == 0)
        {
            // Each branch uses its own sequence numbers (0, 4, 7), so switching between spinner,
            // empty state and table replaces the component rather than reusing it.
            builder.OpenComponent<EmptyState>(4);
            builder.AddComponentParameter(5, "Icon", NoServicesIcon);
            builder.AddComponentParameter(6, "Message", L["NoServices"].Value);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudPaper>(7);
        builder.AddComponentParameter(8, "Elevation", 2);
        builder.AddComponentParameter(9, "data-testid", "staff-services-list");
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
        RenderCell(builder, 2, "th", L["ServiceColumn"].Value);
        RenderCell(builder, 3, "th", L["CategoryColumn"].Value);
        RenderCell(builder, 4, "th", L["DurationColumn"].Value);
        RenderCell(builder, 5, "th", L["PriceColumn"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(6, "tbody");
        foreach (var service in _services)
        {
            builder.OpenElement(7, "tr");
            // Keys rows by service id so the diff matches rows by identity when the list changes;
            // Blazor rejects duplicate keys among siblings, so ids must be unique.
            builder.SetKey(service.Id);
            builder.AddAttribute(8, "data-testid", "staff-service-row");

            builder.OpenElement(9, "td");
            RenderText(builder, 10, Typo.body2, service.Name, "font-weight: 600;");
            if (!string.IsNullOrWhiteSpace(service.Description))
            {
                RenderText(builder, 11, Typo.caption, service.Description, "display: block;");
            }
            // Only active add-ons are listed; e.g. active "Wash", inactive "Mask" and active
            // "Trim" give "Wash, Trim" in the localized format.
            var addOns = service.AddOns.Where(a => a.Active).Select(a => a.Name).ToList();
            if (addOns.Count > 0)
            {
                RenderText(builder, 12, Typo.caption, string.Format(L["AddOns"].Value, string.Join(", ", addOns)), "display: block;");
            }
            builder.CloseElement();

            RenderCell(builder, 13, "td", service.Category);
            RenderCell(builder, 14, "td", string.Format(L["DurationMinutes"].Value, service.BaseDurationMinutes));
            RenderCell(builder, 15, "td", FormatAmount(service.PriceCents, service.Currency));
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private static string FormatAmount(long cents, string currency)
    {
        // Known codes get a symbol; any other code is used followed by a space, e.g. "CHF" gives
        // "CHF 12.00".
        var symbol = currency switch { "EUR" => "€", "USD" => "$", "GBP" => "£", _ => currency + " " };
        // Decimal division keeps cents exact, and N2 uses the current culture: 123450 cents in EUR
        // gives "€1,234.50" under en-US.
        return $"{symbol}{cents / 100m:N2}";
    }

    private static void RenderText(RenderTreeBuilder builder, int sequence, Typo typo, string content, string? style)
    {
        // The region gives the helper its own sequence space, so its fixed 0–3 don't clash with
        // the caller's numbers across repeated calls.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", typo);
        // Style is omitted when null, letting MudText keep its default.
        if (style is not null)
        {
            builder.AddComponentParameter(2, "Style", style);
        }
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, content)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private static void RenderCell(RenderTreeBuilder builder, int sequence, string element, string content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, element);
        builder.AddContent(1, content);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
