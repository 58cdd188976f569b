/*
 * Holds the parameters for a body-metric tile: an optional latest value, a required label, unit
 * and icon, and an AllowEmpty flag that defaults to false.
 */
using Microsoft.AspNetCore.Components;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components;

public partial class BodyMetricTile : ComponentBase
{
    [Parameter] public BodyMetricLatestValueDto? Value { get; set; }
    [Parameter, EditorRequired] public string Label { get; set; } = string.Empty;
    [Parameter, EditorRequired] public string Unit { get; set; } = string.Empty;
    [Parameter, EditorRequired] public string Icon { get; set; } = string.Empty;
    [Parameter] public bool AllowEmpty { get; set; } = false;
}
