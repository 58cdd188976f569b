using Cyvidex.App.Shared.Theming;
using Microsoft.AspNetCore.Components;
using Cyvidex.Shared.Dtos;
using MudBlazor;
using System.Linq;

namespace Cyvidex.App.Shared.Components;

public partial class BloodPressureChart : ComponentBase
{
    [Parameter] public List<BloodPressureReadingDto>? Readings { get; set; }

    /// <summary>
    /// Chart palette. Defaults to the palette from <see cref="ChartPalette"/> built without an organisation kind.
    /// </summary>
    [Parameter] public string[]? Palette { get; set; }

    private readonly MudBlazor.ChartOptions _chartOptions = new();

    protected override void OnParametersSet()
    {
        // Set on every parameter update, so removing Palette falls back to the default palette.
        _chartOptions.ChartPalette = Palette
            ?? ChartPalette.Build(null, false);
    }
}
