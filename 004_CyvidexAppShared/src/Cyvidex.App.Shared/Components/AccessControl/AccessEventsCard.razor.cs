/*
 * Renders a card that lists access events for the organisation in OrgId, with a dropdown that
 * filters them by access result. OnInitializedAsync and each filter change both go through
 * LoadAsync, which asks the API client for up to 100 events and sets the shared _loading,
 * _loadError and _events fields. BuildRenderTree reads those fields on every render and shows
 * exactly one body: skeletons, an error alert, an empty-state text, or one row per event drawn by
 * RenderEventRow.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Cyvidex.App.Shared.Resources;
using Cyvidex.App.Shared.Services;
using Cyvidex.Domain.Enums;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.AccessControl;

public class AccessEventsCard : ComponentBase
{
    /// <summary>
    /// SVG path markup given to MudIcon as its Icon parameter; it is used only in the card header.
    /// </summary>
    private const string EventNoteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 10H7v2h10v-2zm2-7h-1V1h-2v2H8V1H6v2H5c-1.11 0-1.99.9-1.99 2L3 19c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm0 16H5V8h14v11zm-5-5H7v2h7v-2z\"/>";

    /// <summary>
    /// Null until the first call to the API client succeeds; after that it holds the latest
    /// successful result, and a failed reload keeps the old list.
    /// </summary>
    private List<AccessEventLogDto>? _events;
    /// <summary>
    /// Starts as true so that the first render, which ComponentBase performs while
    /// OnInitializedAsync is still awaiting, shows the skeletons and not an empty card.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// The currently selected result filter, where null stands for the unfiltered choice; LoadAsync
    /// passes it straight to the API client.
    /// </summary>
    private AccessResult? _filter;
    /// <summary>
    /// Takes priority over _events when rendering, so a failed reload shows the alert even while
    /// stale events are still held.
    /// </summary>
    private bool _loadError;

    [Inject] private IStringLocalizer<Common> L { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Parameter] public Guid OrgId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Style", "border-radius:20px;");
        builder.AddComponentParameter(3, "Class", "x-elevated");
        builder.AddComponentParameter(4, "data-testid", "access-events-card");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(8, "div");
                content.AddAttribute(9, "class", "d-flex align-center gap-2 mb-3");

                content.OpenComponent<MudIcon>(10);
                content.AddComponentParameter(11, "Icon", EventNoteIcon);
                content.AddComponentParameter(12, "Color", Color.Primary);
                content.CloseComponent();

                content.OpenComponent<MudText>(14);
                content.AddComponentParameter(15, "Typo", Typo.h6);
                content.AddAttribute(16, "ChildContent", (RenderFragment)(title =>
                    title.AddContent(17, L["AcxEventsTitle"].Value)));
                content.CloseComponent();

                content.OpenComponent<MudSpacer>(19);
                content.CloseComponent();

                // The select is bound one way: Value shows _filter, and changes come back only
                // through OnFilterChangedAsync, which also triggers a reload.
                content.OpenComponent<MudSelect<AccessResult?>>(21);
                content.AddComponentParameter(22, "Value", _filter);
                content.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<AccessResult?>(this, OnFilterChangedAsync));
                content.AddComponentParameter(24, "Variant", Variant.Outlined);
                content.AddComponentParameter(25, "Margin", Margin.Dense);
                content.AddComponentParameter(26, "Style", "min-width:120px;");
                content.AddComponentParameter(27, "data-testid", "events-filter");
                content.AddAttribute(28, "ChildContent", (RenderFragment)(items =>
                {
                    items.OpenComponent<MudSelectItem<AccessResult?>>(29);
                    // Casting null to AccessResult? makes this item's value match the select's
                    // type, so choosing it clears _filter.
                    items.AddComponentParameter(30, "Value", (AccessResult?)null);
                    items.AddAttribute(31, "ChildContent", (RenderFragment)(item =>
                        item.AddContent(32, L["AcxFilterAll"].Value)));
                    items.CloseComponent();

                    items.OpenComponent<MudSelectItem<AccessResult?>>(34);
                    items.AddComponentParameter(35, "Value", (AccessResult?)AccessResult.Granted);
                    items.AddAttribute(36, "ChildContent", (RenderFragment)(item =>
                        item.AddContent(37, L["AcxFilterGranted"].Value)));
                    items.CloseComponent();

                    items.OpenComponent<MudSelectItem<AccessResult?>>(39);
                    items.AddComponentParameter(40, "Value", (AccessResult?)AccessResult.Denied);
                    items.AddAttribute(41, "ChildContent", (RenderFragment)(item =>
                        item.AddContent(42, L["AcxFilterDenied"].Value)));
                    items.CloseComponent();
                }));
                content.CloseComponent();

                content.CloseElement();

                // Exactly one body branch renders, checked in this order: loading, then error,
                // then data. If no call has succeeded yet and none is in progress, only the header
                // is shown.
                if (_loading)
                {
                    content.OpenComponent<MudSkeleton>(43);
                    content.AddComponentParameter(44, "Height", "40px");
                    content.AddComponentParameter(45, "SkeletonType", SkeletonType.Rectangle);
                    content.AddComponentParameter(46, "Class", "mb-2");
                    content.CloseComponent();

                    content.OpenComponent<MudSkeleton>(48);
                    content.AddComponentParameter(49, "Height", "40px");
                    content.AddComponentParameter(50, "SkeletonType", SkeletonType.Rectangle);
                    content.AddComponentParameter(51, "Width", "60%");
                    content.CloseComponent();
                }
                else if (_loadError)
                {
                    content.OpenComponent<MudAlert>(52);
                    content.AddComponentParameter(53, "Severity", Severity.Error);
                    content.AddComponentParameter(54, "data-testid", "events-load-error");
                    content.AddAttribute(55, "ChildContent", (RenderFragment)(alert =>
                        alert.AddContent(56, L["AcxLoadError"].Value)));
                    content.CloseComponent();
                }
                else if (_events is not null)
                {
                    if (_events.Count == 0)
                    {
                        content.OpenComponent<MudText>(57);
                        content.AddComponentParameter(58, "Typo", Typo.body2);
                        content.AddComponentParameter(59, "Class", "mud-text-secondary");
                        content.AddAttribute(60, "ChildContent", (RenderFragment)(empty =>
                            empty.AddContent(61, L["AcxNoEvents"].Value)));
                        content.CloseComponent();
                    }
                    else
                    {
                        // Sequence numbers inside RenderEventRow repeat on every iteration, which
                        // the render tree allows because each row is emitted at the same place in
                        // the loop.
                        foreach (var ev in _events)
                        {
                            RenderEventRow(content, ev);
                        }
                    }
                }
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Appends one flex row for a single event: timestamp, member, optional device and credential,
    /// a coloured result chip, and the reason.
    /// </summary>
    private void RenderEventRow(RenderTreeBuilder builder, AccessEventLogDto ev)
    {
        // Only Granted counts as granted, and every other result value is drawn as denied. For
        // example, Result = Denied gives Color.Error and the label key AcxResultDenied.
        var granted = ev.Result == AccessResult.Granted;

        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "data-testid", "access-event-row");
        builder.AddAttribute(64, "class", "d-flex align-center gap-2 flex-wrap mb-2");

        builder.OpenComponent<MudText>(65);
        builder.AddComponentParameter(66, "Typo", Typo.caption);
        builder.AddComponentParameter(67, "Class", "mud-text-secondary");
        builder.AddComponentParameter(68, "Style", "min-width:140px;");
        builder.AddAttribute(69, "ChildContent", (RenderFragment)(time =>
            time.AddContent(70, ev.OccurredAt.ToLocalTime().ToString("g"))));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(72);
        builder.AddComponentParameter(73, "Typo", Typo.body2);
        builder.AddAttribute(74, "ChildContent", (RenderFragment)(member =>
            member.AddContent(75, ev.MemberName ?? "—")));
        builder.CloseComponent();

        // The device caption is left out entirely when the label is null or empty, rather than
        // rendered as blank text.
        if (!string.IsNullOrEmpty(ev.DeviceLabel))
        {
            builder.OpenComponent<MudText>(76);
            builder.AddComponentParameter(77, "Typo", Typo.caption);
            builder.AddComponentParameter(78, "Class", "mud-text-secondary");
            builder.AddAttribute(79, "ChildContent", (RenderFragment)(device =>
                device.AddContent(80, ev.DeviceLabel)));
            builder.CloseComponent();
        }

        if (ev.CredentialType.HasValue)
        {
            builder.OpenComponent<MudText>(81);
            builder.AddComponentParameter(82, "Typo", Typo.caption);
            builder.AddComponentParameter(83, "Class", "mud-text-secondary");
            builder.AddAttribute(84, "ChildContent", (RenderFragment)(credential =>
                credential.AddContent(85, (object)ev.CredentialType.Value)));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudChip<string>>(86);
        builder.AddComponentParameter(87, "Size", (Size?)Size.Small);
        builder.AddComponentParameter(88, "Color", (Color?)(granted ? Color.Success : Color.Error));
        builder.AddComponentParameter(89, "Variant", (Variant?)Variant.Filled);
        builder.AddAttribute(90, "ChildContent", (RenderFragment)(chip =>
            chip.AddContent(91, L[granted ? "AcxResultGranted" : "AcxResultDenied"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(93);
        builder.AddComponentParameter(94, "Typo", Typo.caption);
        builder.AddComponentParameter(95, "Class", "mud-text-secondary");
        builder.AddAttribute(96, "ChildContent", (RenderFragment)(reason =>
            reason.AddContent(97, ev.Reason)));
        builder.CloseComponent();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        await LoadAsync();
    }

    /// <summary>
    /// Resets the flags before the call so that a retry after an error shows skeletons again. Any
    /// exception from the API client is caught and only raises _loadError, and the finally block
    /// clears _loading on both paths. The component re-renders after awaited lifecycle and
    /// event-callback tasks, so these field changes reach the screen without an explicit
    /// StateHasChanged call.
    /// </summary>
    private async Task LoadAsync()
    {
        _loading = true;
        _loadError = false;
        try
        {
            // Requests at most 100 events, using the org id and the current _filter value.
            _events = await Api.GetAccessEventsAsync(OrgId, _filter, take: 100);
        }
        catch (Exception)
        {
            _loadError = true;
        }
        finally
        {
            _loading = false;
        }
    }

    private async Task OnFilterChangedAsync(AccessResult? value)
    {
        // _filter must be assigned before LoadAsync runs, because LoadAsync reads the field
        // instead of taking a parameter; the select also shows the new value from this field on
        // the next render.
        _filter = value;
        await LoadAsync();
    }
}
