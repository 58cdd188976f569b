/*
 * Lists recent audit entries for the organisation in the cascaded scope. OnInitializedAsync
 * requests up to ten feed items once. BuildRenderTree then picks one of three states: three
 * skeleton bars while _feed is null, a "No recent activity." line when the feed is empty, or a
 * dense list. The list has one row per entry with the action as a chip, the summary, and a
 * formatted timestamp. The card is a flex column whose content area grows and scrolls, so a long
 * list stays inside the card's height.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.Shared.Dtos;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets.Admin;

public class AuditLogWidget : ComponentBase
{
    /// <summary>
    /// Null means not yet loaded, or that loading was skipped or failed; an empty Items list is a
    /// separate, loaded state.
    /// </summary>
    private AuditFeedDto? _feed;

    [CascadingParameter] public DashboardScopeContextValue? Scope { get; set; }

    [Inject] private ILogger<AuditLogWidget> Logger { get; set; } = default!;

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        // The d-flex flex-column classes here, plus flex-grow-1 on the content, let the content
        // fill the card's remaining height.
        builder.AddComponentParameter(1, "Class", "x-elevated h-100 d-flex flex-column");
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Style", "border-radius:16px; overflow:hidden;");
        builder.AddComponentParameter(4, "data-testid", "widget-AuditLog");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(6);
            card.AddComponentParameter(7, "Class", "flex-grow-1");
            // min-height:0 lets the flex child shrink below its content size, so overflow-y:auto
            // produces a scrollbar instead of stretching the card.
            card.AddComponentParameter(8, "Style", "min-height:0; overflow-y:auto;");
            card.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(10);
                content.AddComponentParameter(11, "Typo", Typo.subtitle2);
                content.AddComponentParameter(12, "Class", "mud-text-secondary mb-2");
                content.AddAttribute(13, "ChildContent", (RenderFragment)(title =>
                    title.AddContent(14, WidgetPresentation.Title("AuditLog", null, Scope?.OrgKind))));
                content.CloseComponent();

                // Three rectangle skeletons stand in for list rows; only the first two carry mb-1,
                // so the last has no trailing margin.
                if (_feed is null)
                {
                    content.OpenComponent<MudSkeleton>(15);
                    content.AddComponentParameter(16, "Class", "mb-1");
                    content.AddComponentParameter(17, "Height", "32px");
                    content.AddComponentParameter(18, "SkeletonType", SkeletonType.Rectangle);
                    content.CloseComponent();
                    // Literal whitespace between the skeletons, emitted as markup content with its
                    // own sequence number.
                    content.AddMarkupContent(19, "\r\n            ");
                    content.OpenComponent<MudSkeleton>(20);
                    content.AddComponentParameter(21, "Class", "mb-1");
                    content.AddComponentParameter(22, "Height", "32px");
                    content.AddComponentParameter(23, "SkeletonType", SkeletonType.Rectangle);
                    content.CloseComponent();
                    content.AddMarkupContent(24, "\r\n            ");
                    content.OpenComponent<MudSkeleton>(25);
                    content.AddComponentParameter(26, "Height", "32px");
                    content.AddComponentParameter(27, "SkeletonType", SkeletonType.Rectangle);
                    content.CloseComponent();
                    return;
                }

                // Checked only after the null test, so Items is dereferenced only on a loaded
                // feed.
                if (_feed.Items.Count == 0)
                {
                    content.OpenComponent<MudText>(28);
                    content.AddComponentParameter(29, "Typo", Typo.body2);
                    content.AddComponentParameter(30, "Class", "mud-text-secondary");
                    content.AddAttribute(31, "ChildContent", (RenderFragment)(empty =>
                        empty.AddContent(32, "No recent activity.")));
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<MudList<AuditFeedItemDto>>(33);
                content.AddComponentParameter(34, "Dense", true);
                content.AddAttribute(35, "ChildContent", (RenderFragment)(list =>
                {
                    // Take(10) caps the rows even if the API returns more than the ten requested;
                    // the `!` relies on the null check above.
                    foreach (var item in _feed!.Items.Take(10))
                    {
                        list.OpenComponent<MudListItem<AuditFeedItemDto>>(36);
                        list.AddComponentParameter(37, "Dense", (bool?)true);
                        list.AddAttribute(38, "ChildContent", (RenderFragment)(row =>
                        {
                            row.OpenElement(39, "div");
                            row.AddAttribute(40, "class", "d-flex align-center gap-2 flex-wrap");

                            // The chip shows the entry's action; size, variant and colour are the
                            // same for every row.
                            row.OpenComponent<MudChip<string>>(41);
                            row.AddComponentParameter(42, "Size", (Size?)Size.Small);
                            row.AddComponentParameter(43, "Variant", (Variant?)Variant.Outlined);
                            row.AddComponentParameter(44, "Color", (Color?)Color.Primary);
                            row.AddAttribute(45, "ChildContent", (RenderFragment)(chip =>
                                chip.AddContent(46, item.Action)));
                            row.CloseComponent();
                            row.AddMarkupContent(47, "\r\n                            ");

                            row.OpenElement(48, "div");
                            row.AddAttribute(49, "class", "flex-grow-1");

                            row.OpenComponent<MudText>(50);
                            row.AddComponentParameter(51, "Typo", Typo.body2);
                            row.AddAttribute(52, "ChildContent", (RenderFragment)(summary =>
                                summary.AddContent(53, item.Summary)));
                            row.CloseComponent();
                            row.AddMarkupContent(54, "\r\n                                ");

                            row.OpenComponent<MudText>(55);
                            row.AddComponentParameter(56, "Typo", Typo.button);
                            row.AddComponentParameter(57, "Class", "mud-text-secondary");
                            row.AddAttribute(58, "ChildContent", (RenderFragment)(time =>
                            {
                                // LocalTime receives the raw item.At value with a pattern of
                                // abbreviated month, day, and 24-hour hours and minutes; the shown
                                // text is produced by that component.
                                time.OpenComponent<LocalTime>(59);
                                time.AddComponentParameter(60, "Value", item.At);
                                time.AddComponentParameter(61, "Format", "MMM d HH:mm");
                                time.CloseComponent();
                            }));
                            row.CloseComponent();

                            // The first call closes the inner flex-grow div holding the two texts;
                            // the second closes the outer row div opened before the chip.
                            row.CloseElement();
                            row.CloseElement();
                        }));
                        list.CloseComponent();
                    }
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        if (Scope?.OrgId is { } orgId)
        {
            // take: 10 matches the ten rows the list shows; without an org id no request is made
            // and the skeleton stays.
            try { _feed = await Api.GetOrgAuditFeedAsync(orgId, take: 10); }
            catch { }
        }
        // Logged after the fetch attempt, including when it was skipped or failed; the org is null
        // when no scope cascades in.
        Logger.LogDebug("Dashboard.Widget.AuditLog org={Org}", Scope?.OrgId);
    }
}
