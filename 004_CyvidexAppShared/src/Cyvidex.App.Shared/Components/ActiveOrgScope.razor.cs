using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Cyvidex.App.Shared.Services;

namespace Cyvidex.App.Shared.Components;

/// <summary>
/// Gates its content on the active organization being resolved: until the active gym id is known a
/// progress bar is shown, afterwards the content renders with that id. Re-renders whenever the active gym changes.
/// </summary>
public partial class ActiveOrgScope : ComponentBase, IDisposable
{
    /// <summary>Content rendered with the active gym id once it has resolved.</summary>
    [Parameter, EditorRequired] public RenderFragment<Guid> ChildContent { get; set; } = default!;

    [Inject] private ILogger<ActiveOrgScope> Logger { get; set; } = default!;
    [Inject] private IActiveGymState ActiveGym { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While ActiveGymId is null the bar stays up until Changed fires or the parent re-renders.
        if (ActiveGym.ActiveGymId is { } gymId)
        {
            builder.AddContent(0, ChildContent(gymId));
            return;
        }

        builder.OpenComponent<MudProgressLinear>(1);
        builder.AddComponentParameter(2, "Indeterminate", true);
        builder.AddComponentParameter(3, "Color", Color.Primary);
        builder.AddComponentParameter(4, "Class", "my-4");
        builder.CloseComponent();
    }

    /// <summary>
    /// Paired with the unsubscribe in Dispose; a handler left attached would keep this component
    /// reachable and re-rendering after removal.
    /// </summary>
    protected override void OnInitialized() => ActiveGym.Changed += OnChanged;

    /// <summary>
    /// Changed may fire off the renderer's dispatcher, so the re-render goes through InvokeAsync
    /// and its task is observed rather than dropped.
    /// </summary>
    private void OnChanged() => InvokeAsync(StateHasChanged).ObserveRenderTask(Logger, "ActiveOrgScope.OnChanged");

    public void Dispose() => ActiveGym.Changed -= OnChanged;
}
