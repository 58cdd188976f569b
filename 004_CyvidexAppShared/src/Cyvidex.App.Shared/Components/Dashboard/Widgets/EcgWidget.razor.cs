using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;
using Cyvidex.Shared.Dtos;

namespace Cyvidex.App.Shared.Components.Dashboard.Widgets;

/// <summary>
/// Latest ECG classification + average HR. Refreshes every 60 s and shows
/// the most-recent record; falls back to an empty card when there is none.
/// </summary>
public partial class EcgWidget : ComponentBase, IAsyncDisposable
{
    [Inject] private ICyvidexApiClient Api { get; set; } = default!;
    [Inject] private ILogger<EcgWidget> Logger { get; set; } = default!;

    /// <summary>
    /// Null until the first non-empty fetch. After that it keeps the last good record, even when
    /// later fetches return nothing or fail.
    /// </summary>
    private ElectrocardiogramDto? _latest;
    /// <summary>
    /// Created only on first render.
    /// </summary>
    private PeriodicTimer? _timer;
    private CancellationTokenSource? _cts;
}
