/*
 * Loads the exercise catalogue once and shows a card with the total count, the first three
 * exercise names in alphabetical order and a button linking to /exercises. _loading starts true,
 * so the card renders with a skeleton until the call finishes. After that, an empty list,
 * including one left by a failed load, switches to the empty card. The accent falls back to
 * Success when WidgetPresentation.AccentColor returns Color.Default, both in the empty card and in
 * the header.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>Exercise catalogue tile: how many exercises there are, a few of their names, and a link to <c>/exercises</c>.</summary>
public class ExerciseCatalogWidget : ComponentBase
{
    [Parameter] public JsonElement? Config { get; set; }

    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Dashboard> L { get; set; } = default!;
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Common> CL { get; set; } = default!;
    [Inject] private ILogger<ExerciseCatalogWidget> Logger { get; set; } = default!;
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Left empty if the call throws; otherwise replaced by the list the API returns.
    /// </summary>
    private IReadOnlyList<ExerciseCatalogItemDto> _exercises = [];
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var title = WidgetPresentation.Title("ExerciseCatalog", Config, null);
        var icon = WidgetPresentation.Icon("ExerciseCatalog", Config);
        var accent = WidgetPresentation.AccentColor(Config);
        // The empty card is used only once loading is over, so a slow call does not flash the
        // no-exercises message.
        if (!_loading && _exercises.Count == 0)
        {
            builder.OpenComponent<WidgetEmptyCard>(0);
            builder.AddComponentParameter(1, "Icon", icon);
            builder.AddComponentParameter(2, "Color", accent == Color.Default ? Color.Success : accent);
            builder.AddComponentParameter(3, "Title", title);
            builder.AddComponentParameter(4, "Message", L["NoExercisesYet"].Value);
            builder.AddComponentParameter(5, "TestKey", "exercise-catalog");
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudCard>(10);
        builder.AddComponentParameter(11, "Class", "x-elevated x-lift h-100 d-flex flex-column");
        builder.AddComponentParameter(12, "Elevation", 0);
        builder.AddComponentParameter(13, "Style", "border-radius:20px;overflow:hidden;");
        builder.AddComponentParameter(14, "data-testid", "widget-exercise-catalog");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardContent>(16);
            card.AddComponentParameter(17, "Class", "flex-grow-1");
            card.AddComponentParameter(18, "Style", "min-height:0;overflow-y:auto;");
            card.AddAttribute(19, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(20, WidgetPresentation.Header(icon, accent == Color.Default ? Color.Success : accent, title));

                // While loading, only the header and a skeleton are shown; the action button below
                // is still rendered because it sits outside this fragment.
                if (_loading)
                {
                    content.OpenComponent<MudSkeleton>(30);
                    content.AddComponentParameter(31, "Width", "60%");
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<MudText>(32);
                content.AddComponentParameter(33, "Typo", Typo.h5);
                content.AddComponentParameter(34, "Style", "font-weight:800;");
                content.AddAttribute(35, "ChildContent", (RenderFragment)(t =>
                    t.AddContent(36, string.Format(L["ExercisesCount"].Value, _exercises.Count))));
                content.CloseComponent();

                // OrderBy on Name uses the default culture-aware string comparison, and Take(3)
                // keeps at most three, so with two exercises both are listed.
                foreach (var exercise in _exercises.OrderBy(e => e.Name).Take(3))
                {
                    content.OpenComponent<MudText>(37);
                    content.AddComponentParameter(38, "Typo", Typo.body2);
                    content.AddComponentParameter(39, "Class", "mud-text-secondary");
                    content.AddAttribute(40, "ChildContent", (RenderFragment)(t => t.AddContent(41, exercise.Name)));
                    content.CloseComponent();
                }
            }));
            card.CloseComponent();

            // The actions are a sibling of the content inside the card, so they stay below the
            // content area, which grows and scrolls.
            card.OpenComponent<MudCardActions>(42);
            card.AddAttribute(43, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(44);
                actions.AddComponentParameter(45, "Href", "/exercises");
                actions.AddComponentParameter(46, "Variant", Variant.Text);
                actions.AddComponentParameter(47, "Color", Color.Primary);
                actions.AddComponentParameter(48, "Size", Size.Small);
                actions.AddComponentParameter(49, "EndIcon", Icons.Material.Filled.ChevronRight);
                actions.AddAttribute(50, "ChildContent", (RenderFragment)(t => t.AddContent(51, CL["ViewAll"].Value)));
                actions.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            _exercises = await Api.GetExerciseCatalogAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, "Dashboard.Tiles.ExerciseCatalog: load failed");
        }
        finally
        {
            // Cleared in finally so success and failure both end the skeleton state.
            _loading = false;
        }
    }
}
