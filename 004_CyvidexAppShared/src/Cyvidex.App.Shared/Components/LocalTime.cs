using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Renders a <see cref="DateTimeOffset"/> in the browser's local time. The zone is resolved
/// client-side (<see cref="BrowserTimeProvider"/>), and this component re-renders itself whenever
/// the provider reports a change.
/// </summary>
public class LocalTime : ComponentBase, IDisposable
{
    [Inject] private ILogger<LocalTime> Logger { get; set; } = null!;
    [Inject] private BrowserTimeProvider Time { get; set; } = null!;

    /// <summary>The UTC instant to render.</summary>
    [Parameter, EditorRequired] public DateTimeOffset Value { get; set; }

    /// <summary>.NET format, e.g. <c>"g"</c> (date and time), <c>"d"</c>, <c>"HH:mm"</c>. Defaults to short date/time.</summary>
    [Parameter] public string Format { get; set; } = "g";

    private string _text = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, _text);
    }

    protected override void OnInitialized()
    {
        // Subscribed once per instance; Dispose removes the same handler.
        Time.Changed += OnZoneChanged;
    }

    protected override void OnParametersSet()
    {
        // Reformats when Value or Format changes, using whatever zone the provider holds now;
        // OnZoneChanged repeats this once the zone updates.
        _text = Time.ToLocal(Value).ToString(Format);
    }

    /// <summary>
    /// Does not run during prerendering, so resolving is attempted only after the first interactive
    /// render.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // After the first render, make sure the browser's zone gets resolved.
        if (firstRender && !Time.Resolved)
            await Time.EnsureResolvedAsync();
    }

    private void OnZoneChanged()
    {
        // Recompute and re-render on the renderer's context; the returned task is observed
        // so a faulted render is handed to the logger.
        InvokeAsync(() =>
        {
            _text = Time.ToLocal(Value).ToString(Format);
            StateHasChanged();
        }).ObserveRenderTask(Logger, nameof(LocalTime) + "." + nameof(OnZoneChanged));
    }

    public void Dispose()
    {
        // Without this the provider keeps a reference to the component and the handler keeps
        // firing after disposal.
        Time.Changed -= OnZoneChanged;
    }
}
