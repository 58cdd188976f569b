/*
 * Fetches today's nutrition entries through the API client, totals energy and three
 * macronutrients, and renders either a card with those totals or an empty-state card. RefreshAsync
 * runs once during initialization; after the first render, a 60-second periodic timer drives
 * PollAsync, which calls RefreshAsync again through InvokeAsync. The totals and _hasData are
 * shared by the refresh, poll and render paths. Once data has been seen, later empty or failing
 * fetches keep the previous totals. DisposeAsync cancels the token so the polling loop ends, then
 * disposes the timer and token source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>
/// Dashboard Tiles — Nutrition tile (today's calories + P/C/F). Polls every minute;
/// keeps the last good value on failure. Shows an empty card while there is no data.
/// </summary>
public class NutritionWidget : ComponentBase, System.IAsyncDisposable
{
    private const string NutritionIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11 9H9V2H7v7H5V2H3v7c0 2.12 1.66 3.84 3.75 3.97V22h2.5v-9.03C11.34 12.84 13 11.12 13 9V2h-2v7zm5-3v8h2.5v8H21V2c-2.76 0-5 2.24-5 4z\"/>";

    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private ILogger<NutritionWidget> Logger { get; set; } = default!;

    /// <summary>
    /// Set true on the first non-empty fetch and never cleared, so BuildRenderTree keeps choosing
    /// the card branch from then on.
    /// </summary>
    private bool _hasData;
    /// <summary>
    /// Totals are kcal and grams, overwritten only when a fetch returns at least one entry.
    /// </summary>
    private double _kcal;
    private double _protein, _carbs, _fat;

    /// <summary>
    /// Created once after the first render; OnAfterRender's null check prevents a second polling
    /// loop.
    /// </summary>
    private System.Threading.PeriodicTimer? _timer;
    private System.Threading.CancellationTokenSource? _cts;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The card branch returns early, so only one of the two cards is ever emitted per render.
        if (_hasData)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddComponentParameter(1, "Class", "x-elevated x-lift h-100");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddComponentParameter(3, "Style", "border-radius:20px;");
            builder.AddComponentParameter(4, "data-testid", "widget-nutrition");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(6);
                card.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(8, "div");
                    content.AddAttribute(9, "class", "d-flex align-center gap-2 mb-2");
                    content.OpenComponent<MudIcon>(10);
                    content.AddComponentParameter(11, "Icon", NutritionIcon);
                    content.AddComponentParameter(12, "Color", Color.Success);
                    content.CloseComponent();
                    content.OpenComponent<MudText>(14);
                    content.AddComponentParameter(15, "Typo", Typo.body1);
                    content.AddComponentParameter(16, "Style", "opacity:.72;");
                    content.AddAttribute(17, "ChildContent", (RenderFragment)(label => label.AddContent(18, "Nutrition today")));
                    content.CloseComponent();
                    content.CloseElement();

                    content.OpenComponent<MudText>(20);
                    content.AddComponentParameter(21, "Typo", Typo.h5);
                    content.AddComponentParameter(22, "Style", "font-weight:800;");
                    content.AddAttribute(23, "ChildContent", (RenderFragment)(value =>
                    {
                        // The "0" format rounds to a whole number, e.g. 1234.6 shows as 1235.
                        value.AddContent(24, $"{_kcal:0}");
                        value.OpenComponent<MudText>(25);
                        value.AddComponentParameter(26, "Typo", Typo.subtitle2);
                        value.AddComponentParameter(27, "Inline", true);
                        value.AddComponentParameter(28, "Style", "opacity:.6;");
                        value.AddAttribute(29, "ChildContent", (RenderFragment)(unit => unit.AddContent(30, " kcal")));
                        value.CloseComponent();
                    }));
                    content.CloseComponent();

                    content.OpenComponent<MudText>(32);
                    content.AddComponentParameter(33, "Typo", Typo.caption);
                    content.AddComponentParameter(34, "Style", "opacity:.6;");
                    content.AddAttribute(35, "ChildContent", (RenderFragment)(macros =>
                    {
                        // With totals 120.4, 250 and 69.7 this renders "P 120 / C 250 / F 70 g".
                        macros.AddContent(36, "P ");
                        macros.AddContent(37, $"{_protein:0}");
                        macros.AddContent(38, " / C ");
                        macros.AddContent(39, $"{_carbs:0}");
                        macros.AddContent(40, " / F ");
                        macros.AddContent(41, $"{_fat:0}");
                        macros.AddContent(42, " g");
                    }));
                    content.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
            return;
        }

        // Shown until some refresh returns at least one entry.
        builder.OpenComponent<WidgetEmptyCard>(43);
        builder.AddComponentParameter(44, "Icon", NutritionIcon);
        builder.AddComponentParameter(45, "Color", Color.Success);
        builder.AddComponentParameter(46, "Title", "Nutrition today");
        builder.AddComponentParameter(47, "TestKey", "nutrition");
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // An initial fetch lets the first render show data without waiting a full poll interval.
        await RefreshAsync().ConfigureAwait(false);
    }

    protected override void OnAfterRender(bool first)
    {
        // OnAfterRender runs after every render, so only the first one may start the loop.
        if (!first || _timer is not null)
        {
            return;
        }

        _cts = new System.Threading.CancellationTokenSource();
        _timer = new System.Threading.PeriodicTimer(TimeSpan.FromSeconds(60));
        // The task is discarded; PollAsync handles its own cancellation, so disposal ends it
        // quietly.
        _ = PollAsync(_cts.Token);
    }

    private async Task PollAsync(System.Threading.CancellationToken ct)
    {
        try
        {
            // WaitForNextTickAsync throws OperationCanceledException once ct is cancelled and
            // returns false once the timer is disposed; either ends the loop.
            while (await _timer!.WaitForNextTickAsync(ct).ConfigureAwait(false))
            {
                // InvokeAsync runs the refresh on the component's dispatcher, since this loop
                // continues off it after ConfigureAwait(false).
                await InvokeAsync(RefreshAsync).ConfigureAwait(false);
            }
        }
        catch (System.OperationCanceledException) { }
    }

    internal async Task RefreshAsync()
    {
        try
        {
            // DateTime.Today is the local date, so "today" follows the device's time zone.
            var today = DateOnly.FromDateTime(System.DateTime.Today);
            IReadOnlyList<NutritionEntryDto> entries = await Api.GetNutritionAsync(today).ConfigureAwait(false);
            if (entries.Count > 0)
            {
                // Null values count as zero, e.g. entries with 500, null and 300 kcal total 800.
                _kcal = entries.Sum(x => x.EnergyKcal ?? 0);
                _protein = entries.Sum(x => x.Protein ?? 0);
                _carbs = entries.Sum(x => x.Carbohydrates ?? 0);
                _fat = entries.Sum(x => x.TotalFat ?? 0);
                _hasData = true;
            }
            else if (_hasData)
            {
                // An empty result keeps the last totals; before any data it just leaves the empty
                // card showing.
                Logger.LogInformation("Dashboard.Tiles.Nutrition: empty; kept last-good");
            }
        }
        catch (System.Exception ex)
        {
            // Any exception leaves the previous totals and _hasData unchanged.
            Logger.LogWarning(ex, "Dashboard.Tiles.Nutrition: refresh failed");
        }

        // Re-renders after every attempt, whether it succeeded, was empty or failed.
        await InvokeAsync(StateHasChanged).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.ValueTask DisposeAsync()
    {
        if (_cts is not null)
        {
            // Cancelling first wakes PollAsync's pending wait so the loop exits before the timer
            // is disposed.
            await _cts.CancelAsync();
        }

        _timer?.Dispose();
        _cts?.Dispose();
    }
}
