/*
 * A Blazor page at /nutrition that shows one day's nutrition entries from the API client. It shows
 * summed macro totals with day-over-day deltas, a calorie split bar, and an expandable nutrient
 * table for each entry. The render tree is built by hand, and the RenderXxx helpers read fields
 * that LoadAsync fills. LoadAsync runs on init and on every date change: it fetches the day, then
 * calls BuildSummary, then BuildDeltasAsync. That order matters because the deltas compare against
 * the totals. A version counter makes any superseded load drop its results.
 */
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Cyvidex.App.Shared.Components;
using Cyvidex.App.Shared.Components.Health;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Pages.Nutrition;

[Route("/nutrition")]
public class Nutrition : ComponentBase
{
    [Inject] private IStringLocalizer<Cyvidex.App.Shared.Resources.Pages.Nutrition.Nutrition> L { get; set; } = default!;
    /// <summary>
    /// Used twice per load: once for the selected day and once for the day before it.
    /// </summary>
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;

    /// <summary>
    /// Raw SVG inner markup handed to MudIcon as the Icon of every entry title.
    /// </summary>
    private const string RestaurantIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11 9H9V2H7v7H5V2H3v7c0 2.12 1.66 3.84 3.75 3.97V22h2.5v-9.03C11.34 12.84 13 11.12 13 9V2h-2v7zm5-3v8h2.5v8H21V2c-2.76 0-5 2.24-5 4z\"/>";

    /// <summary>
    /// Replaced wholesale by each successful load and never mutated in place.
    /// </summary>
    private List<NutritionEntryDto> _entries = [];
    /// <summary>
    /// Starts true so the first render, before OnInitializedAsync finishes, shows the progress bar
    /// instead of the empty-state alert.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Defaults to today's local date.
    /// </summary>
    private DateOnly _selectedDate = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// Sums over all entries, with a null nutrient counted as zero.
    /// </summary>
    private double _totalKcal;
    private double _totalProtein;
    private double _totalCarbs;
    private double _totalFat;
    /// <summary>
    /// Each macro's share of macro-derived calories, in percent; the three sum to about 100, or are
    /// all zero.
    /// </summary>
    private double _proteinPct;
    private double _carbsPct;
    private double _fatPct;

    /// <summary>
    /// Sequence numbers restart inside each RenderFragment lambda, so the repeated small numbers in
    /// nested fragments do not collide with the outer ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "Nutrition")));
        builder.CloseComponent();

        builder.OpenComponent<PageShell>(3);
        builder.AddComponentParameter(4, "Title", "Nutrition");
        // Method groups are cast to RenderFragment, so they read the current fields each time
        // PageShell renders them.
        builder.AddAttribute(5, "Actions", (RenderFragment)RenderDatePicker);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    /// <summary>
    /// A string text field with InputType.Date stands in for a date picker; the value is written as
    /// yyyy-MM-dd, the form an HTML date input uses.
    /// </summary>
    private void RenderDatePicker(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTextField<string>>(0);
        b.AddComponentParameter(1, "Value", _selectedDate.ToString("yyyy-MM-dd"));
        b.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, OnDateStringChanged));
        b.AddComponentParameter(3, "InputType", InputType.Date);
        b.AddComponentParameter(4, "Label", "Day");
        b.AddComponentParameter(5, "Variant", Variant.Outlined);
        b.AddComponentParameter(6, "Style", "min-width:160px;");
        b.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder b)
    {
        // There is no early return here, so while a reload runs the bar sits above content still
        // built from the previous fields. On the first load those fields are all zero.
        if (_loading)
        {
            b.OpenComponent<MudProgressLinear>(0);
            b.AddComponentParameter(1, "Indeterminate", true);
            b.AddComponentParameter(2, "Color", Color.Primary);
            b.AddComponentParameter(3, "Class", "mb-4");
            b.CloseComponent();
        }

        // The empty state appears only once loading has finished, and the return skips the tiles
        // and panels.
        if (!_loading && _entries.Count == 0)
        {
            b.OpenElement(4, "div");
            b.AddAttribute(5, "data-testid", "nutrition-empty");
            b.OpenComponent<MudAlert>(6);
            b.AddComponentParameter(7, "Severity", Severity.Info);
            b.AddComponentParameter(8, "Class", "mb-4");
            b.AddAttribute(9, "ChildContent", (RenderFragment)(c =>
                c.AddContent(10, "No nutrition entries for this day. Sync Health Connect to import your data.")));
            b.CloseComponent();
            b.CloseElement();
            return;
        }

        b.OpenElement(11, "div");
        b.AddAttribute(12, "class", "x-stat-row mb-5");
        // Energy is shown to whole kcal and the macros to tenths of a gram. Delta text stays null
        // and direction stays Unknown until BuildDeltasAsync sets them.
        RenderStatTile(b, "energy", L["EnergyKcalLabel"].Value, _totalKcal.ToString("F0"), _kcalDelta, _kcalDirection);
        RenderStatTile(b, "protein", L["ProteinLabel"].Value, _totalProtein.ToString("F1"), _proteinDelta, _proteinDirection);
        RenderStatTile(b, "carbs", L["CarbsLabel"].Value, _totalCarbs.ToString("F1"), _carbsDelta, _carbsDirection);
        RenderStatTile(b, "fat", L["FatLabel"].Value, _totalFat.ToString("F1"), _fatDelta, _fatDirection);
        b.CloseElement();

        // The card is gated on summed EnergyKcal, while the bar widths come from macro grams, so
        // entries with macros but no kcal hide the split.
        if (_totalKcal > 0)
        {
            b.OpenComponent<MudCard>(13);
            b.AddComponentParameter(14, "Class", "x-elevated pa-3 mb-5");
            b.AddComponentParameter(15, "Elevation", 0);
            b.AddComponentParameter(16, "Style", "border-radius:20px;");
            b.AddAttribute(17, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardContent>(0);
                card.AddAttribute(1, "ChildContent", (RenderFragment)RenderMacroSplit);
                card.CloseComponent();
            }));
            b.CloseComponent();
        }

        b.OpenComponent<MudPaper>(18);
        b.AddComponentParameter(19, "Class", "x-glass pa-2");
        b.AddComponentParameter(20, "Elevation", 0);
        b.AddComponentParameter(21, "Style", "border-radius:20px;");
        b.AddAttribute(22, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudExpansionPanel>(0);
            paper.AddComponentParameter(1, "Text", L["EntriesHeading"].Value);
            // The entry list starts collapsed; each entry inside it is its own nested panel.
            paper.AddComponentParameter(2, "Expanded", false);
            paper.AddAttribute(3, "ChildContent", (RenderFragment)RenderEntries);
            paper.CloseComponent();
        }));
        b.CloseComponent();
    }

    /// <summary>
    /// Every tile passes FavourableDirection.Unknown, so no change is marked as good or bad, and
    /// the caption names the comparison with yesterday.
    /// </summary>
    private void RenderStatTile(RenderTreeBuilder b, string key, string label, string value, string? delta, TrendDirection direction)
    {
        b.OpenComponent<HealthStatTile>(0);
        b.AddComponentParameter(1, "Key", key);
        b.AddComponentParameter(2, "Label", label);
        b.AddComponentParameter(3, "Value", value);
        b.AddComponentParameter(4, "Delta", delta);
        b.AddComponentParameter(5, "Direction", direction);
        b.AddComponentParameter(6, "GoodDirection", FavourableDirection.Unknown);
        b.AddComponentParameter(7, "DeltaCaption", L["VsYesterday"].Value);
        b.CloseComponent();
    }

    /// <summary>
    /// Draws a 12px flex row of three coloured segments whose widths are the macro percentages,
    /// followed by a matching legend.
    /// </summary>
    private void RenderMacroSplit(RenderTreeBuilder b)
    {
        b.OpenComponent<MudText>(0);
        b.AddComponentParameter(1, "Typo", Typo.subtitle1);
        b.AddComponentParameter(2, "Class", "mb-3");
        b.AddComponentParameter(3, "Style", "font-weight:600;");
        b.AddAttribute(4, "ChildContent", (RenderFragment)(t => t.AddContent(5, L["MacroSplit"].Value)));
        b.CloseComponent();

        b.OpenElement(6, "div");
        b.AddAttribute(7, "class", "d-flex");
        b.AddAttribute(8, "style", "height:12px;border-radius:6px;overflow:hidden;");
        // The hover title shows grams, while the segment width shows the calorie share.
        RenderBarSegment(b, _proteinPct, "#4caf50", "Protein " + _totalProtein.ToString("F1") + "g");
        RenderBarSegment(b, _carbsPct, "#2196f3", "Carbs " + _totalCarbs.ToString("F1") + "g");
        RenderBarSegment(b, _fatPct, "#ff9800", "Fat " + _totalFat.ToString("F1") + "g");
        b.CloseElement();

        b.OpenElement(9, "div");
        b.AddAttribute(10, "class", "d-flex gap-3 mt-1");
        RenderLegendItem(b, "<span style=\"color:#4caf50;\">■</span> Protein");
        RenderLegendItem(b, "<span style=\"color:#2196f3;\">■</span> Carbs");
        RenderLegendItem(b, "<span style=\"color:#ff9800;\">■</span> Fat");
        b.CloseElement();
    }

    private static void RenderBarSegment(RenderTreeBuilder b, double pct, string color, string title)
    {
        b.OpenElement(0, "div");
        // Widths are rounded to whole percent, so 33.3/33.3/33.3 becomes 33% each and leaves a 1%
        // gap; the rounding can also overshoot.
        b.AddAttribute(1, "style", "width:" + pct.ToString("F0") + "%;background:" + color + ";");
        b.AddAttribute(2, "title", title);
        b.CloseElement();
    }

    /// <summary>
    /// AddMarkupContent inserts the string as raw HTML; every caller passes a fixed literal.
    /// </summary>
    private static void RenderLegendItem(RenderTreeBuilder b, string markup)
    {
        b.OpenComponent<MudText>(0);
        b.AddComponentParameter(1, "Typo", Typo.caption);
        b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddMarkupContent(3, markup)));
        b.CloseComponent();
    }

    /// <summary>
    /// Every iteration uses the same sequence numbers and no key, so panels are matched by position
    /// when the list changes.
    /// </summary>
    private void RenderEntries(RenderTreeBuilder b)
    {
        foreach (var entry in _entries)
        {
            b.OpenComponent<MudExpansionPanel>(0);
            b.AddComponentParameter(1, "Class", "mb-2");
            b.AddComponentParameter(2, "Style", "border-radius:12px;");
            // A foreach variable is fresh on each iteration, so each closure renders its own
            // entry.
            b.AddAttribute(3, "TitleContent", (RenderFragment)(t => RenderEntryTitle(t, entry)));
            b.AddAttribute(4, "ChildContent", (RenderFragment)(c => RenderEntryDetails(c, entry)));
            b.CloseComponent();
        }
    }

    /// <summary>
    /// Lays out an icon with the name and meal/time on the left, and the entry's kcal on the right.
    /// </summary>
    private static void RenderEntryTitle(RenderTreeBuilder b, NutritionEntryDto entry)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "d-flex align-center justify-space-between w-100 flex-wrap gap-2");

        b.OpenElement(2, "div");
        b.AddAttribute(3, "class", "d-flex align-center gap-2");
        b.OpenComponent<MudIcon>(4);
        b.AddComponentParameter(5, "Icon", RestaurantIcon);
        b.AddComponentParameter(6, "Color", Color.Primary);
        b.AddComponentParameter(7, "Size", Size.Small);
        b.CloseComponent();

        b.OpenElement(8, "div");
        b.OpenComponent<MudText>(9);
        b.AddComponentParameter(10, "Typo", Typo.body1);
        b.AddComponentParameter(11, "Style", "font-weight:600;");
        // With no Name, the meal type's enum text is used as the title.
        b.AddAttribute(12, "ChildContent", (RenderFragment)(t => t.AddContent(13, entry.Name ?? entry.MealType.ToString())));
        b.CloseComponent();
        b.OpenComponent<MudText>(14);
        b.AddComponentParameter(15, "Typo", Typo.caption);
        b.AddComponentParameter(16, "Style", "opacity:0.7;");
        b.AddAttribute(17, "ChildContent", (RenderFragment)(t =>
            t.AddContent(18, $"{entry.MealType} — {entry.StartAt.LocalDateTime.ToString("HH:mm")}")));
        b.CloseComponent();
        b.CloseElement();
        b.CloseElement();

        b.OpenComponent<MudText>(19);
        b.AddComponentParameter(20, "Typo", Typo.body2);
        b.AddComponentParameter(21, "Style", "font-weight:600;");
        b.AddAttribute(22, "ChildContent", (RenderFragment)(t =>
            t.AddContent(23, entry.EnergyKcal.HasValue ? $"{entry.EnergyKcal:F0} kcal" : "—")));
        b.CloseComponent();

        b.CloseElement();
    }

    private static void RenderEntryDetails(RenderTreeBuilder b, NutritionEntryDto entry)
    {
        // This is a lazy iterator, so Any() and the later foreach each run the property switch
        // again.
        var fields = GetNonNullDtoFields(entry);
        if (!fields.Any())
        {
            b.OpenComponent<MudText>(0);
            b.AddComponentParameter(1, "Typo", Typo.body2);
            b.AddComponentParameter(2, "Style", "opacity:0.6;");
            b.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(4, "No detailed nutrient data available.")));
            b.CloseComponent();
            return;
        }

        b.OpenComponent<MudSimpleTable>(5);
        b.AddComponentParameter(6, "Dense", true);
        b.AddComponentParameter(7, "Hover", true);
        b.AddComponentParameter(8, "Style", "border-radius:8px;overflow:hidden;");
        b.AddAttribute(9, "ChildContent", (RenderFragment)(t =>
        {
            t.OpenElement(0, "tbody");
            foreach (var (label, unit, value) in fields)
            {
                t.OpenElement(1, "tr");
                t.OpenElement(2, "td");
                t.AddContent(3, label);
                t.CloseElement();
                t.OpenElement(4, "td");
                t.AddAttribute(5, "style", "text-align:right;");
                // G4 keeps four significant digits: 1234.56 shows as 1235 and 0.012345 as 0.01235.
                t.AddContent(6, value.ToString("G4"));
                t.AddContent(7, " ");
                t.AddContent(8, unit);
                t.CloseElement();
                t.CloseElement();
            }
            t.CloseElement();
        }));
        b.CloseComponent();
    }

    /// <summary>
    /// An unparseable value keeps the previous date but still triggers a reload.
    /// </summary>
    private async Task OnDateStringChanged(string value)
    {
        if (DateOnly.TryParse(value, out var d)) _selectedDate = d;
        await LoadAsync();
    }

    /// <summary>
    /// The first load; later loads come only from date changes.
    /// </summary>
    protected override async Task OnInitializedAsync() => await LoadAsync();

    /// <summary>
    /// Incremented once per LoadAsync. A load applies its results only while its number is still
    /// the latest.
    /// </summary>
    private int _loadVersion;

    private async Task LoadAsync()
    {
        // Example: load A takes version 1, then a date change starts load B with version 2. When
        // A's fetch returns, 1 != 2, so A leaves _entries alone and its finally leaves _loading
        // for B to clear.
        var version = ++_loadVersion;
        _loading = true;
        try
        {
            // If this throws, the catch leaves the entries, totals and deltas from the last
            // successful load in place.
            var rows = await Api.GetNutritionAsync(_selectedDate);
            if (version != _loadVersion) return;
            // A null response is treated as an empty day.
            _entries = (rows ?? Array.Empty<NutritionEntryDto>()).ToList();
            BuildSummary();
            // This must follow BuildSummary, because Delta reads the current totals.
            await BuildDeltasAsync();
        }
        catch
        {
            // tolerate network hiccups
        }
        finally
        {
            // Only the latest load clears the flag, so an older one finishing first cannot hide
            // the bar while a newer fetch is still pending.
            if (version == _loadVersion) _loading = false;
        }
    }

    /// <summary>
    /// Totals treat a missing nutrient as zero, then turn protein, carbs and fat grams into a
    /// calorie split.
    /// </summary>
    private void BuildSummary()
    {
        _totalKcal    = _entries.Sum(e => e.EnergyKcal ?? 0);
        _totalProtein = _entries.Sum(e => e.Protein ?? 0);
        _totalCarbs   = _entries.Sum(e => e.Carbohydrates ?? 0);
        _totalFat     = _entries.Sum(e => e.TotalFat ?? 0);

        // Calorie split: protein/carbs = 4 kcal/g, fat = 9 kcal/g
        var pKcal = _totalProtein * 4.0;
        var cKcal = _totalCarbs   * 4.0;
        var fKcal = _totalFat     * 9.0;
        var total = pKcal + cKcal + fKcal;

        if (total > 0)
        {
            // Example: 100 g protein, 200 g carbs and 50 g fat give 400 + 800 + 450 = 1650 kcal,
            // so the split is 24.2%, 48.5% and 27.3%.
            _proteinPct = pKcal / total * 100.0;
            _carbsPct   = cKcal / total * 100.0;
            _fatPct     = fKcal / total * 100.0;
        }
        else
        {
            // With no macro grams, all shares are zero, which avoids dividing by zero.
            _proteinPct = _carbsPct = _fatPct = 0;
        }
    }

    // Day-over-day deltas: this day vs the previous day. Each delta's
    // direction is judged through HealthTrend.
    private string? _kcalDelta, _proteinDelta, _carbsDelta, _fatDelta;
    /// <summary>
    /// Each is set together with its matching delta text and stays Unknown when no comparison is
    /// possible.
    /// </summary>
    private TrendDirection _kcalDirection, _proteinDirection, _carbsDirection, _fatDirection;

    /// <summary>
    /// Resetting first means a failed or empty previous day leaves tiles with no delta, not figures
    /// left over from another date.
    /// </summary>
    private async Task BuildDeltasAsync()
    {
        _kcalDelta = _proteinDelta = _carbsDelta = _fatDelta = null;
        _kcalDirection = _proteinDirection = _carbsDirection = _fatDirection = TrendDirection.Unknown;

        // The version is read, not incremented, so this call belongs to the LoadAsync that invoked
        // it and stops if a newer load began during the fetch.
        var version = _loadVersion;
        IReadOnlyList<NutritionEntryDto>? prev;
        // A failure here is swallowed locally, so the selected day's data still shows without
        // deltas.
        try { prev = await Api.GetNutritionAsync(_selectedDate.AddDays(-1)); }
        catch { return; }
        if (version != _loadVersion) return;
        // With no entries for the day before, no deltas are shown, even when today has data.
        if (prev is null || prev.Count == 0) return;

        var prevKcal    = prev.Sum(e => e.EnergyKcal ?? 0);
        var prevProtein = prev.Sum(e => e.Protein ?? 0);
        var prevCarbs   = prev.Sum(e => e.Carbohydrates ?? 0);
        var prevFat     = prev.Sum(e => e.TotalFat ?? 0);

        (_kcalDelta, _kcalDirection)       = Delta(_totalKcal,    prevKcal,    "F0", 1.0);
        (_proteinDelta, _proteinDirection) = Delta(_totalProtein, prevProtein, "F1", 0.1);
        (_carbsDelta, _carbsDirection)     = Delta(_totalCarbs,   prevCarbs,   "F1", 0.1);
        (_fatDelta, _fatDirection)         = Delta(_totalFat,     prevFat,     "F1", 0.1);
    }

    /// <summary>
    /// The sign comes from the raw difference, and HealthTrend.Classify alone sets the direction.
    /// Example: 1850 against 2000 gives "-150", and equal values give "+0".
    /// </summary>
    private static (string text, TrendDirection direction) Delta(double current, double previous, string format, double epsilon)
    {
        var direction = HealthTrend.Classify(current, previous, epsilon);
        var diff = current - previous;
        var text = $"{(diff >= 0 ? "+" : "-")}{Math.Abs(diff).ToString(format)}";
        return (text, direction);
    }

    /// <summary>
    /// Walks NutrientRegistry.All in its order and maps each Key to the DTO property of the same
    /// name. A key with no arm maps to null and never shows, so a new nutrient needs an arm here
    /// too.
    /// </summary>
    private static IEnumerable<(string Label, string Unit, double Value)> GetNonNullDtoFields(NutritionEntryDto e)
    {
        foreach (var f in NutrientRegistry.All)
        {
            var v = f.Key switch
            {
                "EnergyKcal"          => (double?)e.EnergyKcal,
                "Protein"             => (double?)e.Protein,
                "TotalFat"            => (double?)e.TotalFat,
                "SaturatedFat"        => (double?)e.SaturatedFat,
                "TransFat"            => (double?)e.TransFat,
                "MonounsaturatedFat"  => (double?)e.MonounsaturatedFat,
                "PolyunsaturatedFat"  => (double?)e.PolyunsaturatedFat,
                "Carbohydrates"       => (double?)e.Carbohydrates,
                "Sugar"               => (double?)e.Sugar,
                "Fiber"               => (double?)e.Fiber,
                "Cholesterol"         => (double?)e.Cholesterol,
                "Sodium"              => (double?)e.Sodium,
                "Potassium"           => (double?)e.Potassium,
                "Calcium"             => (double?)e.Calcium,
                "Iron"                => (double?)e.Iron,
                "Magnesium"           => (double?)e.Magnesium,
                "Zinc"                => (double?)e.Zinc,
                "Phosphorus"          => (double?)e.Phosphorus,
                "VitaminA"            => (double?)e.VitaminA,
                "VitaminC"            => (double?)e.VitaminC,
                "VitaminD"            => (double?)e.VitaminD,
                "VitaminE"            => (double?)e.VitaminE,
                "VitaminK"            => (double?)e.VitaminK,
                "Thiamin"             => (double?)e.Thiamin,
                "Riboflavin"          => (double?)e.Riboflavin,
                "Niacin"              => (double?)e.Niacin,
                "VitaminB6"           => (double?)e.VitaminB6,
                "VitaminB12"          => (double?)e.VitaminB12,
                "Folate"              => (double?)e.Folate,
                "Biotin"              => (double?)e.Biotin,
                "PantothenicAcid"     => (double?)e.PantothenicAcid,
                _                     => null,
            };
            // Null values are skipped, and the label and unit come from the registry entry rather
            // than the DTO.
            if (v.HasValue)
                yield return (f.Name, f.Unit, v.Value);
        }
    }
}
